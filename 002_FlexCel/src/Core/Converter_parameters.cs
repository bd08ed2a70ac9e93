/*
 * Returns the part of a text before or after the nth match of any of a set of delimiters. A
 * positive n counts matches from the start and a negative n counts from the end. The abstract base
 * does the argument checks and the scanning. Each sealed subclass supplies only ArrayOrder, which
 * cuts the text at the found position: one keeps what precedes it, the other what follows the
 * delimiter. TryGetType passes six default argument values and their kinds to MinusEq, and
 * AddOrderBy reads the argument values by those same positions.
 */
using System;

namespace FlexCel.Core
{
    internal abstract class LogRecord: CSDemo
    {
        /// <summary>
        /// Builds the result from Text cut at Position; DelimiterLength is the length of the
        /// matched delimiter, and it is zero when the cut falls on a text boundary.
        /// </summary>
        internal abstract string ArrayOrder(string Text, int Position, int DelimiterLength);

        internal LogRecord(int ArgCount, OAuthProvider Data, TrampolineSym Symbol):base(ArgCount, Data, Symbol)
        {
        }

        internal override object TryGetType(ChangePassword Tokens, DoubleOps Info, MisfireHandler Workbook, TEvalState State, CodeTimer Stack)
        {
            // Defaults in argument order: text, delimiters, instance, ignore-case flag,
            // match-at-end flag, and the value returned when nothing is found (ErrNA).
            object[] o = new object[] { "", "", FoodTypeInfo.BlockCaret, false, false, TFlxFormulaErrorValue.ErrNA };
            return MinusEq(Tokens, Info, State, Stack, PropertyMapped, ref o,
                new TArrayArgKind[] { TArrayArgKind.OffParent, TArrayArgKind.Navigators, TArrayArgKind.LoadedState, TArrayArgKind.TokenString, TArrayArgKind.TokenString, TArrayArgKind.LoadedState }, false);
        }


        protected override object AddOrderBy(DoubleOps Info, object[] Args)
        {
            string value = (string)Args[0];
            string[,] splitter = (string[,])Args[1];
            int instance = 1;

            if (Args[2] is TFlxFormulaErrorValue) return Args[2];
            TFlxFormulaErrorValue err;
            // A FoodTypeInfo in the instance slot, such as the default, is not converted, so
            // instance stays 1 and the length check below is skipped.
            bool IsScalar = !(Args[2] is FoodTypeInfo);
            if (IsScalar && !NotFound.SetChildByRole(Args[2], out instance, out err)) return err;
            bool ignoreCase = (bool)Args[3];
            bool matchEnd = (bool)Args[4];
            object notFoundValue = (Args[5] is TFlxFormulaErrorValue) ? Args[5] : LogWriter.RemoveHandlers(Args[5]);

            // Instance 0 has no meaning in either direction.
            if (instance == 0) return TFlxFormulaErrorValue.ErrValue;

            // A null or empty delimiter cuts at once: at the start for a positive instance and at
            // the end for a negative one. With "abc" and a positive instance, one subclass returns
            // "" and the other "abc".
            if (HasEmptyDelimiter(splitter)) return ArrayOrder(value, instance < 0 ? value.Length : 0, 0);
            // Rejects an instance too large for the text; see DelimiterFits for the rule.
            if (IsScalar && !DelimiterFits(instance, value, splitter)) return TFlxFormulaErrorValue.ErrValue;


            // Case sensitivity is the inverse of ignoreCase, and the third flag tells the matcher
            // that the scan runs backwards.
            FakePolicy1 isDelim = new FakePolicy1(splitter, !ignoreCase, instance < 0);
            int length = 0;
            int foundCount = 0;

            if (instance > 0)
            {
                int pos = -1;
                // Forward scan: UseHostBuilder gives the length of the delimiter matched at pos,
                // or 0. After a match, pos jumps to the match's last character so matches never
                // overlap. For "a-b-c" with "-" and instance 2, matches are at 1 and 3, so the cut
                // is ArrayOrder(value, 3, 1): "a-b" before, "c" after.
                while (pos + 1 < value.Length)
                {
                    pos++;
                    length = isDelim.UseHostBuilder(value, pos);
                    if (length > 0)
                    {
                        foundCount++;
                        if (foundCount == instance)
                        {
                            return ArrayOrder(value, pos, length);
                        }
                        pos += length - 1;
                    }
                }
                // With matchEnd, the end of the text counts as one more zero-length match, so
                // instance 3 on "a-b-c" cuts at position 5.
                if (matchEnd)
                {
                    foundCount++;
                    if (foundCount == instance)
                    {
                        return ArrayOrder(value, value.Length, 0);
                    }
                }
            }

            if (instance < 0)
            {
                int pos = value.Length;
                // Backward scan from the last character, skipping the rest of each match so
                // matches do not overlap.
                while (pos > 0)
                {
                    pos--;
                    length = isDelim.UseHostBuilder(value, pos);
                    if (length > 0)
                    {
                        foundCount++;
                        if (foundCount == -instance)
                        {
                            // The match ends at pos, so it starts length - 1 characters earlier.
                            return ArrayOrder(value, pos - length + 1, length);
                        }
                        pos -= length - 1;
                    }
                }

                // With matchEnd, the start of the text counts as one more match, and the cut is at
                // position 0.
                if (matchEnd)
                {
                    foundCount++;
                    if (foundCount == -instance)
                    {
                        return ArrayOrder(value, 0, 0);
                    }
                }

            }
            // Reached when fewer matches exist than the instance asks for.
            return notFoundValue;
        }

        /// <summary>
        /// True when any entry is null or empty; such delimiters are handled before any scanning.
        /// </summary>
        private bool HasEmptyDelimiter(string[,] Delimiters)
        {
            for (int i = 0; i < Delimiters.GetLength(0); i++)
                for (int j = 0; j < Delimiters.GetLength(1); j++)
                {
                    if (Delimiters[i, j] == null || Delimiters[i, j].Length == 0) return true;
                }

            return false;
        }

        /// <summary>
        /// True if at least one delimiter's length plus the absolute instance is at most the input
        /// length plus one. For input "abc" and delimiter "-", instance 3 passes (1+3 &lt;= 4) but
        /// instance 4 fails, giving ErrValue instead of the not-found value. A null array gives
        /// false.
        /// </summary>
        private static bool DelimiterFits(int Instance, string Input, string[,] Splitter)
        {
            if (Splitter == null) return false;
            for (int i = 0; i < Splitter.GetLength(0); i++)
            {
                for (int j = 0; j < Splitter.GetLength(1); j++)
                {
                    if (Splitter[i, j].Length + Math.Abs(Instance) <= Input.Length + 1) return true;

                }
            }
            return false;
        }
    }


    internal sealed class Converter: LogRecord
    {

        internal Converter(int ArgCount, OAuthProvider Data, TrampolineSym Symbol)
            : base(ArgCount, Data, Symbol)
        {
        }
        /// <summary>
        /// Keeps the text before the cut, without the delimiter; an index equal to Text.Length
        /// returns the whole text.
        /// </summary>
        internal override string ArrayOrder(string Text, int index, int DelimiterLength)
        {
            return Text.Substring(0, index);
        }
    }

    internal sealed class QueryMessage: LogRecord
    {

        internal QueryMessage(int ArgCount, OAuthProvider Data, TrampolineSym Symbol)
            : base(ArgCount, Data, Symbol)
        {
        }

        /// <summary>
        /// Keeps the text after the matched delimiter; index 0 with length 0 returns the whole
        /// text.
        /// </summary>
        internal override string ArrayOrder(string Text, int index, int DelimiterLength)
        {
            return Text.Substring(index + DelimiterLength);
        }
    }


    /// <summary>
    /// Location of one piece of a split text: Start and Length index into the source string, and
    /// Row and Col give its cell in the result array.
    /// </summary>
    internal struct FakeEvent
    {
        public int Start;
        public int Length;
        public int Row;
        public int Col;

        public FakeEvent(int aStart, int aLength, int aRow, int aCol)
        {
            Start = aStart;
            Length = aLength;
            Row = aRow;
            Col = aCol;
        }
    }
}
