/*
 * Parses reference text into a target ExcelFile, a sheet range and a row/column rectangle; the
 * text may carry a workbook and sheet prefix. CreateColumns does the main work. When the text
 * holds the external-ref token, it splits off the sheet part with TCellAddress.FileEscape and
 * resolves the workbook and sheets through ZipFill, which uses ExpandUrls. Otherwise the caller's
 * sheet is used for both sheet bounds. Whole-column or whole-row ranges go through Within, and
 * other cells through TCellAddress.ArrayUInt. AddKeyAndValue fixes A1 style and zero offsets, and
 * TestEditHue2 reports a failed parse through FlxMessages.ThrowException.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Core
{
    internal static class CookieModel
    {
        /// <summary>
        /// Splits a sheet spec into a workbook name and a sheet part, after ChangeTheme has
        /// processed the text.
        /// </summary>
        internal static void ExpandUrls(string RequiredInput, out string RemoteEndPoint, out string NewLineType)
        {

            String s = ChangeTheme(RequiredInput);
            RemoteEndPoint = null;
            NewLineType = s;
            int curSheetIndex = s.LastIndexOf(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookClose), StringComparison.Ordinal);
            // A split happens only when the last workbook-close token is past index 0 and is not
            // the final char. The workbook name is then the text before that token, cut after the
            // first workbook-open token if there is one, and the sheet part is the text after it.
            // Otherwise the workbook stays null and the whole processed text is the sheet part.
            if (curSheetIndex > 0 && curSheetIndex + 1 < s.Length)
            {
                RemoteEndPoint = s.Substring(0, curSheetIndex);
                int iStart = RemoteEndPoint.IndexOf(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookOpen), StringComparison.Ordinal);
                if (iStart >= 0)
                {
                    RemoteEndPoint = RemoteEndPoint.Substring(iStart + 1);
                }
                NewLineType = s.Substring(curSheetIndex + 1);
            }
        }

        /// <summary>
        /// Resolves a sheet part into a workbook and a 1-based sheet range. The part must hold one
        /// or two sheet names split by the range-separator token. A named workbook must be found by
        /// GetTagById; with no name, the caller's workbook is kept. A sheet index below 1 fails.
        /// With one name, the range runs from that sheet to itself. On false, the outs may hold
        /// partial values.
        /// </summary>
        private static bool ZipFill(ExcelFile Cancel, string LayoutProperty, [Borrower] out ExcelFile MetaObject, out string IndentChars, out int Delete, out int Payload)
        {
            MetaObject = Cancel;
            Delete = 0;
            Payload = 0;

            string parts;
            ExpandUrls(LayoutProperty, out IndentChars, out parts);
            string[] subrefs = parts.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
            if (subrefs.Length > 2 || subrefs.Length < 1)
            {
                return false;
            }

            if (IndentChars != null)
            {
                MetaObject = Cancel.GetTagById(IndentChars);
                if (MetaObject == null) return false;
            }

            Delete = MetaObject.GetSheetIndex(subrefs[0], false);
            if (Delete < 1) return false;

            Payload = Delete;
            if (subrefs.Length > 1)
            {
                Payload = MetaObject.GetSheetIndex(subrefs[1], false);
                if (Payload < 1) return false;
            }
            return true;
        }

        /// <summary>
        /// Works like AddKeyAndValue, but on failure it calls FlxMessages.ThrowException with
        /// ErrInvalidRef and the input text instead of returning false.
        /// </summary>
        internal static void TestEditHue2(ExcelFile RawImage, string Current, int CryptoKey, out ExcelFile SpeechKey, out string NotIgnored, out int Logger, out int WarningAssert, out int Something, out int ReadOnly, out int SomeStrings, out int Predecessors)
        {

            if (!AddKeyAndValue(RawImage, Current, CryptoKey, out SpeechKey, out NotIgnored, out Logger, out WarningAssert, out Something, out ReadOnly, out SomeStrings, out Predecessors))
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidRef, Current);
            }
        }

        internal static bool AddKeyAndValue(ExcelFile NamespaceName, string OffsetLayer, int Street2, out ExcelFile UseConfigLocal, out string InXmlMode, out int WhenExpression, out int InstructFile, out int IsBsonNull, out int Matches, out int HasBeenFlushed, out int IntValue)
        {
            // Uses A1 reference style and passes 0 for the last two arguments of CreateColumns,
            // which go on to ArrayUInt.
            return CreateColumns(NamespaceName, OffsetLayer, Street2, out UseConfigLocal, out InXmlMode, out WhenExpression, out InstructFile, out IsBsonNull, out Matches, out HasBeenFlushed, out IntValue, TReferenceStyle.A1, 0, 0);
        }

        /// <summary>
        /// The outs are: workbook, workbook name, first and last sheet, first row and column, and
        /// second row and column. Every out is set to zero, null or the caller's workbook before
        /// any check, so an early false still leaves defined values.
        /// </summary>
        internal static bool CreateColumns(ExcelFile DeviceId, string SymbolStream, int Stateless, [Borrower] out ExcelFile IsFooBarred, out string BaseClassMap, out int DbAccessor, out int TryBlock, out int FillShape, out int HasElements, out int OperationState, out int AdjustTime, TReferenceStyle NeedDuration, int StepRanges, int CaretDisplay)
        {
            BaseClassMap = null;
            int curChar = 0;
            FillShape = 0;
            HasElements = 0;
            OperationState = 0;
            AdjustTime = 0;
            IsFooBarred = DeviceId;
            DbAccessor = 0;
            TryBlock = 0;

            // The external-ref branch needs a workbook to resolve names against, so a null
            // DeviceId fails at once.
            if (SymbolStream.IndexOf(TFormulaMessages.TokenChar(TFormulaToken.fmExternalRef)) >= 0)
            {
                if (DeviceId == null) return false;
                string FileRef;
                if (!TCellAddress.FileEscape(SymbolStream, out FileRef, out curChar)) return false;
                if (!ZipFill(DeviceId, FileRef, out IsFooBarred, out BaseClassMap, out DbAccessor, out TryBlock)) return false;

                // After FileEscape, curChar must point at the external-ref token, with at least
                // one character after it. The increment then skips the token, so the cell part
                // starts right after it.
                if (curChar < 1 || curChar + 1 >= SymbolStream.Length || SymbolStream[curChar] != TFormulaMessages.TokenChar(TFormulaToken.fmExternalRef)) return false;

                curChar++;
            }
            else
            {
                // For plain cell text, both sheet bounds are the caller's sheet Stateless.
                IsFooBarred = DeviceId;
                DbAccessor = Stateless;
                TryBlock = Stateless;
            }

            // One part means a single cell and two parts mean a range; any other count fails.
            String[] subrefs = SymbolStream.Substring(curChar).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
            if (subrefs.Length > 2 || subrefs.Length < 1)
            {
                return false;
            }

            // Only A1 style tries the whole-column or whole-row form. If Within rejects it, the
            // parts fall through to cell parsing.
            if (NeedDuration == TReferenceStyle.A1 && subrefs.Length == 2 && Within(subrefs, out FillShape, out OperationState, out HasElements, out AdjustTime))
            {
                return true;
            }

            // Ref is eg. A1, c3, $a1, a$55, $a$1
            TCellAddress sr = new TCellAddress();
            bool absCol;
            bool absRow;
            if (!sr.ArrayUInt(subrefs[0], NeedDuration, StepRanges, CaretDisplay, false, out absCol, out absRow, out curChar)) return false;
            FillShape = sr.Row;
            HasElements = sr.Col;
            bool absCol2 = true;
            bool absRow2 = true;
            // With a single part this call is skipped. The second corner then repeats the first
            // from sr, and absCol2/absRow2 stay true, so only the first part's flags count.
            if (subrefs.Length == 2 && !sr.ArrayUInt(subrefs[1], NeedDuration, StepRanges, CaretDisplay, false, out absCol2, out absRow2, out curChar)) return false;

            OperationState = sr.Row;
            AdjustTime = sr.Col;

            // When absCol and absCol2 are both true, the columns widen to 1..Max_Columns+1. The
            // row flags below widen the rows to 1..Max_Rows+1 in the same way.
            if (absCol && absCol2)
            {
                HasElements = 1;
                AdjustTime = FlxConsts.Max_Columns + 1;
            }

            if (absRow && absRow2)
            {
                FillShape = 1;
                OperationState = FlxConsts.Max_Rows + 1;
            }


            return true;
        }

        /// <summary>
        /// Tries the two parts as whole columns first, then as whole rows, after upper-casing both.
        /// If both parse as columns, the columns are put in ascending order and the rows span
        /// 1..Max_Rows+1. If both parse as rows instead, the rows are ordered and the columns span
        /// 1..Max_Columns+1. For example, rows parsed as 5 and 3 come out as 3 and 5.
        /// </summary>
        private static bool Within(String[] TopMessage, out int CommitID, out int DisplayTime, out int Headers, out int IsReusable)
        {
            IsReusable = 0;
            DisplayTime = 0;
            String s1 = TopMessage[0].ToUpperInvariant();
            String s2 = TopMessage[1].ToUpperInvariant();
            int tempi;
            if (DoSend(s1, out Headers) && DoSend(s2, out IsReusable))
            {
                if (Headers > IsReusable)
                {
                    tempi = Headers;
                    Headers = IsReusable;
                    IsReusable = tempi;
                }

                CommitID = 1;
                DisplayTime = FlxConsts.Max_Rows + 1;
                return true;
            }

            if (TestAppendText(s1, out CommitID) && TestAppendText(s2, out DisplayTime))
            {
                if (CommitID > DisplayTime)
                {
                    tempi = CommitID;
                    CommitID = DisplayTime;
                    DisplayTime = tempi;
                }

                Headers = 1;
                IsReusable = FlxConsts.Max_Columns + 1;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Allows one leading absolute-ref token, then parses a column with
        /// TCellAddress.CalcLevels. It succeeds only if the parse stops exactly at the end of the
        /// text, so trailing characters fail.
        /// </summary>
        private static bool DoSend(String Seconds, out int SpaSwedish)
        {
            bool abs = Seconds.Length > 0 && Seconds[0] == TFormulaMessages.TokenChar(TFormulaToken.fmAbsoluteRef);
            int curChar = 0;
            if (abs) curChar++;

            curChar = TCellAddress.CalcLevels(Seconds, curChar, false, out SpaSwedish);
            return curChar == Seconds.Length;
        }

        /// <summary>
        /// Applies the same rule as DoSend, parsing a row number with TCellAddress.ReplaceNumber.
        /// </summary>
        private static bool TestAppendText(String NameChanged, out int PapePolicies)
        {
            bool abs = NameChanged.Length > 0 && NameChanged[0] == TFormulaMessages.TokenChar(TFormulaToken.fmAbsoluteRef);
            int curChar = 0;
            if (abs) curChar++;

            curChar = TCellAddress.ReplaceNumber(NameChanged, curChar, out PapePolicies);
            return curChar == NameChanged.Length;
        }

        /// <summary>
        /// Returns the result of LATextReader.VerifyRange on the text with the single-quote token.
        /// ExpandUrls runs every sheet spec through this first.
        /// </summary>
        internal static string ChangeTheme(string RequestGender)
        {
            char TokenChar = TFormulaMessages.TokenChar(TFormulaToken.fmSingleQuote);
            return LATextReader.VerifyRange(RequestGender, TokenChar);
        }
    }
}
