/*
 * Parses a reference string into a target ExcelFile, a first and last sheet index, and first and
 * last row and column. TestTarget does the work. When the text contains fmExternalRef, the text
 * before it is resolved to a file and sheets through InlineAssembly, which calls ShowView to split
 * off an optional workbook name. The rest is split on fmRangeSep into one or two cell parts. A1
 * style first tries whole-column or whole-row pairs through SlopesEqual. CreateDirsTest calls
 * TestTarget with A1 style and zero offsets, and LastError throws ErrInvalidRef when that fails.
 */
using System;

namespace FlexCel.Core
{
	#region Using directives

	#endregion

    #region MessageOpcode
    internal static class MessageOpcode
    {
        /// <summary>
        /// Unquotes the text, then looks for the last fmWorkbookClose token. If it is found after
        /// position 0 and is not the final character, Formats gets the text before it, cut after
        /// the first fmWorkbookOpen token if one exists, and ImageId gets the text after it.
        /// Otherwise Formats is null and ImageId is the whole unquoted text. Example: for
        /// open+Book+close+Sheet, Formats is Book and ImageId is Sheet.
        /// </summary>
        internal static void ShowView(string Durable, out string Formats, out string ImageId)
        {
            string Image = FillList(Durable);
            Formats = null;
            ImageId = Image;

            int ApplicationUri = Image.LastIndexOf(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookClose), StringComparison.Ordinal);
            if (ApplicationUri > 0 && ApplicationUri + 1 < Image.Length)
            {
                Formats = Image.Substring(0, ApplicationUri);
                int Workbook = Formats.IndexOf(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookOpen), StringComparison.Ordinal);
                if (Workbook >= 0)
                {
                    Formats = Formats.Substring(Workbook + 1);
                }
                ImageId = Image.Substring(ApplicationUri + 1);
            }
        }
        /// <summary>
        /// Resolves the sheet prefix to a file and a first and last sheet index. One or two names
        /// are allowed. A single name gives equal first and last indexes. Both indexes must be at
        /// least 1. On a false return, some out values may already have been assigned.
        /// </summary>
        private static bool InlineAssembly(ExcelFile ShippingCode, string IndexSize, [Borrower] out ExcelFile LogMessages, out string RelatedSymbols, out int GoToFileReturn, out int IntValues)
        {
            LogMessages = ShippingCode;
            GoToFileReturn = 0;
            IntValues = 0;
            string ImageId;
            ShowView(IndexSize, out RelatedSymbols, out ImageId);

            string[] EmployeeName = ImageId.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));

            if (EmployeeName.Length > 2 || EmployeeName.Length < 1) return false;

            if (RelatedSymbols != null)
            {
                // With a workbook name, the lookup switches from ShippingCode to the file that
                // PermaRef returns for that name, and a null result fails the whole reference.
                LogMessages = ShippingCode.PermaRef(RelatedSymbols);
                if (LogMessages == null) return false;
            }
            GoToFileReturn = LogMessages.GetSheetIndex(EmployeeName[0], false);
            if (GoToFileReturn < 1) return false;

            IntValues = GoToFileReturn;
            if (EmployeeName.Length > 1)
            {
                IntValues = LogMessages.GetSheetIndex(EmployeeName[1], false);
                if (IntValues < 1) return false;
            }
            return true;
        }


        /// <summary>
        /// Throwing variant of CreateDirsTest. It passes the outputs through unchanged and reports
        /// the original text in the exception.
        /// </summary>
        internal static void LastError(ExcelFile UncheckedToken, string ThirdItem, int Projection, out ExcelFile ConfigManager, out string LastWarning, out int ContentFormat, out int NavPage3, out int InputFile, out int FieldMap, out int HasOverrides, out int IsMetaData)
        {
            if (!CreateDirsTest(UncheckedToken, ThirdItem, Projection, out ConfigManager, out LastWarning, out ContentFormat, out NavPage3, out InputFile, out FieldMap, out HasOverrides, out IsMetaData))
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidRef, ThirdItem);
            }

        }

        internal static bool CreateDirsTest(ExcelFile CacheHits, string UnderlyingName, int Operation, out ExcelFile Conferences, out string Lexeme, out int PropertyB, out int HttpOnly, out int AddressType, out int AssertUser, out int SmartInterior, out int UniqueColumns)
        {
            return TestTarget(CacheHits, UnderlyingName, Operation, out Conferences, out Lexeme, out PropertyB, out HttpOnly, out AddressType, out AssertUser, out SmartInterior, out UniqueColumns, TReferenceStyle.A1, 0, 0);
        }

        /// <summary>
        /// Outputs are the file, the workbook name, the first and last sheet, and then first row,
        /// first column, last row and last column, in that order. The trailing three arguments set
        /// the reference style and the two offsets passed to SetTextEffects.
        /// </summary>
        internal static bool TestTarget(ExcelFile CausesDirty, string CanonicalXri, int TargetUri, [Borrower] out ExcelFile EmittedEvents, out string FaultedMessage, out int Producttitle, out int TokenValue, out int IsWarning, out int ServerVariable, out int Valufffff, out int RootUrl, TReferenceStyle MethodFlags, int IndentLengths, int ReqStream)
        {
            FaultedMessage = null;
            int i = 0;
            IsWarning = 0;
            ServerVariable = 0;
            Valufffff = 0;
            RootUrl = 0;

            EmittedEvents = CausesDirty;
            Producttitle = 0;
            TokenValue = 0;
            if (CanonicalXri.IndexOf(TFormulaMessages.TokenChar(TFormulaToken.fmExternalRef)) >= 0)
            {
                if (CausesDirty == null) return false;
                string UriOffsetHint;
                if (TCellAddress.MakePinnedType(CanonicalXri, out UriOffsetHint, out i) == false) return false;
                if (!InlineAssembly(CausesDirty, UriOffsetHint, out EmittedEvents, out FaultedMessage, out Producttitle, out TokenValue)) return false;
                if (i < 1 || i + 1 >= CanonicalXri.Length || CanonicalXri[i] != TFormulaMessages.TokenChar(TFormulaToken.fmExternalRef)) return false;
                ++i;
            }
            else
            {
                EmittedEvents = CausesDirty;
                // Without a sheet prefix, the given file is used, and TargetUri becomes both the
                // first and the last sheet.
                Producttitle = TargetUri;
                TokenValue = TargetUri;
            }

            string[] EmployeeName = CanonicalXri.Substring(i).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));

            if (EmployeeName.Length > 2 || EmployeeName.Length < 1) return false;

            // Only A1 style with two parts tries the whole-column or whole-row form. If
            // SlopesEqual fails, parsing falls through to the ordinary cell parsing below.
            if (MethodFlags == TReferenceStyle.A1 && EmployeeName.Length == 2 && SlopesEqual(EmployeeName, out IsWarning, out Valufffff, out ServerVariable, out RootUrl)) return true;

            TCellAddress c = new TCellAddress();


            bool ColAbsolute = false, RowAbsolute = false, ColMarkerScored = false;
            if (!c.SetTextEffects(EmployeeName[0], MethodFlags, IndentLengths, ReqStream, false, out ColAbsolute, out RowAbsolute, out ColMarkerScored)) return false;
            IsWarning = c.Row;
            ServerVariable = c.Col;

            // Both flags start true, so with a single part the bounds copy the first cell, and
            // that part's own flags alone decide the widening below.
            bool ColAbsolute2 = true;
            bool RowAbsolute2 = true;
            if (EmployeeName.Length == 2 && !c.SetTextEffects(EmployeeName[1], MethodFlags, IndentLengths, ReqStream, false, out ColAbsolute2, out RowAbsolute2, out ColMarkerScored)) return false;
            Valufffff = c.Row;
            RootUrl = c.Col;
            // When both parts report ColAbsolute, the column span becomes 1 to Max_Columns + 1.
            // RowAbsolute widens the row span the same way.
            if (ColAbsolute && ColAbsolute2) { ServerVariable = 1; RootUrl = FlxConsts.Max_Columns + 1; }
            if (RowAbsolute && RowAbsolute2) { IsWarning = 1; Valufffff = FlxConsts.Max_Rows + 1; }
            return true;
        }

        /// <summary>
        /// Outputs map to first row, last row, first column and last column. If both parts parse
        /// fully through TestAggregate, they become the columns, swapped if they are out of order,
        /// and the rows span 1 to Max_Rows + 1. Example: parts giving 5 and 2 yield first column 2
        /// and last column 5. Otherwise, if both parse through LShiftInteger, they become the rows
        /// and the columns span 1 to Max_Columns + 1.
        /// </summary>
        private static bool SlopesEqual(string[] TokenPosition, out int SourceId, out int MethodCall, out int RestartMessage, out int Secondary)
        {
            Secondary = 0;
            MethodCall = 0;
            string Identifier = TokenPosition[0].ToUpperInvariant();
            string Identifier2 = TokenPosition[1].ToUpperInvariant();
            if (TestAggregate(Identifier, out RestartMessage) && TestAggregate(Identifier2, out Secondary))
            {
                if (RestartMessage > Secondary)
                {
                    int aux = RestartMessage;
                    RestartMessage = Secondary;
                    Secondary = aux;
                }
                SourceId = 1;
                MethodCall = FlxConsts.Max_Rows + 1;
                return true;
            }
            if (LShiftInteger(Identifier, out SourceId) && LShiftInteger(Identifier2, out MethodCall))
            {
                if (SourceId > MethodCall)
                {
                    int aux = SourceId;
                    SourceId = MethodCall;
                    MethodCall = aux;
                }
                RestartMessage = 1;
                Secondary = FlxConsts.Max_Columns + 1;
                return true;
            }
            return false;
        }

        private static bool TestAggregate(string QueryResult, out int MarkerBrush)
        {
            // One leading fmAbsoluteRef character is skipped. The part counts only if RollbackTo
            // then consumes every remaining character.
            bool IsReference = (QueryResult.Length) > 0 && QueryResult[0] == TFormulaMessages.TokenChar(TFormulaToken.fmAbsoluteRef);
            int k = 0;
            if (IsReference)
            {
                ++k;
            }
            k = TCellAddress.RollbackTo(QueryResult, k, false, out MarkerBrush);

            return k == QueryResult.Length;
        }

        private static bool LShiftInteger(string UnknownSender, out int EventParsing)
        {
            // Same rule as TestAggregate, but the remaining characters are parsed with
            // SimpleRuleTest.
            bool IsReference = (UnknownSender.Length) > 0 && UnknownSender[0] == TFormulaMessages.TokenChar(TFormulaToken.fmAbsoluteRef);
            int k = 0;
            if (IsReference)
            {
                ++k;
            }
            k = TCellAddress.SimpleRuleTest(UnknownSender, k, out EventParsing);

            return k == UnknownSender.Length;
        }

        /// <summary>
        /// Strips fmSingleQuote quoting with FlxUtils.UnQuote before any token search, so tokens
        /// are looked up in the unquoted text.
        /// </summary>
        internal static string FillList(string IntoVariable)
        {
            char SingleQuoteChar = TFormulaMessages.TokenChar(TFormulaToken.fmSingleQuote);
            return FlxUtils.UnQuote(IntoVariable, SingleQuoteChar);
        }

    }
    #endregion

}
