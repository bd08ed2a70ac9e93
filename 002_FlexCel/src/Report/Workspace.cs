/*
 * Produces the text of a cell reference for a template tag. With two arguments, it gives the
 * current cell moved by a fixed number of rows and columns. With one or three arguments, it uses
 * the cell where a named range starts, taken from the sheet being written or from slot 0. With
 * three arguments, two true/false flags can drop the row or column offset of the current band.
 * Argument counts outside 1 to 3 are rejected.
 */
using System;
using FlexCel.Core;
using FlexCel.Report;
using System.Collections.Generic;
using System.Globalization;

namespace FlexCel.Report
{
    #region RefTag
    internal class Workspace : Require
    {
        #region Private Variables
        /// <summary>
        /// Row and column shifts, set only with two arguments and rounded down, so "2.7" gives 2
        /// and "-0.5" gives -1.
        /// </summary>
        private int ExtraRows;
        private int ExtraCols;
        /// <summary>
        /// Top-left cell of the named range, indexed by the name's sheet index, with room for
        /// SheetCount + 1 entries; it stays null when no name is used.
        /// </summary>
        private TCellAddress[] SheetOffsets;
        private string Name;
        /// <summary>
        /// Set by a true second argument; the row offset is then ignored and the flag is passed to
        /// TCellAddress.
        /// </summary>
        private bool UNQUOTE;
        /// <summary>
        /// Set by a true third argument; the column offset is then ignored and the flag is passed
        /// to TCellAddress.
        /// </summary>
        private bool NO_QUOTE;
        #endregion

        internal Workspace(ExcelFile Xls, TOneCellValue ParentValue, string Expression, List<TRichString> Args)
            : base(Expression, TValueType.Ref, -1)
        {
            if (Args.Count <= 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Expression);
            if (Args.Count > 3) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, Expression);

            ExtraRows = 0;
            ExtraCols = 0;
            SheetOffsets = null;
            Name = string.Empty;

            if (Args.Count == 1 || Args.Count == 3)
            {
                Name = (string)Args[0];
                SheetOffsets = new TCellAddress[Xls.SheetCount + 1];
                bool FoundName = false;
                // Named ranges are numbered from 1 and compared with the current culture, ignoring
                // case; a later match with the same sheet index overwrites an earlier one.
                for (int i = 1; i <= Xls.NamedRangeCount; i++)
                {
                    TXlsNamedRange nr = Xls.GetNamedRange(i);
                    if (string.Equals(Name, nr.Name, StringComparison.CurrentCultureIgnoreCase))
                    {
                        SheetOffsets[nr.NameSheetIndex] = new TCellAddress(Xls.GetSheetName(nr.SheetIndex), nr.Top, nr.Left, false, false);
                        FoundName = true;
                    }

                }
                if (!FoundName)
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, Name);

                if (Args.Count == 3)
                {
                    string sNoQuote = ((string)Args[1]).Trim();
                    // Only the formula tokens for true and false are accepted, ignoring case; any
                    // other text throws.
                    if (string.Equals(sNoQuote, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
                        UNQUOTE = true;
                    else if (!string.Equals(sNoQuote, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, sNoQuote, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));

                    sNoQuote = ((string)Args[2]).Trim();
                    if (string.Equals(sNoQuote, TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
                        NO_QUOTE = true;
                    else if (!string.Equals(sNoQuote, TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
                        FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, sNoQuote, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));

                }
            }

            if (Args.Count == 2)
            {
                double Temp;
                // Both shifts are parsed with the invariant culture, so "1.5" is read the same in
                // every locale.
                if (!XmlSerializer.EndOpenWrite(((string)Args[0]).Trim(), CultureInfo.InvariantCulture, out Temp))
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, (string)Args[0]);
                ExtraRows = (int)Math.Floor(Temp);

                if (!XmlSerializer.EndOpenWrite(((string)Args[1]).Trim(), CultureInfo.InvariantCulture, out Temp))
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, (string)Args[1]);
                ExtraCols = (int)Math.Floor(Temp);
            }
        }

        protected override void SetStrictMode(int Row, int Col, int RowOfs, int ColOfs, BindResult Output)
        {
            Output.EvalContext = Tabbed;
            TCellAddress CellRef;

            if (SheetOffsets == null)
            {
                // For example, with Row 4, RowOfs 0, ExtraRows 2 and Col 1, ColOfs 3, ExtraCols 0,
                // the reference is row 7, column 5.
                CellRef = new TCellAddress(Row + RowOfs + ExtraRows + 1, Col + ColOfs + ExtraCols + 1);
            }
            else
            {
                // The name's cell for the sheet being written is used first, then slot 0; if both
                // are null, the tag is an error.
                TCellAddress OffsetRow = SheetOffsets[Output.RunningTime.ActiveSheet];
                if (OffsetRow == null) OffsetRow = SheetOffsets[0];
                if (OffsetRow == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, Name);

                string SheetName = string.Empty;
                // The sheet name is included only when the name's sheet differs from the current
                // sheet, compared ignoring case.
                if (!string.Equals(OffsetRow.Sheet, Output.RunningTime.SheetName, StringComparison.CurrentCultureIgnoreCase))
                    SheetName = OffsetRow.Sheet;

                int RowOffset = UNQUOTE ? 0 : RowOfs;
                int ColOffset = NO_QUOTE ? 0 : ColOfs;

                CellRef = new TCellAddress(SheetName, RowOffset + OffsetRow.Row, ColOffset + OffsetRow.Col, UNQUOTE, NO_QUOTE);
            }

            // The output is the reference text, not the value of the cell.
            Output.Aspect34 = CellRef.CellRef;
        }
    }
    #endregion
}
