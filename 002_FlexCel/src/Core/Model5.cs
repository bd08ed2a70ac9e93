using System;
using FlexCel.Core;


#if(WPF)
	
	using System.Windows;
	

#if (WINDOWS_UWP)
    using Windows.UI.Xaml.Media;
#endif
#else

#endif

namespace FlexCel.Core
{
    internal static class Model5
    {
        #region External Ref
        internal static void CompareTo(string BuildNumber, out string IsSized, out string Asserts)
        {
            string FnName = IsNamedAssign(BuildNumber);
            IsSized = null;
            Asserts = FnName;
            int ColName = FnName.LastIndexOf(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookClose), StringComparison.Ordinal);
            if (ColName > 0 && (ColName + 1) < FnName.Length)
            {
                IsSized = FnName.Substring(0, ColName);
                int ChngHeight = IsSized.IndexOf(TFormulaMessages.TokenString(TFormulaToken.fmWorkbookOpen), StringComparison.Ordinal);
                if (ChngHeight >= 0)
                    IsSized = IsSized.Substring(ChngHeight + 1);

                Asserts = FnName.Substring(ColName + 1);
            }
        }

        private static bool SetContext(ExcelFile InpcProperty, string IsValidCss, [Borrower] out ExcelFile HasBeenFlushed, out string UsedNamespaces, out int Assistant, out int SmtpServer)
        {
            HasBeenFlushed = InpcProperty;
            Assistant = 0;
            SmtpServer = 0;

            string Item;
            CompareTo(IsValidCss, out UsedNamespaces, out Item);
            string[] DrillDown = Item.Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
            if (DrillDown.Length > 2 || DrillDown.Length < 1) return false;

            if (UsedNamespaces != null)
            {
                HasBeenFlushed = InpcProperty.RemoveAll(UsedNamespaces);
                if (HasBeenFlushed == null) return false;
            }

            Assistant = HasBeenFlushed.GetSheetIndex(DrillDown[0], false);
            if (Assistant < 1) return false;

            SmtpServer = Assistant;
            if (DrillDown.Length > 1)
            {
                SmtpServer = HasBeenFlushed.GetSheetIndex(DrillDown[1], false);
                if (SmtpServer < 1) return false;
            }
            return true;
        }

        internal static void FromBytes(ExcelFile ObjectName, string SuperClassMap, int Sensors, out ExcelFile NewState, out string IsOrganizer, out int RawOptions, out int IsAutoClass, out int Clippy, out int IsUnhandled, out int Resource, out int LivePreview)
        {
			if(!WebChat(ObjectName, SuperClassMap, Sensors, out NewState, out IsOrganizer, out RawOptions, out IsAutoClass, out Clippy, out IsUnhandled, out Resource, out LivePreview)) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, SuperClassMap);
        }

        internal static bool WebChat(ExcelFile IsGuid, string Participants, int HandlerType, out ExcelFile HttpWebRequest, out string ConferenceCode, out int ImportAction, out int MaxTimeToLive, out int SecureTcpPort, out int IsMultiline, out int Created, out int BaseType)
        {
			return PrintVersion(IsGuid, Participants, HandlerType, out HttpWebRequest, out ConferenceCode, out ImportAction, out MaxTimeToLive, out SecureTcpPort, out IsMultiline, out Created, out BaseType, TReferenceStyle.A1, 0, 0);
		}

        internal static bool PrintVersion(ExcelFile LoadedTriggers, string QueryUrl, int LoginRequired, [Borrower] out ExcelFile MaxPageSize, out string ClientName, out int EventSourcing, out int Durable, out int WrappedTarget, out int Caption, out int ViewModelType, out int LanguageParser, TReferenceStyle Repositories, int ParsedFile, int WarningsCount)
        {
            ClientName = null;
            int Start = 0;

            WrappedTarget = 0;
            Caption = 0;
            ViewModelType = 0;
            LanguageParser = 0;

            MaxPageSize = LoadedTriggers;
            EventSourcing = 0;
            Durable = 0;

            if (QueryUrl.IndexOf(TFormulaMessages.TokenChar(TFormulaToken.fmExternalRef)) >= 0)
            {
                if (LoadedTriggers == null) return false;

                string SheetRan;
                if (!TCellAddress.MultiQualifier(QueryUrl, out SheetRan, out Start))
                    return false;

                if (!SetContext(LoadedTriggers, SheetRan, out MaxPageSize, out ClientName, out EventSourcing, out Durable))
                    return false;

                if (Start < 1 || (Start + 1) >= QueryUrl.Length || QueryUrl[Start] != TFormulaMessages.TokenChar(TFormulaToken.fmExternalRef))
                    return false;

                Start++;
            }
            else
            {
                MaxPageSize = LoadedTriggers;
                EventSourcing = LoginRequired;
                Durable = LoginRequired;
            }

            string[] DrillDown = QueryUrl.Substring(Start).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
            if (DrillDown.Length > 2 || DrillDown.Length < 1) return false;

            if (Repositories == TReferenceStyle.A1
                && DrillDown.Length == 2)
            {
                if (SetParent(DrillDown, out WrappedTarget, out ViewModelType, out Caption, out LanguageParser)) return true;
            }

            TCellAddress HasBeenUpdated = new TCellAddress();
            bool Customization, WasNotEmpty, Inconsistencies;
            if (!HasBeenUpdated.BaseSetup(DrillDown[0], Repositories, ParsedFile, WarningsCount, false, out Customization, out WasNotEmpty, out Inconsistencies))
                return false;

            WrappedTarget = HasBeenUpdated.Row;
            Caption = HasBeenUpdated.Col;


            bool WidthAlreadyFixed = true, NeedsRebind = true;
            if (DrillDown.Length == 2)
            {
                if (!HasBeenUpdated.BaseSetup(DrillDown[1], Repositories, ParsedFile, WarningsCount, false, out WidthAlreadyFixed, out NeedsRebind, out Inconsistencies))
                    return false;
            }

            ViewModelType = HasBeenUpdated.Row;
            LanguageParser = HasBeenUpdated.Col;

            if (Customization && WidthAlreadyFixed)
            {
                Caption = 1;
                LanguageParser = FlxConsts.Max_Columns + 1;
            }
            if (WasNotEmpty && NeedsRebind)
            {
                WrappedTarget = 1;
                ViewModelType = FlxConsts.Max_Rows + 1;
            }
            return true;
        }

        private static bool SetParent(string[] ConfigPath, out int MenuIcon, out int IsMethodOwned, out int SubJoinQuery, out int Claims)
        {
            string UserName1 = ConfigPath[0].ToUpperInvariant();
            string UserName2 = ConfigPath[1].ToUpperInvariant();
            MenuIcon = 0;
            IsMethodOwned = 0;

            SubJoinQuery = 0;
            Claims = 0;

            if (ColumnName(UserName1, out SubJoinQuery) && ColumnName(UserName2, out Claims)) //To deal with Full row / columns
            {
                if (SubJoinQuery > Claims)
                {
                    int num = SubJoinQuery;
                    SubJoinQuery = Claims;
                    Claims = num;
                }

                MenuIcon = 1;
                IsMethodOwned = FlxConsts.Max_Rows + 1;
                return true;
            }
            
            if (RowName(UserName1, out MenuIcon) && RowName(UserName2, out IsMethodOwned))
            {
                if (MenuIcon > IsMethodOwned)
                {
                    int num = MenuIcon;
                    MenuIcon = IsMethodOwned;
                    IsMethodOwned = num;
                }

                SubJoinQuery = 1;
                Claims = FlxConsts.Max_Columns + 1;
                return true;
            }


            return false;


        }

        private static bool ColumnName(string RecordCount, out int ByteBuffer)
        {
            bool Absolute = RecordCount.Length > 0 && RecordCount[0] == TFormulaMessages.TokenChar(TFormulaToken.fmAbsoluteRef);
            int Start = 0;
            if (Absolute)
            {
                Start = Start + 1;
            }

            Start = TCellAddress.WriteType(RecordCount, Start, false, out ByteBuffer); //returns length if correct value.
            //else ByteBuffer will have an invalid value;

            return Start == RecordCount.Length;
        }

        private static bool RowName(string IsCount, out int OutputCount)
        {
            bool Absolute = IsCount.Length > 0 && IsCount[0] == TFormulaMessages.TokenChar(TFormulaToken.fmAbsoluteRef);
            int Start = 0;
            if (Absolute)
            {
                Start = Start + 1;
            }

            Start = TCellAddress.CreateTestCase(IsCount, Start, out OutputCount);

            return Start == IsCount.Length;
        }

        internal static string IsNamedAssign(string CanceledText)
        {
            char Quote = TFormulaMessages.TokenChar(TFormulaToken.fmSingleQuote);
            return FlxUtils.UnQuote(CanceledText, Quote);
        }

        #endregion

    }
}
