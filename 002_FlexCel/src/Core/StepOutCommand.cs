/*
 * Turns reference text into a workbook, a first and last sheet, and a first and last row and
 * column. MockMethod splits off the file part, Method resolves it and the sheet names, and
 * InSearch1 parses the cell part. GetObjectData handles two-part references that name only columns
 * or only rows. Spans that are left open are widened to run from 1 to one past FlxConsts.Max_Rows
 * or Max_Columns.
 */
namespace FlexCel.Core
{
	using System;

	#region Uses
	using FlexCel.Core;
	
	#endregion

    internal static class StepOutCommand
	{
        /// <summary>
        /// Splits the text, after StopService, at the last fmWorkbookClose token. The part before
        /// that token goes to SourceMember, cut after the first fmWorkbookOpen token if there is
        /// one, and the part after it goes to IdProperty. The code steps one character past each
        /// token's index.
        /// </summary>
        internal static void MockMethod(string Separator, out string SourceMember, out string IdProperty)
        {
            string Value = StopService(Separator);
            SourceMember = null;
            IdProperty = Value;
            int fmWorkbookClose = Value.LastIndexOf(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookClose), StringComparison.Ordinal);
            // If the close token is missing, at index 0 or the last character, there is no file
            // part. SourceMember then stays null and IdProperty holds the whole text.
            if (fmWorkbookClose <= 0 || fmWorkbookClose + 1 >= Value.Length)
            {
                return;
            }

            SourceMember = Value.Substring(0, fmWorkbookClose);
            int indexOf = SourceMember.IndexOf(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookOpen), StringComparison.Ordinal);
            if (indexOf >= 0)
            {
                SourceMember = SourceMember.Substring(indexOf + 1);
            }

            IdProperty = Value.Substring(fmWorkbookClose + 1);
        }

        /// <summary>
        /// Resolves the optional file and the one or two sheet names. An index below 1 means a name
        /// was not found and makes the call fail. With a single name, both sheet outputs hold the
        /// same index.
        /// </summary>
        private static bool Method(ExcelFile RoomType, string DefaultPoint, [Borrower] out ExcelFile ColorOutHigh, out string AggregateType, out int PrivateData, out int ToolItem)
        {
            ColorOutHigh = RoomType;
            PrivateData = 0;
            ToolItem = 0;

            string LocalToken;
            MockMethod(DefaultPoint, out AggregateType, out LocalToken);

            string[] ParsedRef = LocalToken.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
            if (ParsedRef.Length > 2 || ParsedRef.Length < 1) return false;

            if (AggregateType != null)
            {
                ColorOutHigh = RoomType.GetNamespaces(AggregateType);
                if (ColorOutHigh == null) return false;
            }

            PrivateData = ColorOutHigh.GetSheetIndex(ParsedRef[0], false);
            if (PrivateData < 1) return false; //cannot get a sheet from name.
            ToolItem = PrivateData;

            if (ParsedRef.Length > 1)
            {
                ToolItem = ColorOutHigh.GetSheetIndex(ParsedRef[1], false);
                if (ToolItem < 1)  return false; //cannot get a sheet from name.
            }
            return true;
        }

        /// <summary>
        /// Same as WriteLine, but it raises ErrInvalidRef with the reference text instead of
        /// returning false.
        /// </summary>
        internal static void FindAllUsers(ExcelFile HoistedReturn, string StartsLine, int ScheduledAt, out ExcelFile RChevronToken, out string IfRange, out int NestedStruct, out int Chunks, out int MTA2STA, out int IsListCreated, out int UniqueId, out int LocalTime)
        {
            if (!WriteLine(HoistedReturn, StartsLine, ScheduledAt, out RChevronToken, out IfRange, out NestedStruct, out Chunks, out MTA2STA, out IsListCreated, out UniqueId, out LocalTime))
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidRef, StartsLine);
            }
        }

        internal static bool WriteLine(ExcelFile County, string TreeView, int PropertyMapped, out ExcelFile Events, out string Warning, out int IsSpecialCss, out int ContextKey, out int AllDayLower, out int NewNode, out int Global, out int TryStart)
        {
            return InSearch1(County, TreeView, PropertyMapped, out Events, out Warning, out IsSpecialCss, out ContextKey, out AllDayLower, out NewNode, out Global, out TryStart, TReferenceStyle.A1, 0, 0);
        }

        /// <summary>
        /// The outputs, in order, are: workbook, file name, first sheet, last sheet, first row,
        /// first column, last row, last column. All are reset first.
        /// </summary>
        internal static bool InSearch1(ExcelFile IsBsonMaxKey, string IsPrimary, int NoWildcardUri, [Borrower] out ExcelFile StartTimeUtc, out string RelSeqPos, out int NewStartTime, out int ShouldIgnore, out int Discriminator, out int SubtypeId, out int PromptText, out int OriginalEvent, TReferenceStyle Important, int APIToken, int ArrayRank)
        {
            RelSeqPos = null;
            int LocalToken = 0;
            Discriminator = 0;
            SubtypeId = 0;
            PromptText = 0;
            OriginalEvent = 0;

            StartTimeUtc = IsBsonMaxKey;
            NewStartTime = 0;
            ShouldIgnore = 0;

            // A reference holding the fmExternalRef mark needs a workbook. The mark's position
            // from GetOrdinal must not be first or last and must hold the mark, and parsing then
            // resumes just after it.
            if (IsPrimary.IndexOf(TFormulaMessages.TokenChar(TFormulaToken.fmExternalRef)) >= 0)
            {
                if (IsBsonMaxKey == null) return false;

                string Source;
                if (!TCellAddress.GetOrdinal(IsPrimary, out Source, out LocalToken)) return false;
                if (!Method(IsBsonMaxKey, Source, out StartTimeUtc, out RelSeqPos, out NewStartTime, out ShouldIgnore)) return false;
                if (LocalToken < 1 || LocalToken + 1 >= IsPrimary.Length) return false;
                if (IsPrimary[LocalToken] != TFormulaMessages.TokenChar(TFormulaToken.fmExternalRef)) return false;

                LocalToken++;
            }
            else
            {
                StartTimeUtc = IsBsonMaxKey;
                // With no mark, both sheet outputs take the given sheet index.
                NewStartTime = NoWildcardUri;
                ShouldIgnore = NoWildcardUri;
            }

            string[] ParsedRef = IsPrimary.Substring(LocalToken).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
            if (ParsedRef.Length > 2 || ParsedRef.Length < 1) return false;

            // In A1 style, a two-part range is first tried as whole columns or whole rows, and
            // only after that as two cells.
            if (Important == TReferenceStyle.A1 && ParsedRef.Length == 2 && GetObjectData(ParsedRef, out Discriminator, out PromptText, out SubtypeId, out OriginalEvent)) return true;

            TCellAddress address = new TCellAddress();
            bool ColAbs1, RowAbs1, IsA1Ref;
            if (!address.TestPassword(ParsedRef[0], Important, APIToken, ArrayRank, false, out ColAbs1, out RowAbs1, out IsA1Ref)) return false;

            Discriminator = address.Row;
            SubtypeId = address.Col;

            bool ColAbs2 = true;
            bool RowAbs2 = true;
            if (ParsedRef.Length == 2)
            {
                if (!address.TestPassword(ParsedRef[1], Important, APIToken, ArrayRank, false, out ColAbs2, out RowAbs2, out IsA1Ref)) return false;
            }

            // A single part leaves the address on the first cell, so the range starts and ends
            // there. ColAbs2 and RowAbs2 stay true in that case, so only the first cell's flags
            // decide the widening below.
            PromptText = address.Row;
            OriginalEvent = address.Col;

            // When the flags for both ends are true, the span widens to its full range no matter
            // what was parsed.
            if (ColAbs1 && ColAbs2)
            {
                SubtypeId = 1;
                OriginalEvent = FlxConsts.Max_Columns + 1;
            }

            if (RowAbs1 && RowAbs2)
            {
                Discriminator = 1;
                PromptText = FlxConsts.Max_Rows + 1;
            }
            return true;
        }

        /// <summary>
        /// Both parts are upper-cased and read first as columns through BuildPool, then as rows
        /// through Events. A pair that reads both ways is taken as columns. The ends are swapped if
        /// needed, so parts reading 5 and 2 give 2 to 5.
        /// </summary>
        private static bool GetObjectData(string[] Uptime, out int IsWriteable, out int RememberMe, out int EmitCount, out int Mobile)
        {
            Mobile = 0;
            RememberMe = 0;

            string A1 = Uptime[0].ToUpperInvariant();
            string C1 = Uptime[1].ToUpperInvariant();
            if (BuildPool(A1, out EmitCount) && BuildPool(C1, out Mobile))
            {
                if (EmitCount > Mobile)
                {
                    int Swap = EmitCount;
                    EmitCount = Mobile;
                    Mobile = Swap;
                }

                IsWriteable = 1;
                RememberMe = FlxConsts.Max_Rows + 1;
                return true;
            }

            if (Events(A1, out IsWriteable) && Events(C1, out RememberMe))
            {
                if (IsWriteable > RememberMe)
                {
                    int Swap = IsWriteable;
                    IsWriteable = RememberMe;
                    RememberMe = Swap;
                }

                EmitCount = 1;
                Mobile = FlxConsts.Max_Columns + 1;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Succeeds only when Unassign, started after an optional leading fmAbsoluteRef mark, stops
        /// exactly at the end of the text.
        /// </summary>
        private static bool BuildPool(string IgnoreFailures, out int Instagram)
        {
            int p = 0;

            if (IgnoreFailures.Length > 0 && IgnoreFailures[0] == TFormulaMessages.TokenChar(TFormulaToken.fmAbsoluteRef))
            {
                p++;
            }

            p = TCellAddress.Unassign(IgnoreFailures, p, false, out Instagram);
            return p == IgnoreFailures.Length;
        }

        /// <summary>
        /// Works like BuildPool but reads through TCellAddress.GetHeight. GetObjectData uses the
        /// result as a row index.
        /// </summary>
        private static bool Events(string IsAbsoluteUri, out int FileSuffix)
        {
            int p = 0;

            if (IsAbsoluteUri.Length > 0 && IsAbsoluteUri[0] == TFormulaMessages.TokenChar(TFormulaToken.fmAbsoluteRef))
            {
                p++;
            }

            p = TCellAddress.GetHeight(IsAbsoluteUri, p, out FileSuffix);
            return p == IsAbsoluteUri.Length;
        }

        internal static string StopService(string PendingInvite)
        {
            return ExecuteMethod.Disassemble(PendingInvite, TFormulaMessages.TokenChar(TFormulaToken.fmSingleQuote));
        }
    }
}
