/*
 * Turns a cell value into a range of rows, columns and sheets, then shifts the non-absolute parts
 * of that range by offsets. TypeRefProps resolves a single entry with CopyMode.None once in its
 * constructor. It keeps any other value and resolves it again on every TryConvert call.
 * SessionTypes holds a cell format either as a workbook format index or as a format object, and
 * fills in the missing form lazily from an ExcelFile, caching it.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal abstract class TypeRefProps: TimerData, IDisposable
    {
        #region Private Variables
        /// <summary>
        /// Set only when the value must be re-resolved on each TryConvert; null when it was
        /// resolved in the constructor or after Dispose.
        /// </summary>
        [Borrower]
        protected TOneCellValue OneGig;

        /// <summary>
        /// Bottom row and right column of the resolved range.
        /// </summary>
        protected int AuthDigest401;
        protected int UriNoScheme;
        /// <summary>
        /// Sheet indexes of the first and second corner; -1 means no explicit sheet.
        /// </summary>
        protected int SourceLevel;
        protected int SqlQuery;
        /// <summary>
        /// Absolute flags for top row, left column, bottom row and right column; a false flag lets
        /// TryConvert shift that coordinate.
        /// </summary>
        protected bool Indented;
        protected bool Phonenumber;
        protected bool Terminal;
        protected bool AutoMaps;

        #endregion

        #region ExcelPoint
        internal TypeRefProps(TOneCellValue TimeMinutes, MvxFullBinding ServerCount, int RequestCountry, int Updates)
            :base(ServerCount, 0,0, RequestCountry, Updates)
        {

            if (TimeMinutes != null)
            {
                // Such a value is resolved here and not stored, so TryConvert will not evaluate it
                // again.
                if (TimeMinutes.GoToFileReturn == 1 && TimeMinutes[0].NeedsRelayout == CopyMode.None)
                {
                    ComposeEmail(TimeMinutes);
                    return;
                }
                OneGig = TimeMinutes ;
            }
        }

        protected void ComposeEmail(TOneCellValue ForwardMessage)
        {
            RootModule d = new RootModule();
            d.WriteDouble = ForwardMessage.GetKw;
            // Evaluates the value at the zero-based position into d; checked makes the
            // subtractions throw OverflowException instead of wrapping.
            checked { ForwardMessage.LessOrEqual(DateOfBirthRow - 1, InheritDemand - 1, 0, 0, d); }
            // A name scoped to the active sheet is looked up first; only if none is found is the
            // lookup retried with 0 as the last argument.
            TXlsNamedRange rng = d.WriteDouble.GetNamedRange(FlexCel.Core.ExplainPlan.ResolveForIL(d.ObjectDef), -1, d.WriteDouble.ActiveSheet);
            if (rng == null) rng = d.WriteDouble.GetNamedRange(FlexCel.Core.ExplainPlan.ResolveForIL(d.ObjectDef), -1, 0);

            if (rng != null)
            {
                EntryGoto = rng.Top;
                CommandGet = rng.Left;
                AuthDigest401 = rng.Bottom;
                UriNoScheme = rng.Right;
				// A range on the active sheet stores -1 for both sheets, like a reference without
				// a sheet prefix.
				if (rng.SheetIndex != d.WriteDouble.ActiveSheet)SourceLevel = SqlQuery = rng.SheetIndex; else SourceLevel = SqlQuery = - 1;
                
                // Named ranges are treated as fully relative, so TryConvert shifts all four
                // coordinates.
                Indented = false;
                Phonenumber = false;
                Terminal = false;
                AutoMaps = false;

                return;
            }

            string[] s = FlexCel.Core.ExplainPlan.ResolveForIL(d.ObjectDef).Split(TFormulaMessages.TokenChar(TFormulaToken.fmRangeSep));
            // Only one-part or two-part references split on the range separator are accepted;
            // three or more parts throw ErrInvalidRef.
            if (s == null || s.Length != 2 && s.Length != 1) FlxMessages.ThrowException(FlxErr.ErrInvalidRef, FlexCel.Core.ExplainPlan.ResolveForIL(d.ObjectDef));


            TCellAddress a = new TCellAddress(s[0]);

            if (a.Sheet == null || a.Sheet.Length == 0) SourceLevel = -1;
            else SourceLevel = ForwardMessage.GetKw.GetSheetIndex(a.Sheet);

            EntryGoto = a.Row;
            CommandGet = a.Col;
            Indented = a.RowAbsolute;
            Phonenumber = a.ColAbsolute;

            // With one part, a still holds the first cell, so both corners are the same cell.
            if (s.Length > 1) a = new TCellAddress(s[1]);

            // A second cell without a sheet takes the first cell's sheet.
            if (a.Sheet == null || a.Sheet.Length == 0) SqlQuery = SourceLevel;
            else SqlQuery = ForwardMessage.GetKw.GetSheetIndex(a.Sheet);

            AuthDigest401 = a.Row;
            UriNoScheme = a.Col;
            Terminal = a.RowAbsolute;
            AutoMaps = a.ColAbsolute;
        }

        protected void TryConvert(ContinueKind Friends, out int AppConfig, out int Containers, out int IndentBlocks, out int TrackingLink)
        {
            // Stored values are resolved again here, so the coordinates follow each new
            // evaluation.
            if (OneGig != null) ComposeEmail(OneGig);

            AppConfig = EndKey;
            if (!Indented)
            {
                // Example: EndKey 5 and Bottle 3 give 8; if CaseBlocks is 6, then 8 > 6 and
                // ReadAsString is added as well.
                AppConfig = checked(AppConfig + Friends.Bottle);
                if (AppConfig > Friends.CaseBlocks) AppConfig = checked(AppConfig + Friends.ReadAsString);
            }

            IndentBlocks = AuthDigest401;
            if (!Terminal)
            {
                IndentBlocks = checked(IndentBlocks + Friends.Bottle);
                if (IndentBlocks > Friends.CaseBlocks) IndentBlocks = checked(IndentBlocks + Friends.ReadAsString);
            }

            Containers = EmptyTemplate;
            if (!Phonenumber)
            {
                // Columns follow the same rule, using CommentParser, NodesPool and VisibilityMask.
                Containers = checked(Containers + Friends.CommentParser);
                if (Containers > Friends.NodesPool) Containers = checked(Containers + Friends.VisibilityMask);
            }

            TrackingLink = UriNoScheme;
            if (!AutoMaps)
            {
                TrackingLink = checked(TrackingLink + Friends.CommentParser);
                if (TrackingLink > Friends.NodesPool) TrackingLink = checked(TrackingLink + Friends.VisibilityMask);
            }
        }
        #endregion


        /// <summary>
        /// Disposes and clears the stored value only on explicit disposal; later TryConvert calls
        /// then reuse the last resolved coordinates.
        /// </summary>
        protected virtual void Dispose(bool SetType)
        {
            if (SetType)
            {
                if (OneGig != null) OneGig.Dispose();
                OneGig = null;
            }
        }

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }

    /// <summary>
    /// Each form of the format is filled in from the other the first time it is asked for.
    /// </summary>
    internal class SessionTypes
    {
        internal int Flash;
        internal TFlxFormat AllCredentials;
        internal TFlxApplyFormat SetCookie;
        internal bool Canonicalizer;
        internal bool ReadIndex;

        internal SessionTypes(int ClassOrder, TFlxApplyFormat EnumValue, bool SomeDate)
        {
            Flash = ClassOrder;
            AllCredentials = null;
            SetCookie = EnumValue;
            Canonicalizer = SomeDate;
            ReadIndex = false;
        }

        internal SessionTypes(TFlxFormat JsonResponses, TFlxApplyFormat EraseSelection, bool SystemFlags, bool SpaRoom3)
        {
            // -1 means the format has not yet been added to a workbook.
            Flash = -1;
            AllCredentials = JsonResponses;
            SetCookie = EraseSelection;
            Canonicalizer = SystemFlags;
            ReadIndex = SpaRoom3;
        }

        internal int Subtraction(ExcelFile MsgTypeId)
        {
            // Adds the format on the first call and caches the index, so repeated calls add it
            // only once.
            if (Flash < 0) Flash = MsgTypeId.AddFormat(AllCredentials);
            return Flash;
        }

        internal TFlxFormat GetAddress(ExcelFile NumberOfHits)
        {
            // Reads the format object from the stored index once and caches it.
            if (AllCredentials == null) AllCredentials = NumberOfHits.GetFormat(Flash);
            return AllCredentials;
        }
        internal bool SetSkip()
        {
            // True when either form of the format is available.
            return AllCredentials != null || Flash >= 0;
        }

    }
}
