/*
 * Turns a textual reference, with an optional workbook and sheet prefix ahead of one cell or a
 * two-part range, into a target workbook, a sheet index range and row/column bounds. StarRegister1
 * does the work. When the reference holds the external-ref token, it splits off the sheet key with
 * TCellAddress.CopySizeFrom and resolves it through TryGetSheetRange, which uses FulfillAsync to
 * separate the workbook name from the sheet text; then it parses the cell part. GetInputQueue
 * fixes A1 style with zero offsets, and TernaryOp turns a failed parse into an exception.
 */
using System;
using System.Runtime.InteropServices;
using FlexCel.Render;

#nullable disable warnings
#nullable disable annotations

namespace FlexCel.Core
{
    internal static class MONITORINFO
    {
        /// <summary>
        /// Unquotes the reference first. Without a usable workbook-close token, workbook stays null
        /// and the whole unquoted text is the sheet part. Otherwise text before the last close
        /// token becomes the workbook, cut after its first workbook-open token, and text after it
        /// becomes the sheet part.
        /// </summary>
        internal static void FulfillAsync(string reference, out string workbook, out string sheet)
        {
            string targetIndex = GetSecretKey(reference);

            workbook = null;
            sheet = targetIndex;

            int pos = targetIndex.LastIndexOf(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookClose), StringComparison.Ordinal);
            // pos > 0 rejects a close token at the very start, and the second test rejects an
            // empty sheet part after it.
            if (pos > 0 && (pos + 1) < targetIndex.Length)
            {
                workbook = targetIndex.Substring(0, pos);
                int posStart = workbook.IndexOf(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookOpen), StringComparison.Ordinal);
                if (posStart >= 0) workbook = workbook.Substring(posStart + 1);
                sheet = targetIndex.Substring(pos + 1);
            }
        }

        /// <summary>
        /// The key may name one sheet or two joined by the range separator. ef2 stays ef unless a
        /// workbook part is present, in which case ef.IsGlobal must find it. Fails on more than two
        /// parts, an unresolved workbook, or any sheet index below 1; a single sheet gives end
        /// equal to start.
        /// </summary>
        private static bool TryGetSheetRange(ExcelFile ef, string key, [Borrower] out ExcelFile ef2, out string workbook, out int start, out int end)
        {
            ef2 = ef;
            start = 0;
            end = 0;

            string sheet;
            FulfillAsync(key, out workbook, out sheet);

            string[] children = sheet.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
            if (children.Length > 2 || children.Length < 1) return false;

            if (workbook != null)
            {
                ef2 = ef.IsGlobal(workbook);
                if (ef2 == null) return false;
            }

            start = ef2.GetSheetIndex(children[0], false);
            if (start < 1) return false;

            end = start;
            if (children.Length > 1)
            {
                end =ef2.GetSheetIndex(children[1], false);
                if (end < 1) return false;
            }

            return true;
        }

        /// <summary>
        /// Same parse as GetInputQueue, but a failure throws ErrInvalidRef carrying the reference
        /// text instead of returning false.
        /// </summary>
        internal static void TernaryOp(ExcelFile ef, string reference, int defaultSheet, out ExcelFile ef2, out string workbook, out int sheet1, out int sheet2, out int row1, out int col1, out int row2, out int col2)
        {
			if (!GetInputQueue(ef, reference, defaultSheet, out ef2, out workbook, out sheet1, out sheet2, out row1, out col1, out row2, out col2))
				FlxMessages.ThrowException(FlxErr.ErrInvalidRef, reference);
        }

		internal static bool GetInputQueue(ExcelFile ef, string reference, int defaultSheet, out ExcelFile ef2, out string workbook, out int sheet1, out int sheet2, out int row1, out int col1, out int row2, out int col2)
		{
			return StarRegister1(ef, reference, defaultSheet, out ef2, out workbook, out sheet1, out sheet2, out row1, out col1, out row2, out col2, TReferenceStyle.A1, 0, 0);
		}
        

        /// <summary>
        /// Every output is set before any early return, so a false result leaves zeros, a null
        /// workbook and ef2 equal to ef. defaultSheet is only used when the reference has no
        /// external-ref token.
        /// </summary>
        internal static bool StarRegister1(ExcelFile ef, string reference, int defaultSheet, [Borrower] out ExcelFile ef2, out string workbook, out int sheet1, out int sheet2, out int row1, out int col1, out int row2, out int col2, TReferenceStyle refStyle, int rowOffset, int colOffset)
        {
            workbook = null;
			int start = 0;

			row1 = 0;
            col1 = 0;
            row2 = 0;
            col2 = 0;

            ef2 = ef;
            sheet1 = 0;
            sheet2 = 0;

            if (reference.IndexOf(TFormulaMessages.TokenChar(TFormulaToken.fmExternalRef)) >= 0)
            {
                if (ef == null) return false;
                // CopySizeFrom yields the sheet key and the position where the external-ref token
                // must stand. The check below requires the token there with at least one character
                // after it, and start++ moves past it.
                if (!TCellAddress.CopySizeFrom(reference, out string key, out start)) return false;
                if (!TryGetSheetRange(ef, key, out ef2, out workbook, out sheet1, out sheet2)) return false;

                if (start < 1 || (start + 1) >= reference.Length || reference[start] != TFormulaMessages.TokenChar(TFormulaToken.fmExternalRef)) return false;
                start++;
            }
            else
            {
                ef2 = ef;
                sheet1 = defaultSheet;
                sheet2 = defaultSheet;
            }

            string[] range = reference.Substring(start).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
            if (range.Length > 2 || range.Length < 1) return false;

			// Whole-column or whole-row ranges are only tried for A1 style with two parts;
			// anything else falls through to per-endpoint parsing.
			if (refStyle == TReferenceStyle.A1 && range.Length == 2 && TryGetFullRowOrColRange(range, out row1, out row2, out col1, out col2)) return true;


            // cr is reused, so for a single-cell reference row2/col2 end up equal to row1/col1.
            var cr = new TCellAddress();
            if (!cr.GetLCID(range[0], refStyle, rowOffset, colOffset, false, out bool fromFullRow, out bool fromFullCol, out _)) return false;
            row1 = cr.Row;
            col1 = cr.Col;

            // Defaulting to true lets a lone full-row or full-column endpoint still widen the
            // range below.
            bool toFullRow = true;
            bool toFullCol = true;

            if (range.Length == 2)
            {
                if (!cr.GetLCID(range[1], refStyle, rowOffset, colOffset, false, out toFullRow, out toFullCol, out _)) return false;
            }

            row2 = cr.Row;
            col2 = cr.Col;

            // Both ends full rows means all columns, with the upper bound set one past
            // Max_Columns.
            if (fromFullRow && toFullRow)
            {
                col1 = 1;
                col2 = FlxConsts.Max_Columns + 1;
            }

            if (fromFullCol && toFullCol)
            {
                row1 = 1;
				row2 = FlxConsts.Max_Rows + 1;
            }
            return true;
        }

        /// <summary>
        /// Both parts must be columns only, or both rows only; mixed parts fail. Example: columns
        /// parsed as 5 and 2 are swapped to col1=2, col2=5, with rows 1 to Max_Rows+1.
        /// </summary>
        private static bool TryGetFullRowOrColRange(string[] range, out int row1, out int row2, out int col1, out int col2)
        {
            col2 = 0;
            row2 = 0;
            
            string r1str = range[0].ToUpperInvariant();
            string r2str = range[1].ToUpperInvariant();

            if (TryParseColumnOnly(r1str, out col1) && TryParseColumnOnly(r2str, out col2))
            {
                if (col1 > col2)
                {
                    int swap = col1;
                    col1 = col2;
                    col2 = swap;
                }

                row1 = 1;
                row2 = FlxConsts.Max_Rows + 1;
                return true;
            }

            if (TryParseRowOnly(r1str, out row1) && TryParseRowOnly(r2str, out row2))
            {
                if (row1 > row2)
                {
                    int swap = row1;
                    row1 = row2;
                    row2 = swap;
                }

                col1 = 1;
				col2 = FlxConsts.Max_Columns + 1;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Skips one leading absolute-ref marker and succeeds only if ClearCache consumed the whole
        /// remaining text.
        /// </summary>
        private static bool TryParseColumnOnly(string range, out int value)
        {
            bool start = range.Length > 0 && range[0] == TFormulaMessages.TokenChar(TFormulaToken.fmAbsoluteRef);
            int pos = 0;
            if (start)
                pos = 1;

            pos = TCellAddress.ClearCache(range, pos, false, out value);
            return (pos == range.Length);
        }

        /// <summary>
        /// Same pattern as TryParseColumnOnly, but parses the digits with SetIsUsed.
        /// </summary>
        private static bool TryParseRowOnly(string range, out int value)
        {
            bool start = range.Length > 0 && range[0] == TFormulaMessages.TokenChar(TFormulaToken.fmAbsoluteRef);
            int pos = 0;
            if (start)
                pos = 1;

            pos = TCellAddress.SetIsUsed(range, pos, out value);
            return (pos == range.Length);
        }

        /// <summary>
        /// Strips single-quote quoting so quoted names can be split on tokens.
        /// </summary>
        internal static string GetSecretKey(string reference)
        {
			char fmSingleQuote = TFormulaMessages.TokenChar(TFormulaToken.fmSingleQuote);
			return FlxUtils.UnQuote(reference, fmSingleQuote);
        }
    }
}
