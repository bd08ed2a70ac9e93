/*
 * Splits a text into a two-dimensional array, starting a new column at each column delimiter and a
 * new row at each row delimiter. AddOrderBy scans the text once, recording each piece's position
 * and cell as a FakeEvent while tracking the widest row. It then allocates the array, pads it with
 * the filler value and copies the pieces in. Advance moves to the next row lazily, only when the
 * next piece is stored.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class Razor2: CSDemo
    {
        internal Razor2(int ArgCount, OAuthProvider Data, TrampolineSym Symbol): base(ArgCount, Data, Symbol)
        {
        }

        internal override object TryGetType(ChangePassword Tokens, DoubleOps Info, MisfireHandler Workbook, TEvalState State, CodeTimer Stack)
        {
            // Defaults in argument order: text, column delimiters, row delimiters, ignore-empty
            // flag, match mode and pad value.
            object[] o = new object[]{"", null, null, false, 0, 0};
            return MinusEq(Tokens, Info, State, Stack, PropertyMapped, ref o,
                new TArrayArgKind[] { TArrayArgKind.OffParent, TArrayArgKind.Navigators, TArrayArgKind.Navigators, TArrayArgKind.TokenString, TArrayArgKind.AwaitingStx, TArrayArgKind.LoadedState }, false);
        }

        protected override object AddOrderBy(DoubleOps Info, object[] Args)
        {
            string text = (string)Args[0];
            if (String.IsNullOrEmpty(text)) return TFlxFormulaErrorValue.ErrValue;
            string[,] splitter = (string[,])Args[1];
            string[,] rowSplitter = (string[,])Args[2];
            if (!ValidDelimiters(rowSplitter, splitter)) return TFlxFormulaErrorValue.ErrValue;
            bool ignoreEmpty = (bool)Args[3];
            int matchMode = (int)Args[4];
            // Match mode 0 compares case-sensitively and 1 ignores case; other values are errors.
            if (matchMode < 0 || matchMode > 1) return TFlxFormulaErrorValue.ErrValue;
            bool caseSensitive = matchMode == 0;
            object padWith = Args[5];
            // Cells with no piece get ErrNA unless a sixth argument supplies the pad value.
            object empty = PropertyMapped < 6 ? (object)TFlxFormulaErrorValue.ErrNA : padWith;


            FakePolicy1 isDelim = new FakePolicy1(splitter, caseSensitive, false);
            FakePolicy1 isRowDelim = new FakePolicy1(rowSplitter, caseSensitive, false);
            int row = 0;
            int col = 0;
            int maxW = 0;
            int pos = 0;
            int beginItem = 0;
            bool newRow = false;
            
            System.Collections.Generic.List<FakeEvent> list = new System.Collections.Generic.List<FakeEvent>();
            // Column delimiters are tested first, so a string in both lists splits columns. For
            // "a,b;c" with "," and ";", the pieces land at (0,0), (0,1) and (1,0), and the 2x2
            // result holds the pad value at (1,1).
            while (pos < text.Length)
            {
                int length = isDelim.UseHostBuilder(text, pos);

                if (length > 0)
                {
                    // An empty piece, from adjacent delimiters or a leading one, is stored only
                    // when empties are kept.
                    if (pos > beginItem || !ignoreEmpty)
                    {
                        Advance(ref col, ref maxW, ref row, ref newRow);
                        list.Add(new FakeEvent(beginItem, pos - beginItem, row, col));
                        col++;
                        if (col > maxW) maxW = col;
                        newRow = false;
                    }

                    pos += length;
                    beginItem = pos;
                }
                else
                {
                    int length2 = isRowDelim.UseHostBuilder(text, pos);
                    if (length2 > 0)
                    {
                        if (pos > beginItem || !ignoreEmpty)
                        {
                            Advance(ref col, ref maxW, ref row, ref newRow);
                            list.Add(new FakeEvent(beginItem, pos - beginItem, row, col));
                        }

                        // The row change is deferred, and col is not advanced because Advance
                        // resets it. With empties kept, "a;;b" puts "a", "" and "b" on three rows.
                        newRow = true;
                        pos += length2;
                        beginItem = pos;
                    }
                    else
                    {
                        pos++;
                    }
                }
            }

            // Stores the trailing piece, or an empty one when the text ends in a delimiter and
            // empties are kept.
            if (beginItem < text.Length || (beginItem == text.Length && !ignoreEmpty))
            {
                Advance(ref col, ref maxW, ref row, ref newRow);
                list.Add(new FakeEvent(beginItem, text.Length - beginItem, row, col));
                col++;
                if (col > maxW) maxW = col;
            }

            // Every piece was empty and skipped, as with ",," when empties are ignored.
            if (maxW == 0) return TFlxFormulaErrorValue.ErrCalc;
            object[,] toreturn = new object[row + 1, maxW];

            Fill(toreturn, empty);
            foreach (FakeEvent loc in list)
            {
                toreturn[loc.Row, loc.Col] = text.Substring(loc.Start, loc.Length);
            }

            return toreturn;
        }

        /// <summary>
        /// Widens MaxCols to cover the current column before a pending row change resets Col to 0
        /// on the next row.
        /// </summary>
        private static void Advance(ref int Col, ref int MaxCols, ref int Row, ref bool NewRow)
        {
            if (Col + 1 > MaxCols) MaxCols = Col + 1;
            if (NewRow)
            {
                Row++;
                Col = 0;
                NewRow = false;
            }
        }

        /// <summary>
        /// At least one delimiter list must be present, and neither may contain an empty string.
        /// </summary>
        private bool ValidDelimiters(string[,] RowDelimiters, string[,] ColDelimiters)
        {
            if (IsMissing(RowDelimiters) && IsMissing(ColDelimiters)) return false;
            if (HasEmptyString(RowDelimiters) || HasEmptyString(ColDelimiters)) return false;
            return true;
        }

        private bool HasEmptyString(string[,] e)
        {
            if (e != null)
            {
                for (int i = 0; i < e.GetLength(0); i++)
                {
                    for (int j = 0; j < e.GetLength(1); j++)
                    {
                        if (e[i, j] == "") return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// A list counts as missing when it is null, has zero size, or is a single null entry.
        /// </summary>
        private bool IsMissing(string[,] Delimiters)
        {
            return Delimiters == null || Delimiters.GetLength(0) == 0 || Delimiters.GetLength(1) == 0 || (Delimiters.GetLength(0) == 1 && Delimiters.GetLength(1) == 1 && Delimiters[0, 0] == null);
        }


        private void Fill(object[,] toreturn, object Value)
        {
            if (toreturn != null)
            {
                for (int i = 0; i < toreturn.GetLength(0); i++)
                    for (int j = 0; j < toreturn.GetLength(1); j++)
                    {
                        toreturn[i, j] = Value;
                    }
            }
        }
    }
}
