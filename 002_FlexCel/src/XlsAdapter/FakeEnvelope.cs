/*
 * Decides whether one cell value matches a search value, either exactly or as a substring, and
 * hands each match to the subclass through UpdateFiles. The constructor reads the search value
 * once and caches its converted form, its raw string, its string and upper-cased text, and a
 * comparison mode. LogExpected then checks each cell against these cached fields. UpdateFiles is
 * called only on a match, with a flag that is true when the match is only part of the cell's text.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	[Alias("Object", "TCellValue")]
	internal abstract class FakeEnvelope
	{
		#region Variables
        protected readonly bool WasSelected;
        protected readonly bool EmptyArguments;
        protected readonly bool TextBoxes;
        private readonly System.StringComparison StateChanges;
        protected object Conventional;
        protected bool CurrentSize;
        private readonly string AssetElement;  //Used to speed up finds.
        protected readonly object Matcher;  //Used to speed up finds.
        protected string INDENT;
        protected string PtMaxSize;
        protected bool BaseComparer;
        #endregion


        /// <summary>
        /// CorDebug is passed both to the conversion and stored in BaseComparer. CommitStampEnd
        /// turns on case-insensitive matching. BadExtension lets formula cells be matched by their
        /// text. WorkerThreads makes a failed exact match final, so the substring search is
        /// skipped.
        /// </summary>
        internal FakeEnvelope(bool CorDebug, object ExplainEndKey, bool CommitStampEnd, bool BadExtension, bool WorkerThreads)
        {
            BaseComparer = CorDebug;
            Matcher = ExplainEndKey;
            CurrentSize = (ExplainEndKey is DateTime);
            // The string and upper-cased fields are filled only when the converted value is not
            // null. LogExpected tests Conventional for null before it reads them.
            Conventional = TExcelTypes.ConvertToAllowedObject(ExplainEndKey, CorDebug);
            AssetElement = ExplainEndKey as string;

            WasSelected = CommitStampEnd;
            if (CommitStampEnd) StateChanges = StringComparison.CurrentCultureIgnoreCase;
            else StateChanges = StringComparison.CurrentCulture;
            EmptyArguments = BadExtension;
            TextBoxes = WorkerThreads;
            if (Conventional != null)
            {
                PtMaxSize = Matcher.ToString();
                INDENT = PtMaxSize.ToUpper();
            }
        }

        internal virtual bool LogExpected(ExcelFile Departures, object IsListening, int InputProperty, int Predecessor)
        {
            object s = IsListening;

            #region Formulas
            // For a formula cell, only the top-left cell of its span can match, and it is compared
            // by its formula text instead of its value.
            if (EmptyArguments)
            {
                TFormula fmla = IsListening as TFormula;
                if (fmla != null)
                {
                    if (!fmla.Span.IsTopLeft) return false;
                    s = fmla.Text;
                }
            }
            #endregion

            // A null search value matches only an empty cell. The substring search below is never
            // reached in that case.
            if (Conventional == null) return s == null && UpdateFiles(Departures, s, InputProperty, Predecessor, false);

            if (s == null) return false;

            // A string search value compares the text of string cells with the chosen case mode.
            // Any other search value is compared with Equals, and AtomDollar1 checks that a number
            // or date cell is formatted the same way as the search value.
            if (AssetElement != null)
            {
                string val = s as string;
                if (val != null && string.Equals(val, AssetElement, StateChanges)) return UpdateFiles(Departures, s, InputProperty, Predecessor, false);
                if (TextBoxes) return false;
            }
            else
            {
                if (Conventional.Equals(s) && AtomDollar1(Departures, InputProperty, Predecessor, s)) return UpdateFiles(Departures, s, InputProperty, Predecessor, false);
                if (TextBoxes) return false; //Conventional is a number or a date, which is not equal to s, so the "ContainsText" works with numbers and dates.
            }
            
            // The substring search runs on the cell's ToString text. The last argument of
            // UpdateFiles is true when the search text is found but is not the whole text. For
            // example, "ab" found in "abc" passes true, and "ab" matching "AB" with case ignored
            // passes false.
            string sSearch = s.ToString();
            if (WasSelected)
            {
                if (sSearch.IndexOf(INDENT, StringComparison.CurrentCultureIgnoreCase) >= 0) return UpdateFiles(Departures, s, InputProperty, Predecessor, !string.Equals(sSearch, INDENT, StringComparison.CurrentCultureIgnoreCase));
            }
            else
            {
                if (sSearch.IndexOf(PtMaxSize, StringComparison.CurrentCulture) >= 0) return UpdateFiles(Departures, s, InputProperty, Predecessor, !string.Equals(sSearch, PtMaxSize, StringComparison.CurrentCulture));
            }

            return false;
        }

        /// <summary>
        /// Only a double cell value gets this check, because a date is stored as a number. The
        /// cell's format decides whether the number is shown as a date or time. A DateTime search
        /// value then matches only date-formatted cells, and any other search value matches only
        /// cells without a date format.
        /// </summary>
        private bool AtomDollar1(ExcelFile RangeStart, int NoElement, int ExceptionCode, object IsSentinel)
        {
            #region Date is a number, if so we can not use string indexof.
            if (!(IsSentinel is double)) return true;  //Dont care if none of the parameters are numbers.

            bool asNum = TFlxNumberFormat.HasDateOrTime(RangeStart.GetFormat(RangeStart.GetCellFormat(NoElement, ExceptionCode)).Format);
            //number with numeric search  || Date with date search
            return asNum && CurrentSize || !asNum && !CurrentSize;
            #endregion
        }

        internal abstract void TestFirebird();

        internal abstract bool UpdateFiles(ExcelFile IsCompound, object DayData, int IsAssembly, int LoadPalette, bool SASToken);
	}
}
