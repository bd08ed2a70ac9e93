/*
 * Gathers hyperlink data for rendering one sheet. The base dictionary maps a key from the top-left
 * corner of each hyperlink inside a given range to that hyperlink's index. Two sets record which
 * cells of this sheet, and which named ranges, are targets of in-workbook links from any sheet.
 * VoidTest fills all three, and TestConcat and ClickAndWait then query the sets. CreateHmac and
 * GetCalendar build anchor text, and ForwardChar3 reduces any text to letters, digits and
 * underscores.
 */
#region Usings

using System.Collections.Generic;
using System.Text;
using System;
using FlexCel.Core;
using FlexCel.Pdf;

#endregion

namespace FlexCel.Render
{
	#region LANGUAGES
	internal class Languages: Dictionary<long, int>
    {
		#region Private Fields
        private readonly HashSet<TCellAddress> PersonName = new HashSet<TCellAddress>();
        private readonly HashSet<string> TempDir = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		#endregion

        #region Internal Methods

        /// <summary>
        /// Hyperlinks are walked from the last index down to 1, so when several start in the same
        /// cell the lowest index is written last and kept. Only links whose top-left corner lies in
        /// Utilities go into the dictionary, but every link is checked as a possible target. The
        /// other sheets are scanned on a light clone, so the caller's workbook keeps its active
        /// sheet, and their targets are still compared with this sheet's name.
        /// </summary>
        internal void VoidTest(ExcelFile ActiveArgument, TXlsCellRange Utilities)
		{
            string ActiveTitle = ActiveArgument.SheetName;
            for (int MaxSize = ActiveArgument.HyperLinkCount; MaxSize > 0; MaxSize--)
			{
                TXlsCellRange Monitor = ActiveArgument.GetHyperLinkCellRange(MaxSize);
                if (Monitor.Top >= Utilities.Top && Monitor.Top <= Utilities.Bottom && Monitor.Left >= Utilities.Left && Monitor.Left <= Utilities.Right)
                    this[NullAccessor.EvenPow(Monitor.Top, Monitor.Left)] = MaxSize; 
                EnumMemberRefs(ActiveArgument, MaxSize, ActiveTitle);
			}

            ExcelFile WithValue = ActiveArgument.LightClone();
            for (int EventsExe = 1; EventsExe <= WithValue.SheetCount; EventsExe++)
            {
                if (EventsExe == ActiveArgument.ActiveSheet)
                    continue;
                WithValue.ActiveSheet = EventsExe;
                for (int BtnFlag = WithValue.HyperLinkCount; BtnFlag > 0; BtnFlag--)
                    EnumMemberRefs(WithValue, BtnFlag, ActiveTitle);
            }
		}

        /// <summary>
        /// Skips every link except those into the current workbook that have a non-empty text mark.
        /// A mark that parses as a cell reference is kept only if its sheet matches MeetingLink,
        /// ignoring case. Any other mark is tried as a named range, and on success the encoded
        /// anchor that GetReturnee returns as its first out value goes into TempDir.
        /// </summary>
        private void EnumMemberRefs(ExcelFile AddNewLines, int FakeEvents, string MeetingLink)
        {
            THyperLink AdInfoLink = AddNewLines.GetHyperLink(FakeEvents);
            if (AdInfoLink.LinkType != THyperLinkType.CurrentWorkbook || AdInfoLink.TextMark == null || AdInfoLink.TextMark.Length == 0)
                return;

            TCellAddress Addy = new TCellAddress();
            if (Addy.TrySetCellRef(AdInfoLink.TextMark))
            {
                // The address is stored with its sheet name upper-cased and both trailing
                // constructor flags false.
                if (string.Equals(Addy.Sheet, MeetingLink, StringComparison.OrdinalIgnoreCase))
                    PersonName.Add(new TCellAddress(Addy.Sheet.ToUpperInvariant(), Addy.Row, Addy.Col, false, false));
            }
            else
            {
                string NamedRangeSheetName;
                string NamedRange;;
                if (GetReturnee(AddNewLines, AdInfoLink.TextMark, out NamedRangeSheetName, out NamedRange))
                    TempDir.Add(NamedRangeSheetName); 
            }
        }
        internal bool TestConcat(TCellAddress PropInt)
		{
			return PersonName.Contains(PropInt);
		}
		/// <summary>
		/// Joins the encoded sheet and the encoded name with a hyphen. ForwardChar3 turns a literal
		/// '-' into _2D_, so the joining hyphen is the only one in the result. Example: ("My
		/// Sheet", "Total") gives My_20_Sheet-Total.
		/// </summary>
		internal static string CreateHmac(string NumberToSkip, string NotAString)
		{
			return ForwardChar3(NumberToSkip) + "-" + ForwardChar3(NotAString);
		}

		/// <summary>
		/// Builds a cell anchor: the encoded sheet, a hyphen, the column letters from
		/// TCellAddress.EncodeColumn of FirstChild, then the row AllPlans in invariant digits.
		/// </summary>
		internal static string GetCalendar(string CultureNames, int AllPlans, int FirstChild)
		{
			return ForwardChar3(CultureNames) + "-" + TCellAddress.EncodeColumn(FirstChild) + AllPlans.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// True when EnumMemberRefs recorded a link to this sheet and name pair; the TempDir lookup
		/// ignores case.
		/// </summary>
		internal bool ClickAndWait(string DefaultClosed, string IsSynchronized)
		{
			return TempDir.Contains(CreateHmac(DefaultClosed, IsSynchronized));
		}

        #endregion

        #region Private Methods
        /// <summary>
        /// Keeps ASCII letters and digits, doubles each underscore, and writes any other character
        /// as its UTF-16 code in unpadded uppercase hex between underscores. Doubling keeps a real
        /// underscore apart from an escape: "a_b" becomes a__b while "a b" becomes a_20_b. An empty
        /// input gives an empty string.
        /// </summary>
        private static string ForwardChar3(string CountChanging)
        {
            StringBuilder Xopen = new StringBuilder();
            for (int BlurHelper = 0; BlurHelper < CountChanging.Length; BlurHelper++)
            {
                char DataColumn = CountChanging[BlurHelper];
                if (DataColumn >= '0' && DataColumn <= '9')
                    Xopen.Append(DataColumn);
                else if (DataColumn >= 'A' && DataColumn <= 'Z')
                    Xopen.Append(DataColumn);
                else if (DataColumn >= 'a' && DataColumn <= 'z')
                    Xopen.Append(DataColumn);
                else if (DataColumn == '_')
                    Xopen.Append("__");
                else
                {
                    Xopen.Append("_");
                    Xopen.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0:X}", (UInt16)DataColumn);
                    Xopen.Append("_");
                }
            }

            return Xopen.ToString();
        }

        /// <summary>
        /// Splits IsAddOn into sheet and name with TCellAddress.TryParseSheet. With no sheet, it
        /// tries a name scoped to the active sheet first and then a lookup with sheet argument 0.
        /// With a sheet, that sheet must exist. The range found must sit on a sheet within
        /// 1..SheetCount, whose name replaces ListingContext, and MainMenu gets the CreateHmac
        /// anchor. On any failure the method returns false and MainMenu stays null.
        /// </summary>
        internal bool GetReturnee(ExcelFile CaretOffset, string IsAddOn,  out string MainMenu, out string ListingContext)
        {
            ListingContext = "";
            MainMenu = null;
            string NamedRange;
            if (!TCellAddress.TryParseSheet(IsAddOn, out ListingContext, out NamedRange))
                return false;

            TXlsNamedRange Rng;

            if (string.IsNullOrEmpty(ListingContext))
            {
                Rng = CaretOffset.GetNamedRange(NamedRange, -1, CaretOffset.ActiveSheet);
                if (Rng == null)
                    Rng = CaretOffset.GetNamedRange(NamedRange, -1, 0);
            }
            else
            {
                int SheetNumber = CaretOffset.GetSheetIndex(ListingContext, false);
                if (SheetNumber < 1 || SheetNumber > CaretOffset.SheetCount)
                    return false;
                Rng = CaretOffset.GetNamedRange(NamedRange, -1, SheetNumber);
            }

            if (Rng == null) return false;
            if (Rng.SheetIndex < 1 || Rng.SheetIndex > CaretOffset.SheetCount) return false;
            ListingContext = CaretOffset.GetSheetName(Rng.SheetIndex);
            MainMenu = CreateHmac(ListingContext, NamedRange);
            return true;
        }
        #endregion
    }
	#endregion
}
