/*
 * Holds one worksheet table: its cell bounds, name, comment, header and totals row counts,
 * autofilter range, style and a list of column entries. ResolveGetter builds a table from a
 * TTableDefinition, WriteElements updates one in place, and ApplyToHelper turns it back into a
 * definition; Range.Dec and Range.Inc convert the range between the two forms. TestFSync copies a
 * table with a row and column offset, while GetPushDelta and TryFocus move its bounds and resize
 * the column list after a range insertion. HashStream works out the format a table style adds to
 * one cell, layering the style's elements in a fixed order.
 */
using System;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
    internal class BindingType : IteratorStorey
    {
        /// <summary>
        /// Copied to and from the definition's Comment.
        /// </summary>
        internal string FreeDelivery;

        /// <summary>
        /// Number of totals rows that counts for styling: TenantTypeName when UNQUOTE is set,
        /// otherwise 0, so a stored count is ignored while the flag is off.
        /// </summary>
        internal int NetworkWrites
        {
            get
            {
                if (!UNQUOTE) return 0;
                return TenantTypeName;
            }
        }

        internal int EntryField;
        /// <summary>
        /// Table name; ResolveGetter sets it from the definition, and ApplyToHelper writes it back
        /// as Name.
        /// </summary>
        internal string BuildContent;
        internal string DefaultShown;
        public string FdInitOnly;
        internal TBarChartBase Committed2;
        /// <summary>
        /// Header row count: 1 or 0 as set from HasHeaderRow, and read back as HasHeaderRow when
        /// greater than 0.
        /// </summary>
        internal int FromTime;
        internal bool PostBodyBox;
        internal bool OperatorsUnary;
        /// <summary>
        /// Totals row count, 1 or 0 from HasTotalsRow; StatusMessage6 uses it to find the totals
        /// rows at the bottom.
        /// </summary>
        internal int TenantTypeName;
        internal bool UNQUOTE;
        internal bool AcceptHeader;
        internal int EventAccess;
        internal int IdLength;
        internal int ChildSections;
        internal int NoInputHint;
        internal int StructKeyword;
        internal int CodeGen;
        internal string PropertyAccess;
        internal string QuarterBlock;
        internal string DeftypeSym;
        internal int ShortInlineR;
        internal CV_prop ViewLocation;
        internal FilterResult IndentSize;
        /// <summary>
        /// Autofilter data; when present, its ArrowRole range is moved together with the table
        /// bounds in TryFocus.
        /// </summary>
        internal Counted Filter4;
        internal BrowserFixture ValueFactory;
        internal LiHSimulation CopyIdMismatch;
        internal Guid DirectCall;

        /// <summary>
        /// Column entries, one per table column; TryFocus keeps their count equal to the column
        /// count of the bounds.
        /// </summary>
        internal PrincipalRoles Ldelema = new PrincipalRoles();

        /// <summary>
        /// Stores the range as the table bounds: Top, Left, Bottom and Right go to GetEventPrompt,
        /// DbResult, RealmLabel and LockedValue.
        /// </summary>
        internal void TestDistinctY(TXlsCellRange ByteProperty)
        {
            GetEventPrompt = ByteProperty.Top;
            DbResult = ByteProperty.Left;
            RealmLabel = ByteProperty.Bottom;
            LockedValue = ByteProperty.Right;
        }

        /// <summary>
        /// Builds a new range from the stored bounds, the inverse of TestDistinctY.
        /// </summary>
        internal TXlsCellRange ArrayListTest()
        {
            return new TXlsCellRange(GetEventPrompt, DbResult, RealmLabel, LockedValue);
        }

        internal void AsyncStep(BodyExpr WatermarkText)
        {
            Ldelema.Permute(WatermarkText);

        }

        /// <summary>
        /// Returns a copy shifted by DefaultToken rows and ThirdOne columns. The base copy is
        /// followed by separate copies of the view, style, autofilter and other parts, and each of
        /// the six int fields is mapped through FullNames.ProcessOne. FdInitOnly takes the name
        /// before UpdateRotation receives the copy and DefaultShown takes it afterwards, so both
        /// values are kept if that call changes it.
        /// </summary>
        public BindingType TestFSync(FileInfoHelper FullNames, int DefaultToken, int ThirdOne)
        {

            TXlsxValueAxis LinkLinkBack = FullNames.Selecting.RefreshButton;

            BindingType Dest = (BindingType)base.GetArgCount();
            Dest.ViewLocation = CV_prop.CopyUpTo(ViewLocation);

            if (IndentSize != null) Dest.IndentSize = IndentSize.FindBundle();
            if (Filter4 != null) Dest.Filter4 = Filter4.MatchIndexer(DefaultToken, ThirdOne);

            if (ValueFactory != null) Dest.ValueFactory = ValueFactory.MinusKey2();
            if (CopyIdMismatch != null) Dest.CopyIdMismatch = CopyIdMismatch.ExecuteAsPost();

            Dest.EventAccess = FullNames.ProcessOne(EventAccess);
            Dest.IdLength = FullNames.ProcessOne(IdLength);
            Dest.ChildSections = FullNames.ProcessOne(ChildSections);
            Dest.NoInputHint = FullNames.ProcessOne(NoInputHint);
            Dest.StructKeyword = FullNames.ProcessOne(StructKeyword);
            Dest.CodeGen = FullNames.ProcessOne(CodeGen);

            // Column offset applies to left and right, row offset to top and bottom; e.g. bounds
            // 2..5 by 1..3 with DefaultToken 10 and ThirdOne 2 become rows 12..15, columns 3..5.
            Dest.DbResult += ThirdOne;
            Dest.LockedValue += ThirdOne;

            Dest.GetEventPrompt += DefaultToken;
            Dest.RealmLabel += DefaultToken;

            Dest.DirectCall = FullNames.STATIC.TypeArgument;
            Dest.FdInitOnly = Dest.BuildContent;
            
            LinkLinkBack.UpdateRotation(Dest, FullNames.Selecting.WarningAssert.ReadEventAsync);
            
            Dest.DefaultShown = Dest.BuildContent;
            Dest.EntryField = LinkLinkBack.GetTagsFull();
            return Dest;
        }

        /// <summary>
        /// Replaces the column entries with ones derived from Counter7's entries, in the same
        /// order, through GetRank with the last argument true.
        /// </summary>
        public void TypedInvoke(FileInfoHelper SpaDuration, int MarkerColor, int IsArray, TXlsCellRange TargetForm, BindingType Counter7)
        {

            Ldelema = new PrincipalRoles();
            for (int i = 0; i < Counter7.Ldelema.RawValues; i++)
            {
                Ldelema.Permute(Counter7.Ldelema[i].GetRank(SpaDuration, MarkerColor, IsArray, TargetForm, true));
            }
        }

        public void IsArray(FileInfoHelper RouteLength)
        {
            for (int i = 0; i < Ldelema.RawValues; i++)
            {
                Ldelema[i].BeginLoad(RouteLength);
            }
        }

        /// <summary>
        /// If the table lies wholly inside WhatsNearby it is left untouched and TestStreamName is
        /// true; otherwise the bounds are adjusted with the negated offsets and the result is
        /// false.
        /// </summary>
        public void GetPushDelta(TXlsCellRange WhatsNearby, int PreviousPath, int CaretOffset, FileInfoHelper Sharing, out bool TestStreamName)
        {
            if (GetEventPrompt >= WhatsNearby.Top && RealmLabel <= WhatsNearby.Bottom && DbResult >= WhatsNearby.Left && LockedValue <= WhatsNearby.Right)
            {
                TestStreamName = true;
                return;
            }
            TryFocus(WhatsNearby, -PreviousPath, -CaretOffset, Sharing);
            TestStreamName = false;
        }

        /// <summary>
        /// Moves the table bounds, and the autofilter range if any, through
        /// TSheetRangeReferenceList.EditWikiPage, then makes the column entries match the new
        /// column count and passes the same arguments to IntDefault on each entry. The bounds are
        /// edited on a copy and then stored back with TestDistinctY.
        /// </summary>
        public void TryFocus(TXlsCellRange IsCount, int SpaPackage1, int DataType, FileInfoHelper AsBoolean)
        {
            TXlsCellRange OldRange = ArrayListTest();
            TSheetRangeReferenceList.EditWikiPage(OldRange, IsCount, SpaPackage1, DataType, 0);
            TestDistinctY(OldRange);

            if (Filter4 != null)
            {
                TSheetRangeReferenceList.EditWikiPage(Filter4.ArrowRole, IsCount, SpaPackage1, DataType, 0);
            }

            // Fewer columns than entries: RunRedo gets the position of the range's left edge
            // relative to the table's new left edge, together with the surplus count.
            if (OldRange.ColCount < Ldelema.RawValues)
            {
                int Pos = IsCount.Left - DbResult;
                Ldelema.RunRedo(Pos, Ldelema.RawValues - OldRange.ColCount);
            }
            else if (OldRange.ColCount > Ldelema.RawValues)
            {
                int Pos = IsCount.Left - DbResult;
                int i = Ldelema.IsNestedType();
                while (Ldelema.RawValues < OldRange.ColCount)
                {
                    BodyExpr NewCol = Ldelema[Pos - 1].GetRank(AsBoolean, 0, 0, null, false);
                    NewCol.CygwinPath = Ldelema.ToRatio(i);
                    NewCol.AlphaNumeric = i;
                    i++;
                    Ldelema.CreatePing(Pos, NewCol);
                    Pos++;
                }
            }

            for (int i = 0; i < Ldelema.RawValues; i++)
            {
                Ldelema[i].IntDefault(IsCount, SpaPackage1, DataType, AsBoolean);
            }
        }

        /// <summary>
        /// Returns true if the whole table is within the bounds of the range.
        /// </summary>
        /// <param name="CreationTime"></param>
        /// <returns></returns>
        public bool TestSetByIndex(TXlsCellRange CreationTime)
        {
            return GetEventPrompt >= CreationTime.Top && RealmLabel <= CreationTime.Bottom && DbResult >= CreationTime.Left && LockedValue <= CreationTime.Right;
        }

        public void Test1x1x1(TExtraShapeOptionsRecord BackTitle)
        {
            for (int i = 0; i < Ldelema.RawValues; i++)
            {
                Ldelema[i].Issue56(BackTitle);
            }
        }

        /// <summary>
        /// Builds a definition from the table. Range goes through Inc, the counterpart of the Dec
        /// in ResolveGetter. Autofilter is reported only when ArrowRole is set, and the columns are
        /// added in list order with their CygwinPath and AlphaNumeric.
        /// </summary>
        public TTableDefinition ApplyToHelper()
        {
            TTableDefinition td = new TTableDefinition();
            td.Name = BuildContent;
            td.Range = ArrayListTest().Inc();
            td.Comment = FreeDelivery;
            if (IndentSize != null) td.Style = IndentSize.FindAs();

            td.HasHeaderRow = FromTime > 0;
            td.HasTotalsRow = TenantTypeName > 0;
            td.HasAutofilter = Filter4 != null && Filter4.ArrowRole != null;

            for (int i = 0; i < Ldelema.RawValues; i++)
            {
                td.AddColumn(new TTableColumnDefinition(Ldelema[i].CygwinPath, Ldelema[i].AlphaNumeric));
            }

            return td;
        }

        /// <summary>
        /// Creates a table from a definition. The name is checked first, so an invalid name stops
        /// here before any object is built. The header and totals flags become 1/0 counts, and the
        /// seven int fields are set to -1. AddOptional then fills the column entries.
        /// </summary>
        public static BindingType ResolveGetter(TTableDefinition OtherGuid, int WithException, Guid ValuePlusOne, MongoQuery GroupKeyword)
        {
            SelectToken(OtherGuid.Name);
            TXlsCellRange or = OtherGuid.Range.Dec();

            BindingType to = new BindingType();
            to.BuildContent = OtherGuid.Name;
            to.DefaultShown = OtherGuid.Name;

            to.TestDistinctY(or);
            to.EntryField = WithException;
            to.DirectCall = ValuePlusOne;
            to.FreeDelivery = OtherGuid.Comment;
            to.IndentSize = FilterResult.DeleteAlice(OtherGuid.Style);

            to.FromTime = OtherGuid.HasHeaderRow ? 1 : 0;

            to.TenantTypeName = OtherGuid.HasTotalsRow ? 1 : 0; ;
            to.UNQUOTE = OtherGuid.HasTotalsRow;

            if (OtherGuid.HasAutofilter)
            {
                to.Filter4 = new Counted();
                // With a totals row the autofilter range ends one row above the table bottom;
                // otherwise it is a copy of the table range.
                to.Filter4.ArrowRole = OtherGuid.HasTotalsRow ? new TXlsCellRange(or.Top, or.Left, or.Bottom - 1, or.Right) : (TXlsCellRange)or.Clone();
            }

            to.ShortInlineR = -1;
            to.IdLength = -1;
            to.NoInputHint = -1;
            to.EventAccess = -1;
            to.StructKeyword = -1;
            to.CodeGen = -1;
            to.ChildSections = -1;

            to.Ldelema.AddOptional(to, OtherGuid, GroupKeyword, true);
            return to;
        }

        /// <summary>
        /// Passes TableNameInvalid to MapReader.JobsPaused when the name fails IsValidRangeName or
        /// contains spaces.
        /// </summary>
        public static void SelectToken(string SelectedItem)
        {
            bool HadSpaces;
            if (!TXlsNamedRange.IsValidRangeName(SelectedItem, out HadSpaces) || HadSpaces) MapReader.JobsPaused(XlsErr.TableNameInvalid, SelectedItem);
        }

        /// <summary>
        /// Updates this table from a definition without changing its name, DirectCall or
        /// EntryField. Filter4 is cleared first, so the old autofilter is dropped when the
        /// definition has none.
        /// </summary>
        public void WriteElements(TTableDefinition BirthdayDT, MongoQuery InitLocals)
        {
            TXlsCellRange or = BirthdayDT.Range.Dec();
            TestDistinctY(or);

            FreeDelivery = BirthdayDT.Comment;
            IndentSize = FilterResult.DeleteAlice(BirthdayDT.Style);

            FromTime = BirthdayDT.HasHeaderRow ? 1 : 0;

            TenantTypeName = BirthdayDT.HasTotalsRow ? 1 : 0; ;
            UNQUOTE = BirthdayDT.HasTotalsRow;

            Filter4 = null;
            if (BirthdayDT.HasAutofilter)
            {
                Filter4 = new Counted();
                Filter4.ArrowRole = BirthdayDT.HasTotalsRow ? new TXlsCellRange(or.Top, or.Left, or.Bottom - 1, or.Right) : (TXlsCellRange)or.Clone();
            }

            Ldelema.AddOptional(this, BirthdayDT, InitLocals, true);
        }

        /// <summary>
        /// Returns the format the table style adds to one cell, or null if there is no style, the
        /// style is not found, or no style element changes anything. The style is looked up first
        /// in XapFile.ExportedTypes and then through OrderDto.PostMetadata. Only the second lookup
        /// replaces LightRadius, which otherwise stays XapFile.LockTime.
        /// </summary>
        internal TFlxFormat HashStream(ExcelFile IsCompound, int AgeSpecified, int SkillIds, TFlxFormat IsNotPublic, TXlsxRichStringReader XapFile)
        {
            SimpleVaryBy LightRadius = XapFile.LockTime;
            if (IndentSize == null) return null;

            if (!XapFile.ExportedTypes.ResetHistogram(IndentSize.QueryHost, out GradientTool LineIndex) &&
                !OrderDto.PostMetadata(IndentSize.QueryHost, out LineIndex, out LightRadius))
            {
                LineIndex = null;
            }

            TFlxFormat FirstActiveUser = null;
            if (LineIndex != null) NormalizeUri(XapFile, AgeSpecified, SkillIds, ref FirstActiveUser, IsNotPublic, LineIndex, LightRadius);

            return FirstActiveUser;
        }

        /// <summary>
        /// Applies the style elements in a fixed order: whole table, column stripes, row stripes,
        /// last and first column, header and totals rows, then the four corner cells. All of them
        /// write into the same WriteLineImpl, and each check is made against the cell's own format
        /// CharValue, so a later element can overwrite what an earlier one set. Each DerivedEvent
        /// holds four flags that say whether the cell is on the top, left, bottom and right edge of
        /// the area the element covers.
        /// </summary>
        private void NormalizeUri(TXlsxRichStringReader PrimaryKey, int LifetimeEvent, int ErrorImagePath, ref TFlxFormat WriteLineImpl, TFlxFormat CharValue, GradientTool Devices, SimpleVaryBy TileWidth)
        {
            DerivedEvent OverrideAppIds = new DerivedEvent( //No banding, only whole table conditional format.
                LifetimeEvent == GetEventPrompt,
                ErrorImagePath == DbResult,
                LifetimeEvent == RealmLabel,
                ErrorImagePath == LockedValue);
            VarWrapsVar(OverrideAppIds, PrimaryKey, TTableStyleType.WholeTable, ref WriteLineImpl, CharValue, Devices, TileWidth);

            if (IndentSize.SigBlob && Redden(LifetimeEvent, ErrorImagePath, Devices, out OverrideAppIds))
                VarWrapsVar(OverrideAppIds, PrimaryKey, TTableStyleType.FirstColumnStripe, ref WriteLineImpl, CharValue, Devices, TileWidth);
            if (IndentSize.SigBlob && EscapesSpaces(LifetimeEvent, ErrorImagePath, Devices, out OverrideAppIds))
                VarWrapsVar(OverrideAppIds, PrimaryKey, TTableStyleType.SecondColumnStripe, ref WriteLineImpl, CharValue, Devices, TileWidth);

            if (IndentSize.ShouldRecover && IsValidToken(LifetimeEvent, ErrorImagePath, Devices, out OverrideAppIds))
                VarWrapsVar(OverrideAppIds, PrimaryKey, TTableStyleType.FirstRowStripe, ref WriteLineImpl, CharValue, Devices, TileWidth);
            if (IndentSize.ShouldRecover && GetStackValue(LifetimeEvent, ErrorImagePath, Devices, out OverrideAppIds))
                VarWrapsVar(OverrideAppIds, PrimaryKey, TTableStyleType.SecondRowStripe, ref WriteLineImpl, CharValue, Devices, TileWidth);

            // Last column area: the left and right edges are both the table's right column.
            if (IndentSize.Emit2StreamId && ErrorImagePath == LockedValue)
            {
                OverrideAppIds = new DerivedEvent(
                    LifetimeEvent == GetEventPrompt,
                    ErrorImagePath == LockedValue,
                    LifetimeEvent == RealmLabel,
                    ErrorImagePath == LockedValue);
                VarWrapsVar(OverrideAppIds, PrimaryKey, TTableStyleType.LastColumn, ref WriteLineImpl, CharValue, Devices, TileWidth);
            }

            if (IndentSize.ActiveObjects && ErrorImagePath == DbResult)
            {
                OverrideAppIds = new DerivedEvent(
                    LifetimeEvent == GetEventPrompt,
                    ErrorImagePath == DbResult,
                    LifetimeEvent == RealmLabel,
                    ErrorImagePath == DbResult);
                VarWrapsVar(OverrideAppIds, PrimaryKey, TTableStyleType.FirstColumn, ref WriteLineImpl, CharValue, Devices, TileWidth);
            }

            // Header area runs from the top row to Top + FromTime - 1.
            if (IsLabel(LifetimeEvent))
            {
                OverrideAppIds = new DerivedEvent(
                    LifetimeEvent == GetEventPrompt,
                    ErrorImagePath == DbResult,
                    LifetimeEvent == GetEventPrompt + FromTime - 1,
                    ErrorImagePath == LockedValue);
                VarWrapsVar(OverrideAppIds, PrimaryKey, TTableStyleType.HeaderRow, ref WriteLineImpl, CharValue, Devices, TileWidth);
            }

            // Totals area runs from the first totals row to the bottom row.
            if (StatusMessage6(LifetimeEvent))
            {
                OverrideAppIds = new DerivedEvent(
                    LifetimeEvent == RealmLabel,
                    ErrorImagePath == DbResult,
                    LifetimeEvent == RealmLabel - NetworkWrites + 1,
                    ErrorImagePath == LockedValue);
                VarWrapsVar(OverrideAppIds, PrimaryKey, TTableStyleType.TotalRow, ref WriteLineImpl, CharValue, Devices, TileWidth);
            }

            if (IsLabel(LifetimeEvent) && ErrorImagePath == DbResult && IndentSize.ActiveObjects)
            {
                OverrideAppIds = new DerivedEvent(
                    LifetimeEvent == GetEventPrompt,
                    ErrorImagePath == DbResult,
                    LifetimeEvent == GetEventPrompt + FromTime - 1,
                    ErrorImagePath == DbResult);
                VarWrapsVar(OverrideAppIds, PrimaryKey, TTableStyleType.FirstHeaderCell, ref WriteLineImpl, CharValue, Devices, TileWidth);
            }

            if (IsLabel(LifetimeEvent) && ErrorImagePath == LockedValue && IndentSize.Emit2StreamId)
            {
                OverrideAppIds = new DerivedEvent(
                    LifetimeEvent == GetEventPrompt,
                    ErrorImagePath == LockedValue,
                    LifetimeEvent == GetEventPrompt + FromTime - 1,
                    ErrorImagePath == LockedValue);
                VarWrapsVar(OverrideAppIds, PrimaryKey, TTableStyleType.LastHeaderCell, ref WriteLineImpl, CharValue, Devices, TileWidth);
            }

            if (StatusMessage6(LifetimeEvent) && ErrorImagePath == DbResult && IndentSize.ActiveObjects)
            {
                OverrideAppIds = new DerivedEvent(
                    LifetimeEvent == RealmLabel,
                    ErrorImagePath == DbResult,
                    LifetimeEvent == RealmLabel - NetworkWrites + 1,
                    ErrorImagePath == DbResult);
                VarWrapsVar(OverrideAppIds, PrimaryKey, TTableStyleType.FirstTotalCell, ref WriteLineImpl, CharValue, Devices, TileWidth);
            }

            if (StatusMessage6(LifetimeEvent) && ErrorImagePath == LockedValue && IndentSize.Emit2StreamId)
            {
                OverrideAppIds = new DerivedEvent(
                    LifetimeEvent == RealmLabel,
                    ErrorImagePath == LockedValue,
                    LifetimeEvent == RealmLabel - NetworkWrites + 1,
                    ErrorImagePath == LockedValue);
                VarWrapsVar(OverrideAppIds, PrimaryKey, TTableStyleType.LastTotalCell, ref WriteLineImpl, CharValue, Devices, TileWidth);
            }

        }

        /// <summary>
        /// True for rows in the totals area, e.g. bottom 10 with one totals row gives only row 10;
        /// always false while UNQUOTE is off.
        /// </summary>
        private bool StatusMessage6(int Spaces)
        {
            return UNQUOTE && Spaces > RealmLabel - TenantTypeName;
        }

        /// <summary>
        /// True for rows in the header area, e.g. top 2 with FromTime 1 gives only row 2; with
        /// FromTime 0 no row qualifies.
        /// </summary>
        private bool IsLabel(int SomeBoolean)
        {
            return SomeBoolean < GetEventPrompt + FromTime;
        }

        /// <summary>
        /// First column stripe: header and totals rows are never banded. The cell's column offset
        /// inside the stripe cycle is below the first stripe's size.
        /// </summary>
        private bool Redden(int MinVersion, int HttpNotFound, GradientTool DefaultPoint, out DerivedEvent IsBound)
        {
            if (IsLabel(MinVersion) || StatusMessage6(MinVersion))
            {
                IsBound = new DerivedEvent(false, false, false, false);
                return false;
            }

            OnTimerFired(HttpNotFound, DefaultPoint, out int OpenWindows, out int RouteIterator, out int OffLabel);
            IsBound = new DerivedEvent(MinVersion == GetEventPrompt + FromTime - 1, OffLabel == 0,
                MinVersion == RealmLabel - NetworkWrites + 1, OffLabel == OpenWindows - 1);

            return OffLabel < OpenWindows;
        }

        /// <summary>
        /// Second column stripe: the cell's cycle offset is at or past the first stripe's size.
        /// </summary>
        private bool EscapesSpaces(int MainToolBar, int OsVersion, GradientTool ExcludedDates, out DerivedEvent DatetimeV2)
        {
            if (IsLabel(MainToolBar) || StatusMessage6(MainToolBar))
            {
                DatetimeV2 = new DerivedEvent(false, false, false, false);
                return false;
            }

            OnTimerFired(OsVersion, ExcludedDates, out int OpenWindows, out int RouteIterator, out int OffLabel);
            DatetimeV2 = new DerivedEvent(MainToolBar == GetEventPrompt + FromTime - 1, OffLabel == OpenWindows,
                MainToolBar == RealmLabel - NetworkWrites + 1, OffLabel == OpenWindows + RouteIterator - 1);

            return OffLabel >= OpenWindows;
        }

        /// <summary>
        /// Stripe sizes default to 1 when the style lacks the element. The offset is the column
        /// distance from the left edge modulo the cycle, e.g. Left 3, sizes 1 and 1, column 6: (6 -
        /// 3) % 2 = 1, so the column is in the second stripe.
        /// </summary>
        private void OnTimerFired(int LowestSeqNo, GradientTool RemoteTrim, out int OpenWindows, out int RouteIterator, out int OffLabel)
        {
            CecilMdbAddin ces = RemoteTrim.GetSearchPath(TTableStyleType.FirstColumnStripe);
            CecilMdbAddin cess = RemoteTrim.GetSearchPath(TTableStyleType.SecondColumnStripe);

            OpenWindows = ces == null ? 1 : ces.NotJoinMeeting;
            RouteIterator = cess == null ? 1 : cess.NotJoinMeeting;
            OffLabel = (LowestSeqNo - DbResult) % (OpenWindows + RouteIterator);
        }

        /// <summary>
        /// First row stripe: the cycle offset counted from the first data row is below the first
        /// stripe's size; the left and right edges are the table's.
        /// </summary>
        private bool IsValidToken(int OhlohUser, int LogOnProvider, GradientTool TotalAmount, out DerivedEvent Localities)
        {
            if (IsLabel(OhlohUser) || StatusMessage6(OhlohUser))
            {
                Localities = new DerivedEvent(false, false, false, false);
                return false;
            }

            SetForeignKeys(OhlohUser, TotalAmount, out int FilterString, out int ApprovedScope, out int OkCommand);
            Localities = new DerivedEvent(OkCommand == 0, LogOnProvider == DbResult,
                OkCommand == FilterString - 1, LogOnProvider == LockedValue);

            return OkCommand < FilterString;
        }

        /// <summary>
        /// Second row stripe: the cycle offset is at or past the first stripe's size.
        /// </summary>
        private bool GetStackValue(int IsPointer, int NumMessages, GradientTool SomeBool, out DerivedEvent AsDouble)
        {
            if (IsLabel(IsPointer) || StatusMessage6(IsPointer))
            {
                AsDouble = new DerivedEvent(false, false, false, false);
                return false;
            }

            SetForeignKeys(IsPointer, SomeBool, out int FilterString, out int ApprovedScope, out int OkCommand);
            AsDouble = new DerivedEvent(OkCommand == FilterString, NumMessages == DbResult,
                OkCommand == FilterString + ApprovedScope - 1, NumMessages == LockedValue);

            return OkCommand >= FilterString;
        }

        /// <summary>
        /// Counts rows from the first row below the header, e.g. Top 1, FromTime 1, sizes 1 and 1,
        /// row 4: (4 - 1 - 1) % 2 = 0, so the row is in the first stripe.
        /// </summary>
        private void SetForeignKeys(int CompletionTime, GradientTool StrokeText, out int FilterString, out int ApprovedScope, out int OkCommand)
        {
            CecilMdbAddin ces = StrokeText.GetSearchPath(TTableStyleType.FirstRowStripe);
            CecilMdbAddin cess = StrokeText.GetSearchPath(TTableStyleType.SecondRowStripe);

            FilterString = ces == null ? 1 : ces.NotJoinMeeting;
            ApprovedScope = cess == null ? 1 : cess.NotJoinMeeting;

            OkCommand = (CompletionTime - GetEventPrompt - FromTime) % (FilterString + ApprovedScope);
        }

        /// <summary>
        /// Applies an element only when the style has it and its Tvals index falls inside Charset;
        /// otherwise the element is skipped and nothing changes.
        /// </summary>
        private void VarWrapsVar(DerivedEvent AssistantLogo, TXlsxRichStringReader TopIntentScore, TTableStyleType SpaWaxing, ref TFlxFormat IndexCounters, TFlxFormat MovedItems, GradientTool PasswordFormat, SimpleVaryBy Charset)
        {
            CecilMdbAddin cees = PasswordFormat.GetSearchPath(SpaWaxing);
            if (cees != null && cees.Tvals >= 0 && cees.Tvals < Charset.FireTimestamp)
            {
                ProcessPackage(AssistantLogo, TopIntentScore, ref IndexCounters, MovedItems, Charset[cees.Tvals]);
            }
        }

        /// <summary>
        /// Copies fill, borders and font parts of one style element into IsFreeOfCharge, creating
        /// it from the cell format only when something is first written. Each part is applied only
        /// where the cell format itself leaves it unset: no fill pattern, a border style of None,
        /// or no underline.
        /// </summary>
        private static void ProcessPackage(DerivedEvent FavoriteSiteId, TXlsxRichStringReader MyAddress, ref TFlxFormat IsFreeOfCharge, TFlxFormat LevelOrdinal, ToolBoxPad MaxDistance)
        {
            var _ = MaxDistance.InlineField;
            var __ = MaxDistance.Ldtoken;
            if (!MaxDistance.InlineField.IsEmpty && MaxDistance.Ldtoken.Pattern != 0 && LevelOrdinal.FillPattern.Pattern == TFlxPatternStyle.None)
            {
                OnStateChange(ref IsFreeOfCharge, LevelOrdinal);
                MaxDistance.SetEntryPoint(ref IsFreeOfCharge.FillPattern);
            }

            // On sides where the cell is not on the area edge, the TokenId border goes to left and
            // right and the OriginalName border goes to top and bottom. On edge sides the matching
            // Minimized border is used when Schema marks that side.
            if (MaxDistance.Schema != null && MaxDistance.Minimized != null && !MaxDistance.Schema.IsEmpty)
            {
                OnStateChange(ref IsFreeOfCharge, LevelOrdinal);
                if (MaxDistance.BlobElement.TheOutputCache)
                {
                    if (!FavoriteSiteId.CurrentLM) SecondReadMore(ref LevelOrdinal.Borders.Left, ref IsFreeOfCharge.Borders.Left, MaxDistance.BlobElement.TokenId);
                    if (!FavoriteSiteId.FileWrapper) SecondReadMore(ref LevelOrdinal.Borders.Right, ref IsFreeOfCharge.Borders.Right, MaxDistance.BlobElement.TokenId);
                }
                if (MaxDistance.BlobElement.Vectors)
                {
                    if (!FavoriteSiteId.OffExHdlr) SecondReadMore(ref LevelOrdinal.Borders.Top, ref IsFreeOfCharge.Borders.Top, MaxDistance.BlobElement.OriginalName);
                    if (!FavoriteSiteId.NumberToGet) SecondReadMore(ref LevelOrdinal.Borders.Bottom, ref IsFreeOfCharge.Borders.Bottom, MaxDistance.BlobElement.OriginalName);
                }
                if (FavoriteSiteId.CurrentLM && MaxDistance.Schema.Left) SecondReadMore(ref LevelOrdinal.Borders.Left, ref IsFreeOfCharge.Borders.Left, MaxDistance.Minimized.Left);
                if (FavoriteSiteId.OffExHdlr && MaxDistance.Schema.Top) SecondReadMore(ref LevelOrdinal.Borders.Top, ref IsFreeOfCharge.Borders.Top, MaxDistance.Minimized.Top);
                if (FavoriteSiteId.FileWrapper && MaxDistance.Schema.Right) SecondReadMore(ref LevelOrdinal.Borders.Right, ref IsFreeOfCharge.Borders.Right, MaxDistance.Minimized.Right);
                if (FavoriteSiteId.NumberToGet && MaxDistance.Schema.Bottom) SecondReadMore(ref LevelOrdinal.Borders.Bottom, ref IsFreeOfCharge.Borders.Bottom, MaxDistance.Minimized.Bottom);
            }

            if (MaxDistance.ButtonReset != null && MaxDistance.NeverVertical != null)
            {
                if (MaxDistance.ButtonReset.RetrieveData())
                {
                    if ((MaxDistance.NeverVertical.Style & TFlxFontStyles.Italic) != 0)
                    {
                        OnStateChange(ref IsFreeOfCharge, LevelOrdinal);
                        IsFreeOfCharge.Font.Style |= TFlxFontStyles.Italic;
                    }

                    if ((MaxDistance.NeverVertical.Style & TFlxFontStyles.Bold) != 0)
                    {
                        OnStateChange(ref IsFreeOfCharge, LevelOrdinal);
                        IsFreeOfCharge.Font.Style |= TFlxFontStyles.Bold;
                    }
                }

                if (MaxDistance.ButtonReset.HasStyleStrikeout() && (MaxDistance.NeverVertical.Style & TFlxFontStyles.StrikeOut) != 0)
                {
                    OnStateChange(ref IsFreeOfCharge, LevelOrdinal);
                    IsFreeOfCharge.Font.Style |= TFlxFontStyles.StrikeOut;
                }

                // Font color is taken from the style only when the cell's color equals the color
                // SetLastResort looks up.
                if (MaxDistance.ButtonReset.Color && SetLastResort(MyAddress, LevelOrdinal.Font.Color))
                {
                    OnStateChange(ref IsFreeOfCharge, LevelOrdinal);
                    IsFreeOfCharge.Font.Color = MaxDistance.NeverVertical.Color;
                }

                if (MaxDistance.ButtonReset.Underline && LevelOrdinal.Font.Underline == TFlxUnderline.None)
                {
                    OnStateChange(ref IsFreeOfCharge, LevelOrdinal);
                    IsFreeOfCharge.Font.Underline = MaxDistance.NeverVertical.Underline;
                }
            }
        }

        /// <summary>
        /// Clones the cell format the first time a result is needed; later calls keep the existing
        /// result.
        /// </summary>
        private static void OnStateChange(ref TFlxFormat CurrentManager, TFlxFormat Version1)
        {
            if (CurrentManager == null)
                CurrentManager = (TFlxFormat)Version1.Clone();
        }

        /// <summary>
        /// Compares the given color with the WrappedMap of the IsUnix entry whose index is the
        /// Renderer of the first AcceptWildcard entry.
        /// </summary>
        private static bool SetLastResort(TXlsxRichStringReader IsSized, TExcelColor AllEndpoints)
        {
            int index = IsSized.AcceptWildcard[0].Renderer;
            return IsSized.IsUnix.AddChange(index).WrappedMap == AllEndpoints;
        }

        /// <summary>
        /// Writes the style border's style and color to the result only if the cell's own border on
        /// that side has no style.
        /// </summary>
        private static void SecondReadMore(ref TFlxOneBorder RankCodeKey, ref TFlxOneBorder MaxLines, TFlxOneBorder VersionMajor)
        {
            if (RankCodeKey.Style == TFlxBorderStyle.None)
            {
                MaxLines.Style = VersionMajor.Style;
                MaxLines.Color = VersionMajor.Color;
            }
        }

    }
}
