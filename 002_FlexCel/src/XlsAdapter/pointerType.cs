/*
 * A chart sheet built on PlainBrush that adds its own optional records, a BsonType group and a
 * NulloResponse, and writes them together with the inherited records in one fixed order. The
 * constructor that takes a chart, and GetFrameType, run AddSource to set defaults. IsLoadLine
 * copies the chart-specific records into a new sheet. SortBundles writes the stream, and Test2142
 * adds up the sizes in the same order with the same null checks. After the base work, TestDistinct
 * moves the YouTube value off IsWin32 and sets the BsonType range, and AsDecimalTest attaches an
 * anchor-based entry to this sheet's item or the first sheet's item.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class PointerType: PlainBrush
    {
        #region Variables

        internal ContentFormat UrlSegment;
        internal InsertMarker NoAccessors;
        internal MessageOpcode RemotePath;
        internal MatchUtil CallGetter;
        internal LevelsEffect UnexpectedEOF;
        internal SubClassMap Orange;
        internal BsonType Sealed;

        internal int TheCache;
        internal NulloResponse ShowTabs;
        internal bool Postfixes;
        internal ThreadIDHelper TheDictionary;
        #endregion

        #region Constructors
        /// <summary>
        /// Starts with a BsonType group whose range is null and a new NulloResponse. When Postfixes
        /// is true, SortBundles and Test2142 skip InsertColumns and DeclaredOnly.
        /// </summary>
        public PointerType(UpdateHelper rec, bool omitSheetRecords, bool cloned, bool selected, Guid cell): base(rec, cloned, selected, cell, false)
        {
            Sealed = new BsonType(null);
            ShowTabs = new NulloResponse();
            Postfixes = omitSheetRecords;
        }

        public PointerType(UpdateHelper fixedSizeInBytesRec, bool omitSheetRecords, FilterItems chart, Guid sheet)
            : this(fixedSizeInBytesRec, omitSheetRecords, false, false, sheet)
        {
			// Only this constructor runs AddSource, after ReferenceRegex is set; the other
			// constructor is also the one SyncBookmarks uses for copies.
			ReferenceRegex = chart;
			AddSource();
        }

        #endregion

        #region Protected Methods
        protected override PlainBrush SyncBookmarks(UpdateHelper data, bool cloned, bool selected, Guid sheet)
        {
            return new PointerType(data, Postfixes, cloned, selected, sheet);
        }

        /// <summary>
        /// Each optional record is copied through ThreadIDHelper.UrlEncodeChar with the same value,
        /// the BsonType group through ReadFixedArg so its range and records are not shared, and
        /// ShowTabs through JValueAddition.
        /// </summary>
        protected override void IsLoadLine(PlainBrush copy, TwoSettings value, bool cloned)
        {
            PointerType result = (PointerType)copy;

            result.NoAccessors = (InsertMarker)ThreadIDHelper.UrlEncodeChar(this.NoAccessors, value);
            result.RemotePath = (MessageOpcode)ThreadIDHelper.UrlEncodeChar(this.RemotePath, value);
            result.UrlSegment = (ContentFormat)ThreadIDHelper.UrlEncodeChar(this.UrlSegment, value);
            result.CallGetter = (MatchUtil)ThreadIDHelper.UrlEncodeChar(this.CallGetter, value);
            result.UnexpectedEOF = (LevelsEffect)ThreadIDHelper.UrlEncodeChar(this.UnexpectedEOF, value);
            result.Orange = (SubClassMap)ThreadIDHelper.UrlEncodeChar(this.Orange, value);
            result.Sealed = this.Sealed.ReadFixedArg(value);
            result.ShowTabs = JValueAddition(ShowTabs, value);
            result.Postfixes = Postfixes;

        }
        #endregion

        #region Internal Methods
        internal override FlexCel.Core.TSheetType FilterStart
        {
            get {return FlexCel.Core.TSheetType.Chart;}
        }

        internal override void GetFrameType()
        {
            AddSource();

        }

        protected void AddSource()
        {
            // ReadAsInt32Int runs first. Then a GridFS of Delicious is replaced by MutualAuth, and
            // the BsonType group gets a range if it has none, plus any of its three default
            // records that are missing.
            ReadAsInt32Int();
            if (NWButton.GridFS == LogEnabler.Delicious) NWButton.GridFS = LogEnabler.MutualAuth;
            this.Sealed.OpenAsync();

        }

        internal void SortBundles(XrdElement stream, UnCheckedExpr saveData, TXlsCellRange range)
        {
            // FooterView and IsWin32 are used below without further null checks, so their absence
            // is reported through ErrSectionNotLoaded first.
            if (FooterView == null || IsWin32 == null) MonoSymbolFile.TryDequeue(XlsErr.ErrSectionNotLoaded);

            // Records go out in a fixed order, and those held in nullable fields are skipped when
            // null. Test2142 follows the same order and conditions, so a change here needs a
            // matching change there.
            FooterView.TestMinKey(stream, saveData, 0);

            if (RPRealmUri.ReduceFunction.Ambiguous != null) RPRealmUri.ReduceFunction.Ambiguous.TestMinKey(stream, saveData, 0);
            if (NumFails != null) NumFails.TestMinKey(stream, saveData, 0);
            FlushLocker.Test3x2(stream, saveData, 0);
            NextInAEL.UpdateReserved(stream, saveData);

            if (this.UrlSegment != null) this.UrlSegment.TestMinKey(stream, saveData, 0);
            NWButton.ToInt16(stream, saveData, Guid.Empty);
            if (RawString != null) RawString.TestMinKey(stream, saveData, 0);
            if (this.NoAccessors != null) this.NoAccessors.TestMinKey(stream, saveData, 0);
            VisualChild.IsHexDigit(stream, saveData);

            if (this.RemotePath != null) this.RemotePath.TestMinKey(stream, saveData, 0);
            if (this.CallGetter != null) this.CallGetter.TestMinKey(stream, saveData, 0);
            if (this.UnexpectedEOF != null) this.UnexpectedEOF.TestMinKey(stream, saveData, 0);
            if (this.Orange != null) this.Orange.TestMinKey(stream, saveData, 0);
            Critical.UpdateReserved(stream, saveData);
            Employee.ApproxEquals(stream, TheCache);

            ReferenceRegex.RudeAbort(stream, saveData);
            this.Sealed.OnRowDeleting(stream, saveData);
            // With Postfixes true these two are left out; range is used only by DeclaredOnly.
            if (Postfixes == false)
            {
                InsertColumns.TestTake(stream, saveData, false);
                DeclaredOnly.FindOneByIdAs(stream, saveData, range);
            }
            if (UserEventType != null) UserEventType.TestMinKey(stream, saveData, 0);
            this.ShowTabs.Test3x2(stream, saveData, 0);
            QsRsrcs.Test3x2(stream, saveData, 0);
            ButtonReset.Test3x2(stream, saveData, 0);
            Scheduler.Test3x2(stream, saveData, 0);
            IsWin32.TestMinKey(stream, saveData, 0);
        }

        internal override void TestGreyscale(XrdElement stream, UnCheckedExpr saveData)
        {
            SortBundles(stream, saveData, null);
        }

        internal override void ToHumanCase(XrdElement stream, UnCheckedExpr saveData, int sheetIndex, TXlsCellRange range)
        {
            SortBundles(stream, saveData, range);
        }

        internal override void StaticCall(StreamAccess writer, ResponseTypes options)
        {
        }

        /// <summary>
        /// Adds the sizes of the records written by SortBundles. It uses InitMainMenu for nullable
        /// records and GenderEnum, RunAction or similar size calls for the others, and range again
        /// reaches only DeclaredOnly.
        /// </summary>
        protected override long Test2142(TXlsCellRange range)
        {
            long count = 0;
            if (RPRealmUri.ReduceFunction.Ambiguous != null) count += RPRealmUri.ReduceFunction.Ambiguous.InitMainMenu();
            if (NumFails != null) count += NumFails.InitMainMenu();
            count += FlushLocker.GenderEnum;
            count += NextInAEL.RunAction(RPRealmUri.StatusValue);

            if (this.UrlSegment != null) count += this.UrlSegment.InitMainMenu();
            count += NWButton.PrintDouble();
            if (RawString != null) count += RawString.InitMainMenu();
            if (this.NoAccessors != null) count += this.NoAccessors.InitMainMenu();
            count += VisualChild.AddCandidates();

            if (this.RemotePath != null) count += this.RemotePath.InitMainMenu();
            if (this.CallGetter != null) count += this.CallGetter.InitMainMenu();
            if (this.UnexpectedEOF != null) count += this.UnexpectedEOF.InitMainMenu();
            if (this.Orange != null) count += this.Orange.InitMainMenu();
            count += Critical.RunAction(RPRealmUri.StatusValue);
            count += Counted.GetVersion();

            count += ReferenceRegex.TestPushEach();
            count += this.Sealed.AddToBounds();
            if (Postfixes == false)
            {
                count += InsertColumns.ConvertToList(false);
                count += DeclaredOnly.ExceptionTest1(range);
            }
            if (UserEventType != null) count += UserEventType.InitMainMenu();
            count += this.ShowTabs.GenderEnum;
            count += QsRsrcs.GenderEnum;
            count += ButtonReset.GenderEnum;
            count += Scheduler.GenderEnum;

            return count;
        }

        internal override void TestDistinct(LiteralNode source, SystemManager manager)
        {
            base.TestDistinct(source, manager);
            // The YouTube value is moved into TheDictionary and cleared on IsWin32, so only this
            // sheet keeps it.
            if (IsWin32.YouTube != null)
            {
                TheDictionary = IsWin32.YouTube;
                IsWin32.YouTube = null;
            }
            if (ThisSym != null)
            {
                // The BsonType range is replaced with values from ThisSym: the first two as
                // returned, the last two reduced by one.
                Sealed.IndentStack = new TXlsCellRange((int)ThisSym.DoSave(), ThisSym.AddKnownType(), (int)ThisSym.ArrayInt() - 1, ThisSym.GetParameter() - 1);
            }
        }

        internal WhitespaceNode TranslateCount()
        {
            return ReferenceRegex.AddDefines();
        }

        internal override int IsUnix
        {
            get {return 1;}
        }

        internal override void AsDecimalTest(ExcelFile workbook, int objectIndex, TShapeProperties combobox, CharSerializer textProps)
        {
            // When an item is found, a new EmptyList built from Critical supplies the text
            // properties passed to base; otherwise Critical.NoConflicts.Doers is used.
            WhitespaceNode coloritem = FindWithFallback();
            EmptyList logger = coloritem == null ? null : new EmptyList(Critical.SchedulerName, Critical.NoConflicts);
            CharSerializer groupedDropBar = coloritem == null ? Critical.NoConflicts.Doers : logger.Salt2;

            base.AsDecimalTest(workbook, objectIndex, combobox, groupedDropBar);
            if (coloritem == null) return;
            
            // After base runs, the entry is filled in and added to the item's DeclaredKey list,
            // which is created here if missing. Anchor values are divided by 4000, so a Col1 of
            // 2000 gives 0.5.
            if (coloritem.DeclaredKey == null)
                coloritem.DeclaredKey = new MongoServer();
            logger.Threading = false;
            logger.ReplyEnvelope = combobox.Anchor.Col1 / 4000d;
            logger.DefaultResult = combobox.Anchor.Row1 / 4000d;
            logger.CbThunk = combobox.Anchor.Col2 / 4000d;
            logger.AuthProvider = combobox.Anchor.Row2 / 4000d;
            coloritem.DeclaredKey.Add(logger);
        }

        /// <summary>
        /// Returns the item of this sheet, or the one of the first sheet when this sheet has none.
        /// </summary>
        private WhitespaceNode FindWithFallback()
        {
            WhitespaceNode cachedItem = TranslateCount();
            // The first sheet is tried only when this sheet has no item and Critical.UpdateMD5 is
            // at least 1. A null result makes AsDecimalTest skip adding the entry.
            if (cachedItem == null && Critical.UpdateMD5 >= 1)
            {
                PointerType firstSheet = Critical.OpenFolder(0, "");
                if (firstSheet != null) cachedItem = firstSheet.TranslateCount();
            }
            return cachedItem;
        }

        internal void TestApply()
        {
            ReferenceRegex.GetList();
        }
        #endregion
    }
}
