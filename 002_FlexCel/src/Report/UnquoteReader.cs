/*
 * Resolves a reference tag into a TCellAddress that it stores in the context's Visitor. The
 * argument count picks the form. One argument is a named range. Three arguments are a named range
 * plus absolute-row and absolute-column flags. Two arguments are numeric row and column offsets.
 * When no argument contains StrOpen, the constructor does the parsing and the per-sheet lookup of
 * named ranges up front. Otherwise the arguments are compiled into cell values and the whole
 * resolution is deferred to evaluation. Dispose releases those compiled values.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;
namespace FlexCel.Report
{
    /// <summary>
    /// It will be used when the symbols are quoted.
    /// We know at compilation time that the expression inside the quotes is valid,
    /// but we need to reevaluate the cell position at run time and content.
    /// </summary>
    internal class UnquoteReader: SystemTime
    {
        private readonly int ColOffset;
        private readonly int RowOffset;
        /// <summary>
        /// This is indexed by the name's sheet index, and slot 0 holds a name that belongs to no
        /// sheet. It stays null in the offset form and in the templated form.
        /// </summary>
        private readonly TCellAddress[] NamedRefs;
        private readonly string RefName;
        private readonly bool AbsoluteRow;
        private readonly bool AbsoluteCol;
        /// <summary>
        /// This is non-null only in the templated form, and then the other fields keep their
        /// defaults.
        /// </summary>
        private readonly TOneCellValue[] Args;

        internal UnquoteReader(ExcelFile xls, NonceDataTable dt, BsonBinaryType range, FlexCelReport fr, TOneCellValue c, string tag, List<TRichString> pars)
            :base (tag, TValueType.Ref, -1)
        {
            // One to three arguments are accepted.
            if (pars.Count <= 0) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, tag);
            if (pars.Count > 3) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, tag);

            RowOffset = 0;
            ColOffset = 0;
            NamedRefs = null;
            RefName = string.Empty;

            // If even one argument contains StrOpen, every argument is compiled, including plain
            // literals, and the constructor stops here.
            if (HasTemplates(pars))
            {
                Args = CompileArgs(xls, dt, range, fr, pars);
                return;
            }

            if (pars.Count == 1 || pars.Count ==3)
            {
                RefName = CustomLanguage.GetSecondaries(pars[0]);
                NamedRefs = new TCellAddress[xls.SheetCount + 1]; //Sheet =0 is for any.
                bool refFound = false;
                // Named ranges are numbered from 1. Every match with the same name, ignoring case,
                // is stored at its own sheet index, and a later match with the same index
                // overwrites an earlier one.
                for (int i = 1; i <= xls.NamedRangeCount; i++)
                {
                    TXlsNamedRange n = xls.GetNamedRange(i);
                    if (string.Equals(RefName, n.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        // Only the top-left cell of the range is kept, and it is not marked
                        // absolute.
                        NamedRefs[n.NameSheetIndex] = new TCellAddress(xls.GetSheetName(n.SheetIndex), n.Top,n.Left, false, false);
                        refFound = true;
                    }
                }
                if (!refFound)
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, RefName);

                // Each flag must read as the TRUE or FALSE formula token. Without the flags, both
                // stay false and the reference moves with the current cell.
                if (pars.Count == 3)
                {
                    string sticky = CustomLanguage.GetSecondaries(pars[1]);
                    AbsoluteRow = ConvertBool(sticky);

                    sticky = CustomLanguage.GetSecondaries(pars[2]);
                    AbsoluteCol = ConvertBool(sticky);
                }
            }

            // Each offset must give a number r through DoubleClass.TestYearChange, using the
            // invariant culture, or the constructor throws.
            if (pars.Count == 2)
            {
                double r = 0;
                if (!DoubleClass.TestYearChange(CustomLanguage.GetSecondaries(pars[0]).Trim(), System.Globalization.CultureInfo.InvariantCulture, out r))
                 FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, CustomLanguage.GetSecondaries(pars[0]));
                // The number is floored, not truncated, so 2.7 gives 2 and -0.5 gives -1.
                RowOffset = (int)Math.Floor(r);

                r = 0;
                if (!DoubleClass.TestYearChange(CustomLanguage.GetSecondaries(pars[1]).Trim(), System.Globalization.CultureInfo.InvariantCulture, out r))
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, CustomLanguage.GetSecondaries(pars[1]));
                ColOffset = (int)Math.Floor(r);
            }

        }

        private TOneCellValue[] CompileArgs(ExcelFile xls, NonceDataTable dt, BsonBinaryType range, FlexCelReport fr, List<TRichString> pars)
        {
            TOneCellValue[] result = new TOneCellValue[pars.Count];
            for (int i = 0; i < pars.Count; i++)
            {
                int tokenIndex = -1;
                // tokenIndex starts at -1 and is filled in by CompileResults before the value is
                // built.
                TParsedTokenList ptl = ClassMapBase.CompileResults(xls, pars[i], ref tokenIndex);
                result[i] = ClassMapBase.SafelyDispose(ptl, xls, dt, tokenIndex, range, fr);
            }
            return result;

        }

        private static bool HasTemplates(List<TRichString> pars)
        {
            for (int i = 0; i < pars.Count; i++)
                if (pars[i].Value.Contains(ReportTag.StrOpen)) return true; //it is a template
            return false;
        }

        /// <summary>
        /// The range entry point resolves exactly like the single-cell one and passes on the same
        /// four coordinates.
        /// </summary>
        protected override void Unnamed(int row1, int col1, int row2, int col2, DataApi ctx)
        {
            Dictionary1(row1, col1, row2, col2, ctx);
        }

        protected override void Dictionary1(int globalRow, int globalCol, int currentRow, int currentCol, DataApi ctx)
        {
            ctx.VersionElement = NetFxNotFound;
            // Templated arguments are evaluated afresh on each call, because their values can
            // change from cell to cell.
            if (Args != null)
            {
                EvaluateArgs(globalRow, globalCol, currentRow, currentCol, ctx);
                return;
            }

            TCellAddress dd;
            if (NamedRefs == null)
            {
                // In the offset form, the address is the global position plus the current position
                // plus the offset, plus 1. For example, globalRow 10, currentRow 2 and RowOffset
                // -1 give row 12.
                dd = new TCellAddress(globalRow + currentRow + RowOffset + 1, globalCol + currentCol + ColOffset + 1);
            }
            else
            {
                // A name tied to the active sheet is preferred. Failing that, the global slot is
                // used, and with neither the call throws. ActiveSheet has to fall inside the array
                // sized at construction.
                TCellAddress n = NamedRefs[ctx.AttachToByte.ActiveSheet];
                if (n == null) n = NamedRefs[0];//global name
                if (n == null) FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag, RefName);
                string newSheetName = string.Empty;
                // The sheet name is left empty when the range is on the current sheet, compared
                // ignoring case. It is set only for a range on another sheet.
                if (!string.Equals(n.Sheet, ctx.AttachToByte.SheetName, StringComparison.OrdinalIgnoreCase))
                    newSheetName = n.Sheet;

                // The named-range form ignores globalRow and globalCol. An absolute flag also
                // drops the current offset: with n.Row 5 and currentRow 3, a relative row gives 8
                // and an absolute row gives 5.
                int r = AbsoluteRow ? 0 : currentRow;
                int c = AbsoluteCol ? 0 : currentCol;
                dd = new TCellAddress(newSheetName, r + n.Row, c + n.Col, AbsoluteRow, AbsoluteCol);
            }

            ctx.Visitor = dd;
        }

        private void EvaluateArgs(int globalRow, int globalCol, int currentRow, int currentCol, DataApi ctx)
        {
            // The counts mirror the constructor: one or three arguments form a named reference,
            // and two form offsets.
            if (Args.Length == 1 || Args.Length == 3)
            {
                EvaluateNamedRef(Args, globalRow, globalCol, currentRow, currentCol, ctx);
                return;
            }
            EvaluateOffsetRef(globalRow, globalCol, currentRow, currentCol, ctx);
        }

        private void EvaluateOffsetRef(int globalRow, int globalCol, int currentRow, int currentCol, DataApi ctx)
        {
            int row = EvaluateOffset(Args[0], globalRow, globalCol, currentRow, currentCol, ctx);
            int col = EvaluateOffset(Args[1], globalRow, globalCol, currentRow, currentCol, ctx);


            // Same arithmetic as the offset form, with the offsets evaluated at run time.
            ctx.Visitor = new TCellAddress(globalRow + currentRow + row + 1, globalCol + currentCol + col + 1);
        }

        private static int EvaluateOffset(TOneCellValue c, int globalRow, int globalCol, int currentRow, int currentCol, DataApi original)
        {
            // A separate DataApi that shares the PackManager keeps the argument's result out of
            // the caller's context. A value that is not a double is read as text and parsed, and
            // then it is floored like a literal offset.
            DataApi clone = new DataApi(original.PackManager);
            c.ReferenceClass(globalRow, globalCol, currentRow, currentCol, clone);
            double r;
            if (!FlxUtils.IsValType<double>(clone.Visitor, out r))
            {
                if (!DoubleClass.TestYearChange(CustomLanguage.GetSecondaries(clone.Visitor).Trim(), System.Globalization.CultureInfo.InvariantCulture, out r))
                    FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag2, CustomLanguage.GetSecondaries(CustomLanguage.GetSecondaries(clone.Visitor).Trim()));
            }
            return (int)Math.Floor(r);

        }

        private static void EvaluateNamedRef(TOneCellValue[] ca, int globalRow, int globalCol, int currentRow, int currentCol, DataApi ctx)
        {
            DataApi visitor = new DataApi(ctx.PackManager);
            ca[0].ReferenceClass(globalRow, globalCol, currentRow, currentCol, visitor);
            // The name is looked up at run time by sheet: first the active sheet, then index 0 for
            // a global name. A missing name throws ErrCantFindNamedRange.
            TXlsNamedRange n = ctx.AttachToByte.GetNamedRange(CustomLanguage.GetSecondaries(visitor.Visitor), -1, ctx.AttachToByte.ActiveSheet);
            if (n == null) n = ctx.AttachToByte.GetNamedRange(CustomLanguage.GetSecondaries(visitor.Visitor), -1, 0);//global name
            if (n == null) FlxMessages.ThrowException(FlxErr.ErrCantFindNamedRange, CustomLanguage.GetSecondaries(visitor.Visitor));

            bool r = false;
            bool c = false;
            if (ca.Length == 3)
            {
                r = EvaluateBool(ca[1], globalRow, globalCol, currentRow, currentCol, ctx);
                c = EvaluateBool(ca[2], globalRow, globalCol, currentRow, currentCol, ctx);
            }

            // This applies the same sheet-name and absolute-flag rules as the non-templated
            // named-range path.
            TCellAddress dd = new TCellAddress(ctx.AttachToByte.GetSheetName(n.SheetIndex), n.Top, n.Left, false, false);
            string newSheetName = string.Empty;
            if (!string.Equals(dd.Sheet, ctx.AttachToByte.SheetName, StringComparison.OrdinalIgnoreCase))
                newSheetName = dd.Sheet;

            int row = r ? 0 : currentRow;
            int col = c ? 0 : currentCol;
            ctx.Visitor = new TCellAddress(newSheetName, row + dd.Row, col + dd.Col, r, c);
        }

        private static bool EvaluateBool(TOneCellValue c, int globalRow, int globalCol, int currentRow, int currentCol, DataApi ctx)
        {
            DataApi visitor = new DataApi(ctx.PackManager);
            c.ReferenceClass(globalRow, globalCol, currentRow, currentCol, visitor);
            return ConvertBool(CustomLanguage.GetSecondaries(visitor.Visitor));
        }

        private static bool ConvertBool(string r)
        {
            // The text is trimmed and compared with the TRUE and FALSE formula tokens, ignoring
            // case, so " True " gives true. Any other text throws.
            if (string.Equals(r.Trim(), TFormulaMessages.TokenString(TFormulaToken.fmTrue), StringComparison.OrdinalIgnoreCase))
                return true;
            if (!string.Equals(r.Trim(), TFormulaMessages.TokenString(TFormulaToken.fmFalse), StringComparison.OrdinalIgnoreCase))
                FlxMessages.ThrowException(FlxErr.ErrInvalidRefTag3, r, TFormulaMessages.TokenString(TFormulaToken.fmTrue), TFormulaMessages.TokenString(TFormulaToken.fmFalse));
            return false;
            

        }

        protected override void Dispose(bool dispose)
        {
            try
            {
                // The compiled arguments are released inside try, so base.Dispose still runs even
                // if releasing one of them throws.
                if (dispose && Args != null)
                    for (int i = 0; i < Args.Length; i++) if (Args[i] != null) Args[i].Dispose();
            }
            finally
            {
                base.Dispose(dispose);
            }
        }
    }
}
