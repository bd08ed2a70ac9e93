/*
 * Shifts row and column values held in several record types relative to the range FStatement, by a
 * multiple of its row or column count plus a fixed extra row and column offset. The overrides are
 * called through SortByWrapper: GetDbProvider chooses between GetAliases followed by EscapeSlash
 * or SimpleRuleTest, FindDetail moves one row and column pair, DisableLogging moves the four edges
 * of an area, and DecodeHex and RouteWhatever share HeaderCulture. Every method reads the shared
 * ServiceControl in Placed, whose IsWildcard, SmartInterior, LoopUntil, DatabaseStatus and
 * NextWriteID values pick the branch. Moved rows, columns and remapped values are reported to
 * NoToken when one is given.
 */
using FlexCel.Core;
using System;

namespace FlexCel.XlsAdapter
{
    internal class NetworkUser : SortByWrapper
    {

        /// <summary>
        /// Range that every in-range test compares against; Top and Left anchor the tests, and
        /// RowCount and ColCount scale Epochs and LogMessages into a row or column shift.
        /// </summary>
        private readonly TXlsCellRange FStatement;
        /// <summary>
        /// Source row: added to row values before they are tested (Allocation + Row) and itself
        /// checked against the range; PostBodyBox plays the same part for columns.
        /// </summary>
        private readonly int Allocation;
        private readonly int PostBodyBox;
        /// <summary>
        /// Row multiplier: the shift passed to TestBlue and StructComplex is Epochs *
        /// FStatement.RowCount, e.g. 2 * 5 rows = 10. In DisableLogging a negative value calls
        /// SetData instead and zero moves no rows. LogMessages is the column counterpart.
        /// </summary>
        private readonly int Epochs;
        private readonly int LogMessages;
        private readonly int TotalBytesRead;
        /// <summary>
        /// Extra row offset applied by TestFromUrl and HeaderCulture after the block shift, and
        /// added to Top by RecognizeAlias; TotalBytesRead is the column counterpart.
        /// </summary>
        private readonly int FinishTask;
        /// <summary>
        /// Shared state consulted by every override; when its IsWildcard is null, EscapeSlash,
        /// GetAliases, SimpleRuleTest and GetDbProvider change nothing.
        /// </summary>
        [Borrower]
        private readonly ServiceControl Placed;
        private readonly bool Opcast;
        private readonly bool Generic;
        /// <summary>
        /// Optional receiver of moved rows, columns and remapped values; each call on it is guarded
        /// by a null check.
        /// </summary>
        [Borrower]
        private readonly MainPage NoToken;
        /// <summary>
        /// Copied from Placed.InterfaceImpl at construction; when false no cell counts as in range,
        /// so the ErrorsCount case in TestFromUrl never applies.
        /// </summary>
        private readonly bool WaitQueueSize;
        /// <summary>
        /// Arguments are not stored in parameter order: NullObject and AsBoolean become the
        /// multipliers, InputDateTime and GrandParent the extra offsets, MockTaskItems and
        /// HasStackTrace the source row and column. UncheckedToken is dereferenced here, so it must
        /// not be null.
        /// </summary>
        internal NetworkUser(TXlsCellRange OrderItem, int NullObject, int AsBoolean, int InputDateTime, int GrandParent, ServiceControl UncheckedToken, bool AdjustContent, bool WriterSettings, int MockTaskItems, int HasStackTrace, MainPage AccelGroup)
        {
            FStatement = OrderItem;
            Allocation = MockTaskItems;
            PostBodyBox = HasStackTrace;
            Epochs = NullObject;
            LogMessages = AsBoolean;
            FinishTask = InputDateTime;
            TotalBytesRead = GrandParent;
            Placed = UncheckedToken;
            Opcast = AdjustContent;
            Generic = WriterSettings;
            WaitQueueSize = UncheckedToken.InterfaceImpl;
            NoToken = AccelGroup;
        }


        /// <summary>
        /// Studio becomes true only in the same-object branch, when the translated value equals
        /// DatabaseStatus; it stays false when IsWildcard is null or the two objects differ.
        /// </summary>
        protected override void EscapeSlash(ResourceLoader Political, out bool Studio)
        {
            Studio = false;
            if (Placed.IsWildcard != null)
            {
                if (Placed.SmartInterior != Placed.IsWildcard)
                {

                    // Different objects: GetGenerator maps the offset; a negative result is
                    // replaced by a value from ClearTimes, and a 0xffff result is stored without
                    // notifying NoToken.
                    int OldFilter = Placed.SmartInterior.GetGenerator(Political.DefaultOffset, Placed);
                    if (OldFilter < 0)
                    {
                        Political.DefaultOffset = Placed.SmartInterior.ClearTimes(Placed.PreDelivery.MemberCache, 0xffff);
                    }
                    else if (OldFilter == 0xffff)
                    {
                        Political.DefaultOffset = OldFilter;
                    }
                    else
                    {
                        Political.DefaultOffset = OldFilter;
                        if (NoToken != null) NoToken.AssignAliases(Placed.SmartInterior.IsNonInputKey(OldFilter));
                    }
                }
                else
                {
                    // Same object: translate in place; with Opcast set and a result equal to
                    // LoopUntil, DefaultOffset is replaced through ClearTimes using
                    // DatabaseStatus. NoToken is notified in this branch whatever the outcome.
                    int OldFilter = Placed.IsWildcard.ToPhysicalPath(Political.DefaultOffset);
                    Studio = (OldFilter == Placed.DatabaseStatus);
                    if (Opcast && OldFilter == Placed.LoopUntil)
                    {
                        Political.DefaultOffset = Placed.IsWildcard.ClearTimes(Placed.ResultsBox.MemberCache, Placed.DatabaseStatus);
                    }
                    if (NoToken != null) NoToken.AssignAliases(Placed.SmartInterior.IsNonInputKey(Political.DefaultOffset));
                }
            }
        }

        /// <summary>
        /// Scans CustomKeys from the end, so the highest matching index wins; a match needs equal
        /// TokenLength and a Thumbnail equal under current-culture case-insensitive comparison.
        /// Only a match sets DataSlot, 1-based as n + 1; otherwise DataSlot is untouched and false
        /// is returned.
        /// </summary>
        private bool ReDraw(int RequiresSSL, TfBased ErrorContext, QueryLetClause Millisecond)
        {
            for (int n = Placed.CustomKeys.SerializedType - 1; n >= 0; n--)
            {
                QueryLetClause IoFilter = Placed.CustomKeys[n];
                if (IoFilter.TokenLength == RequiresSSL && String.Equals(IoFilter.Thumbnail, Millisecond.Thumbnail, StringComparison.CurrentCultureIgnoreCase))
                {
                    ErrorContext.DataSlot = n + 1;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// DataSlot must be at least 1 here, since it indexes SwitchListType at DataSlot - 1.
        /// </summary>
        protected override void GetAliases(TfBased DataWorkQ)
        {
            if (Placed.IsWildcard != null)
            {
                if (Placed.SwitchListType != null)
                {
                    QueryLetClause IoFilter = Placed.SwitchListType[DataWorkQ.DataSlot - 1];
                    int ThisList = IoFilter.TokenLength;
                    if (Placed.IsWildcard != Placed.SmartInterior)
                    {
                        // Reuse an existing CustomKeys entry registered under NextWriteID when one
                        // matches; otherwise a new key is built below.
                        if (ReDraw(Placed.NextWriteID, DataWorkQ, IoFilter)) return;

                        // The entry keeps its own negative TokenLength only when ExpirationTime is
                        // set or Brfalse.StringC is 0; otherwise the new key uses NextWriteID.
                        int ToControls = Placed.NextWriteID;
                        if (IoFilter.TokenLength < 0)
                        {
                            if (IoFilter.ExpirationTime || IoFilter.Brfalse.StringC == 0)
                                ToControls = IoFilter.TokenLength;
                        }

                        QueryLetClause Xf = QueryLetClause.ConvertCast(IoFilter.Thumbnail, ToControls);
                        int OldXf;
                        // When CastTest returns true, slot OldXf is overwritten with the
                        // HasValidRule result built from the extra offsets; DataSlot then points
                        // at OldXf (1-based) in both cases.
                        if (Placed.CustomKeys.CastTest(Xf, out OldXf))
                        {
                            Placed.CustomKeys[OldXf] = IoFilter.HasValidRule(ToControls, FinishTask, TotalBytesRead, Placed);
                        }
                        DataWorkQ.DataSlot = OldXf + 1;
                        return; //returns in all cases
                    }
                    //else if sheet it is the same, so we don't need to search, the style can only be sheet. This saves a LOT of time for sorting large sheets with few format conditions.
                    if (Opcast)
                    {
                        // Only entries whose TokenLength is LoopUntil or negative are looked up
                        // again under DatabaseStatus; the ReDraw result is ignored, so an
                        // unmatched entry keeps its DataSlot.
                        if (ThisList == Placed.LoopUntil || ThisList < 0) ReDraw(Placed.DatabaseStatus, DataWorkQ, IoFilter);
                    }
                }
            }
        }

        private void SimpleRuleTest(ClassD FixedToken)
        {
            if (Placed.IsWildcard != null)
            {
                if (Placed.IsWildcard != Placed.SmartInterior)
                {
                    // DataSlot goes through a local so BeginAsync can update it by ref alongside
                    // the returned DefaultOffset; nothing changes when both objects are the same.
                    int PreValue = FixedToken.DataSlot;
                    FixedToken.DefaultOffset = Placed.SmartInterior.BeginAsync(FixedToken.DefaultOffset, ref PreValue, Placed);
                    FixedToken.DataSlot = PreValue;
                }
            }
        }


        protected override void GetDbProvider(ClassD Indexes)
        {
            // The ReadStartArray test uses DefaultOffset as it was on entry. On success GetAliases
            // remaps DataSlot and EscapeSlash then remaps DefaultOffset; the Studio flag is
            // discarded.
            int MigrateKeys = Indexes.DefaultOffset;
            if (Placed.IsWildcard != null)
            {
                if (Placed.IsWildcard.ReadStartArray(MigrateKeys))
                {
                    GetAliases(Indexes);
                    bool NSort;
                    EscapeSlash(Indexes, out NSort);
                }
                else
                    SimpleRuleTest(Indexes);
            }
        }


        protected override void RecognizeAlias(Asserts IsExecuting)
        {
            // With Opcast set or a different Installers object, the expression only passes through
            // Forward1.
            if (Opcast || Placed.Installers != Placed.XmlAttribute)
            {
                IsExecuting.InitialType = Placed.Installers.Keyboard.Forward1(IsExecuting.InitialType);
                return;
            }

            // Example: with Top 5, Left 2, FinishTask 3 and TotalBytesRead 0, FStatement.Offset
            // receives 8 and 2.
            if (Placed.DatabaseStatus == Placed.NextWriteID)
            {
                // This applies only within a single sheet, and only when there is an extra
                // offset. The expression is shifted by that offset relative to the block's corner.
                if (FinishTask != 0 || TotalBytesRead != 0)
                    IsExecuting.InitialType = Placed.Installers.Keyboard.MakeBlack(IsExecuting.InitialType, FStatement.Offset(FStatement.Top + FinishTask, FStatement.Left + TotalBytesRead));
            }
        }

        /// <summary>
        /// Passes the extra offset SmallInteger with -1 and MaxValue to Escape1, which updates
        /// CacheEnabled by ref. It returns early when AccessCode is set and GrandChildInt is false.
        /// </summary>
        private void TestFromUrl(ListBlobEntry SkipReason, ref int CacheEnabled, int SmallInteger, int MaxValue, bool GrandChildInt, bool ErrorsCount)
        {
            if (SkipReason.AccessCode && !GrandChildInt) return;
            // The non-short-circuit operators act on bools only: the shift is skipped only when
            // Generic and GrandChildInt are both true and ErrorsCount is false, e.g. a cell inside
            // the range still shifts.
            if (!(Generic & GrandChildInt) | ErrorsCount)
            {

                SkipReason.Escape1(ref CacheEnabled, -1, SmallInteger, MaxValue, true);
            }
        }


        /// <summary>
        /// When AccessCode is set and CachedInterest or LockErr is clear, Allocation or PostBodyBox
        /// is added and the sum passed through ContainsItem or GetAccessToken before the range
        /// tests.
        /// </summary>
        protected override void FindDetail(GroupsSample GotDefault, bool UserSetupUrl)
        {
            int Row = GotDefault.Foursquare;
            int Col = GotDefault.DateTimeUpper;

            if (UserSetupUrl)
            {
                bool DomInState = GotDefault.AccessCode && !GotDefault.CachedInterest;
                bool UnitTests = GotDefault.AccessCode && !GotDefault.LockErr;
                if (DomInState) Row = ListBlobEntry.ContainsItem(Allocation + Row, StartReader.IMUsed);

                if (UnitTests) Col = ListBlobEntry.GetAccessToken(PostBodyBox + Col, StartReader.IMUsed);


                bool SourceRowInRange = Allocation >= FStatement.Top && FStatement.HasCol(PostBodyBox);
                bool SourceColInRange = PostBodyBox >= FStatement.Left && FStatement.HasRow(Allocation);
                // The row test uses Row >= Top rather than HasRow, so rows below the range qualify
                // while the column lies inside it; the column test mirrors this.
                bool RowInRange = Row >= FStatement.Top && FStatement.HasCol(Col);
                bool ColInRange = Col >= FStatement.Left && FStatement.HasRow(Row);

                // TestBlue updates the stored row through the ref and returns the working row used
                // by the later in-range check; the column goes through an int local and is cast
                // back to short.
                Row = SortByWrapper.TestBlue(GotDefault, ref GotDefault.Foursquare, Row, FStatement.Top, Epochs * FStatement.RowCount, Allocation, DomInState, RowInRange, SourceRowInRange, FlxConsts.Max_Rows, true);

                int ColValue = GotDefault.DateTimeUpper;

                Col = SortByWrapper.TestBlue(GotDefault, ref ColValue, Col, FStatement.Left, LogMessages * FStatement.ColCount, PostBodyBox, UnitTests, ColInRange, SourceColInRange, FlxConsts.Max_Columns, true);
                GotDefault.DateTimeUpper = (short)ColValue;
            }
            // CellInRange uses the values after any block shift; the offset pass below runs
            // whether or not UserSetupUrl is set.
            bool CellInRange = WaitQueueSize && FStatement.HasRow(Row) && FStatement.HasCol(Col);
            TestFromUrl(GotDefault, ref GotDefault.Foursquare, FinishTask, FlxConsts.Max_Rows, GotDefault.CachedInterest, CellInRange);
            int NewCol = GotDefault.DateTimeUpper;
            TestFromUrl(GotDefault, ref NewCol, TotalBytesRead, FlxConsts.Max_Columns, GotDefault.LockErr, CellInRange);
            GotDefault.DateTimeUpper = (short)NewCol;
            if (NoToken != null)
            {
                NoToken.BuildNodeModel(GotDefault.Foursquare);
                NoToken.DrawTab(GotDefault.DateTimeUpper);
            }
        }


        /// <summary>
        /// Area form of FindDetail: the four edges are adjusted in the same way, with rows moved
        /// before columns.
        /// </summary>
        protected override void DisableLogging(UnwrapCall Company, bool DatabaseReset)
        {
            int FirstRow = Company.YyRindex;
            int LastRow = Company.HeadersCache;
            int FirstCol = Company.NullResult;
            int LastCol = Company.YyVals;

            if (DatabaseReset)
            {

                bool TraceState = Company.AccessCode && !Company.OldPosition;
                bool UnitsSim = Company.AccessCode && !Company.PixAutoHide;
                bool DelUnitsSim = Company.AccessCode && !Company.SnapshotHeader;
                bool CleanState = Company.AccessCode && !Company.ColumnEntryId;
                if (TraceState) FirstRow = ListBlobEntry.ContainsItem(Allocation + FirstRow, StartReader.IMUsed);
                if (UnitsSim) FirstCol = ListBlobEntry.GetAccessToken(PostBodyBox + FirstCol, StartReader.IMUsed);
                if (DelUnitsSim) LastRow = ListBlobEntry.ContainsItem(Allocation + LastRow, StartReader.IMUsed);
                if (CleanState) LastCol = ListBlobEntry.GetAccessToken(PostBodyBox + LastCol, StartReader.IMUsed);


                bool ColsInRange = FStatement.HasCol(FirstCol) && FStatement.HasCol(LastCol);
                // SetData runs only for negative Epochs with both columns inside the range;
                // positive Epochs moves rows through TestBlue, and zero does neither.
                if (ColsInRange && Epochs < 0) Company.SetData(Allocation, Epochs, FStatement); //Only for offset sort.
                bool RowsInRange;
                if (Epochs > 0)
                {
                    bool SourceRowInRange = Allocation >= FStatement.Top && FStatement.HasCol(PostBodyBox);
                    bool FirstRowInRange = FirstRow >= FStatement.Top & ColsInRange;
                    // & binds tighter than &&, so this is LastRow >= Top and LastRow != Max_Rows
                    // and ColsInRange; a last row equal to Max_Rows never counts as in range.
                    bool LastRowInRange = LastRow >= FStatement.Top && LastRow != FlxConsts.Max_Rows & ColsInRange;
                    FirstRow = SortByWrapper.TestBlue(Company, ref Company.YyRindex, FirstRow, FStatement.Top, Epochs * FStatement.RowCount, Allocation, TraceState, FirstRowInRange, SourceRowInRange, FlxConsts.Max_Rows, true);
                    LastRow = SortByWrapper.TestBlue(Company, ref Company.HeadersCache, LastRow, FStatement.Top, Epochs * FStatement.RowCount, Allocation, DelUnitsSim, LastRowInRange, SourceRowInRange, FlxConsts.Max_Rows, true);
                }
                // Computed after the row step, so the column tests below see the moved rows.
                RowsInRange = FStatement.HasRow(FirstRow) && FStatement.HasRow(LastRow);
                if (RowsInRange && LogMessages < 0) Company.GetStackValue(PostBodyBox, LogMessages, FStatement); //Only for offset sort.
                if (LogMessages > 0)
                {
                    bool SourceColInRange = PostBodyBox >= FStatement.Left && FStatement.HasRow(Allocation);
                    bool FirstColInRange = FirstCol >= FStatement.Left & RowsInRange;
                    bool LastColInRange = LastCol >= FStatement.Left && LastCol != FlxConsts.Max_Columns & RowsInRange;
                    // Column edges go through int locals and are cast back to short after
                    // TestBlue.
                    int FirstColValue = Company.NullResult;
                    FirstCol = SortByWrapper.TestBlue(Company, ref FirstColValue, FirstCol, FStatement.Left, LogMessages * FStatement.ColCount, PostBodyBox, UnitsSim, FirstColInRange, SourceColInRange, FlxConsts.Max_Columns, true);
                    Company.NullResult = (short)FirstColValue;
                    int LastColValue = Company.YyVals;
                    LastCol = SortByWrapper.TestBlue(Company, ref LastColValue, LastCol, FStatement.Left, LogMessages * FStatement.ColCount, PostBodyBox, CleanState, LastColInRange, SourceColInRange, FlxConsts.Max_Columns, true);
                    Company.YyVals = (short)LastColValue;
                }
            }
            // Each corner is tested on its own, so one corner may take the in-range case in
            // TestFromUrl while the other does not.
            bool FirstCellInRange = WaitQueueSize && FStatement.HasRow(FirstRow) && FStatement.HasCol(FirstCol);
            bool LastCellInRange = WaitQueueSize && FStatement.HasRow(LastRow) && FStatement.HasCol(LastCol);
            TestFromUrl(Company, ref Company.YyRindex, FinishTask, FlxConsts.Max_Rows, Company.OldPosition, FirstCellInRange);
            int OrderNo = Company.NullResult;
            TestFromUrl(Company, ref OrderNo, TotalBytesRead, FlxConsts.Max_Columns, Company.PixAutoHide, FirstCellInRange);
            Company.NullResult = (short)OrderNo;
            TestFromUrl(Company, ref Company.HeadersCache, FinishTask, FlxConsts.Max_Rows, Company.SnapshotHeader, LastCellInRange);
            int CustomerNr = Company.YyVals;
            TestFromUrl(Company, ref CustomerNr, TotalBytesRead, FlxConsts.Max_Columns, Company.ColumnEntryId, LastCellInRange);
            Company.YyVals = (short)CustomerNr;
            if (NoToken != null)
            {
                NoToken.BuildNodeModel(Company.YyRindex);
                NoToken.BuildNodeModel(Company.HeadersCache);
                NoToken.DrawTab(Company.NullResult);
                NoToken.DrawTab(Company.YyVals);
            }
        }

        protected override void LaunchFlood(BlueFunction CacheDecorator, CloudQueue SpaRoom14, bool Endpoints)
        {
            CacheDecorator.HandleApply();
            CacheDecorator.FindConverter();
        }

        /// <summary>
        /// DecodeHex and RouteWhatever both hand their row and column fields by ref to
        /// HeaderCulture, which updates them in place.
        /// </summary>
        protected override void DecodeHex(FloatAuto ParentItem)
        {
            HeaderCulture(ref ParentItem.SchemaName, ref ParentItem.NetFxNotFound);
        }

        protected override void RouteWhatever(ViewController IsAddOn)
        {
            HeaderCulture(ref IsAddOn.ScheduleField, ref IsAddOn.AppSecret);
        }

        /// <summary>
        /// NoToken.InXmlCloseTag is set to -2 before the early return, so it happens even when
        /// nothing moves. Values change only when LoopUntil equals DatabaseStatus and Opcast is
        /// false.
        /// </summary>
        private void HeaderCulture(ref int AuthType, ref int DBProvider)
        {
            if (NoToken != null) NoToken.InXmlCloseTag = -2;

            if (Placed.LoopUntil != Placed.DatabaseStatus || Opcast) return;

            // The block shift needs the row at or below Top and the column inside the range; the
            // FinishTask shift after it applies either way. Example: Top 10, RowCount 4, Epochs 1,
            // FinishTask 2 give a qualifying row shifts of 4 and then 2.
            if (AuthType >= FStatement.Top && FStatement.HasCol(DBProvider))
            {
                SortByWrapper.StructComplex(ref AuthType, FStatement.Top, Epochs * FStatement.RowCount, FlxConsts.Max_Rows, true);
            }
            SortByWrapper.StructComplex(ref AuthType, -1, FinishTask, FlxConsts.Max_Rows, true);

            // HasRow reads AuthType after both row shifts, so the column test checks the moved
            // row.
            if (DBProvider >= FStatement.Left && FStatement.HasRow(AuthType))
            {
                SortByWrapper.StructComplex(ref DBProvider, FStatement.Left, LogMessages * FStatement.ColCount, FlxConsts.Max_Columns, true);
            }
            SortByWrapper.StructComplex(ref DBProvider, -1, TotalBytesRead, FlxConsts.Max_Columns, true);

        }
    }
}
