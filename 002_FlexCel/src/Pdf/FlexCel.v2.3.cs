/*
 * Works out character flags for a string once, when the string is built, and in the report
 * namespace models report bands as a tree of ModuleTable objects. Each band holds a cell range, an
 * optional ListReader data source and child bands in SharedSet, and links up to its master through
 * RootUsingScope. Lookups such as ParseTypeName, TestOneSecond and SetIndexerTest walk from a band
 * up to the root. Counts passed to GenerateMethod and GetReport add up in the band and are passed
 * on to its master's RectangleTool objects. Disposal spreads from a band to its data source,
 * column values, maps and child bands. NewExpr prepares a filtered or distinct VirtualDataTable
 * and tracks whether it owns that table.
 */
namespace FlexCel.Pdf {
    /// <summary>
    /// Keeps the original text together with flags from a single scan of its characters, so later
    /// checks don't scan it again.
    /// </summary>
    internal struct Shorthand {
        public readonly string MethodHasThis;
        public string FullName;
        public DbImage[] TransactionId;
        public DbImage[] IdleWaitTime;
        public MyTarget InnerPal;
        /// <summary>
        /// Calls Launchpad.TestExec only when some character set FHasAlloca; that call supplies
        /// FullName and both arrays. In every other case FullName is the text itself and both
        /// arrays are null.
        /// </summary>
        public Shorthand(string Text) {
            MethodHasThis = Text;
            InnerPal = GetCharFlags(Text);
            if ((InnerPal & MyTarget.FHasAlloca) != 0) {
                FullName = Launchpad.TestExec(Text, out TransactionId, out IdleWaitTime);
                return;
            }
            FullName = MethodHasThis;
            TransactionId = null;
            IdleWaitTime = null;
        }
        /// <summary>
        /// True when at least one character failed SortByBuilder.ActiveBuffer2 during the scan.
        /// </summary>
        public bool FullText {
            get {
                return (InnerPal & MyTarget.ItemsSource) != 0;
            }
        }
        public bool IsPolymorphic {
            get {
                return (InnerPal & MyTarget.FHasAlloca) != 0;
            }
        }
        /// <summary>
        /// Starts from ReadAsDateTime and ORs in ItemsSource and FHasAlloca, one character at a
        /// time. An empty string returns ReadAsDateTime unchanged.
        /// </summary>
        private static MyTarget GetCharFlags(string Text) {
            MyTarget Flags = MyTarget.ReadAsDateTime;
            for (int i = 0; i < Text.Length; i++) {
                if (!FlexCel.Core.SortByBuilder.ActiveBuffer2(Text[i])) {
                    Flags |= MyTarget.ItemsSource;
                }
                if (Launchpad.GetCriteria(Text[i])) {
                    Flags |= MyTarget.FHasAlloca;
                }
                // Bits are only ever added, so once the value equals Expressions the scan stops
                // and returns it without reading the remaining characters.
                if (Flags == MyTarget.Expressions) {
                    return Flags;
                }
            }
            return Flags;
        }
    }
}
namespace FlexCel.Report {
    /// <summary>
    /// A set of bands that the ModuleTable constructor adds itself to, and that GetParamProps
    /// removes bands from when they are disposed.
    /// </summary>
    internal class AddSeats : System.Collections.Generic.HashSet<ModuleTable> {
        internal static AddSeats AsUnmapKeys(FlexCelReport Report) {
            // The cast to object makes this a reference comparison, so any == operator defined on
            // FlexCelReport is not used.
            if ((object)Report == null) {
                return null;
            }
            return Report.NewIn20;
        }
        public AddSeats() {
        }
    }
    /// <summary>
    /// One report band. It holds its own and its original cell range, a data source, master and
    /// lookup bands, and its child bands. It sorts by range position.
    /// </summary>
    internal class ModuleTable : System.IComparable, ServiceFactory {
        private ListReader FDataSource;
        /// <summary>
        /// A skip counter for GetParamProps: while it is positive, each call lowers it by one and
        /// disposes nothing.
        /// </summary>
        internal int CryptoKeyStore;
        [FlexCel.Core.Thoroughfare]
        private ModuleTable FMasterBand;
        [FlexCel.Core.Thoroughfare]
        private ModuleTable FLookupBand;
        private BsonMinKey FDetailBands;
        private FlexCel.Core.TXlsCellRange FCellRange;
        private FlexCel.Core.TXlsCellRange FOriginalCellRange;
        private SeqEnumerator FBandType;
        private string FDataSourceName;
        private string FBandName;
        private bool FOptionFlag;
        internal MongoUser[] ColumnsDefault;
        internal AfterMapAction SampleDataPath;
        internal NuGetPack NextOther;
        internal bool Albatross;
        internal int Isrestrict;
        internal int InlineObjects;
        internal int Scope;
        internal int CheckedScope;
        internal int OptionSet;
        internal RectangleTool PrevInAEL;
        internal RectangleTool ProjectContent;
        internal bool CursorZoomPan;
        internal int JobGroup;
        internal bool EnumMember;
        [FlexCel.Core.Thoroughfare]
        internal ModuleTable BindName;
        internal bool Chunk;
        internal int Clustered;
        /// <summary>
        /// The band registers in BandList before its fields are set. FBandType is assigned before
        /// the ExpandFull check reads AllRules, so that order matters. The range is cloned twice,
        /// so FCellRange can be widened while FOriginalCellRange keeps the caller's bounds. A null
        /// range leaves both null.
        /// </summary>
        internal ModuleTable(AddSeats BandList, ListReader DataSource, ModuleTable MasterBand, ModuleTable LookupBand, FlexCel.Core.TXlsCellRange CellRange, string DataSourceName, SeqEnumerator BandType, bool OptionFlag, string BandName, bool ExpandFull) {
            if (BandList != null) {
                BandList.Add(this);
            }
            FDataSource = DataSource;
            FMasterBand = MasterBand;
            FLookupBand = LookupBand;
            FDetailBands = new BsonMinKey();
            FBandType = BandType;
            FDataSourceName = DataSourceName;
            FBandName = BandName;
            FOptionFlag = OptionFlag;
            if (CellRange != null) {
                FCellRange = (FlexCel.Core.TXlsCellRange)CellRange.Clone();
                FOriginalCellRange = (FlexCel.Core.TXlsCellRange)CellRange.Clone();
                if (ExpandFull) {
                    // For these two band types the working range is stretched to cover every row,
                    // from 1 to Max_Rows + 1.
                    if (AllRules == SeqEnumerator.Buckets || AllRules == SeqEnumerator.EqualityRole) {
                        FCellRange.Top = 1;
                        FCellRange.Bottom = FlexCel.Core.FlxConsts.Max_Rows + 1;
                    }
                    // For TempDir or the default band type the working range is stretched to cover
                    // every column instead.
                    if (AllRules == SeqEnumerator.TempDir || AllRules == default(SeqEnumerator)) {
                        FCellRange.Left = 1;
                        FCellRange.Right = FlexCel.Core.FlxConsts.Max_Columns + 1;
                        return;
                    }
                }
            } else {
                FOriginalCellRange = null;
                FCellRange = null;
            }
        }
        /// <summary>
        /// Uses the master band as the lookup band as well.
        /// </summary>
        internal ModuleTable(AddSeats BandList, ListReader DataSource, ModuleTable MasterBand, FlexCel.Core.TXlsCellRange CellRange, string DataSourceName, SeqEnumerator BandType, bool OptionFlag, string BandName, bool ExpandFull) : this(BandList, DataSource, MasterBand, MasterBand, CellRange, DataSourceName, BandType, OptionFlag, BandName, ExpandFull) {
        }
        internal ListReader Whatever {
            get {
                return FDataSource;
            }
            set {
                FDataSource = value;
            }
        }
        /// <summary>
        /// A band with no data source counts as 1.
        /// </summary>
        internal int UsingStatement {
            get {
                if (Whatever == null) {
                    return 1;
                }
                return Whatever.IndentBlocks;
            }
        }
        /// <summary>
        /// UsingStatement minus JobGroup, never below 1. For example, 5 and 2 give 3, and 5 and 7
        /// are clamped to 1.
        /// </summary>
        internal int ExpirationDate {
            get {
                int Result = UsingStatement - JobGroup;
                if (Result < 1) {
                    Result = 1;
                }
                return Result;
            }
        }
        /// <summary>
        /// For the data source's Counter8 node, finds bands whose DocumentSize equals the node's
        /// CaseLabelRole and sets RandomLock from that band's data source. When several bands
        /// match, the last one in the array wins.
        /// </summary>
        internal void TestElements(ModuleTable[] Bands) {
            if (Whatever != null && Whatever.Counter8 != null) {
                ExpressionNode Node = Whatever.Counter8;
                for (int i = 0; i < Bands.Length; i++) {
                    if (Bands[i] != null && Node.CaseLabelRole == Bands[i].DocumentSize) {
                        Node.RandomLock = TSinglePosFormat1.CreateMetaInfo(Bands[i].Whatever.EnumSignatures(), Node.NoAttributes);
                    }
                }
            }
        }
        /// <summary>
        /// Creates PrevInAEL on first use, based at Surface.Left plus Offset. The Offset given in
        /// later calls no longer changes that base.
        /// </summary>
        internal void GenericUri(int Count, int Start, int End, int Offset) {
            if (PrevInAEL == null) {
                PrevInAEL = new RectangleTool(Surface.Left + Offset);
            }
            PrevInAEL.DefineMethods(Start, End, Count);
        }
        /// <summary>
        /// Adds Count to this band's Isrestrict, then passes the same values to the master band's
        /// GenericUri, so the master's PrevInAEL collects what its detail bands report.
        /// </summary>
        internal void GenerateMethod(int Count, int Start, int End, int Offset) {
            Isrestrict += Count;
            if (RootUsingScope != null) {
                RootUsingScope.GenericUri(Count, Start, End, Offset);
            }
        }
        /// <summary>
        /// The row-side counterpart of GenericUri: ProjectContent is created on first use, based at
        /// Surface.Top plus Offset.
        /// </summary>
        internal void PerformPaste(int Count, int Start, int End, int Offset) {
            if (ProjectContent == null) {
                ProjectContent = new RectangleTool(Surface.Top + Offset);
            }
            ProjectContent.DefineMethods(Start, End, Count);
        }
        /// <summary>
        /// Adds Count to InlineObjects and passes the values to the master band's PerformPaste.
        /// </summary>
        internal void GetReport(int Count, int Start, int End, int Offset) {
            InlineObjects += Count;
            if (RootUsingScope != null) {
                RootUsingScope.PerformPaste(Count, Start, End, Offset);
            }
        }
        /// <summary>
        /// Always updates this band's own data source. With the default mode it stops there.
        /// Otherwise it calls NoReturnValue on each child's data source and then recurses. Steppers
        /// is turned into WriteRes for children, so only the band it was called on sees Steppers.
        /// </summary>
        internal void IsIndexValid(RunBuilder Mode) {
            if (Whatever != null) {
                Whatever.UpdateBehavior();
            }
            if (Mode == default(RunBuilder)) {
                return;
            }
            RunBuilder ChildMode = Mode;
            if (Mode == RunBuilder.Steppers) {
                ChildMode = RunBuilder.WriteRes;
            }
            for (int i = 0; i < SharedSet.VerifiedEmail; i++) {
                ListReader ChildData = SharedSet[i].Whatever;
                if (ChildData != null) {
                    ChildData.NoReturnValue();
                }
                SharedSet[i].IsIndexValid(ChildMode);
            }
        }
        /// <summary>
        /// Same walk as IsIndexValid, but it calls ValueFor on this band's data source and returns
        /// at once when there is none, leaving the children untouched. Children are handled through
        /// IsIndexValid, not through this method.
        /// </summary>
        internal void IsComment(RunBuilder Mode) {
            if (Whatever == null) {
                return;
            }
            Whatever.ValueFor();
            if (Mode == default(RunBuilder)) {
                return;
            }
            RunBuilder ChildMode = Mode;
            if (Mode == RunBuilder.Steppers) {
                ChildMode = RunBuilder.WriteRes;
            }
            for (int i = 0; i < SharedSet.VerifiedEmail; i++) {
                ListReader ChildData = SharedSet[i].Whatever;
                if (ChildData != null) {
                    ChildData.NoReturnValue();
                }
                SharedSet[i].IsIndexValid(ChildMode);
            }
        }
        /// <summary>
        /// A band with no data source reports true.
        /// </summary>
        internal bool ExpandMacro() {
            if (Whatever == null) {
                return true;
            }
            return Whatever.NameParameter();
        }
        /// <summary>
        /// Sets Albatross on this band and on every band below it, children last to first.
        /// </summary>
        internal void SetAnchor(bool Value) {
            Albatross = Value;
            if (SharedSet != null) {
                for (int i = SharedSet.VerifiedEmail - 1; i >= 0; i--) {
                    SharedSet[i].SetAnchor(Value);
                }
            }
        }
        internal FlexCel.Core.TXlsCellRange Surface {
            get {
                return FCellRange;
            }
        }
        internal FlexCel.Core.TXlsCellRange IsUnsafe {
            get {
                return FOriginalCellRange;
            }
        }
        internal ModuleTable RootUsingScope {
            get {
                return FMasterBand;
            }
            set {
                FMasterBand = value;
            }
        }
        internal ModuleTable CodeValue2 {
            get {
                return FLookupBand;
            }
            set {
                FLookupBand = value;
            }
        }
        internal BsonMinKey SharedSet {
            get {
                return FDetailBands;
            }
        }
        internal SeqEnumerator AllRules {
            get {
                return FBandType;
            }
            set {
                FBandType = value;
            }
        }
        internal bool Successors {
            get {
                return FOptionFlag;
            }
        }
        public string DocumentSize {
            get {
                return FBandName;
            }
            set {
                FBandName = value;
            }
        }
        public string Manifest {
            get {
                return FDataSourceName;
            }
            set {
                FDataSourceName = value;
            }
        }
        /// <summary>
        /// Orders by the current working ranges first. Only when those are equal does it compare
        /// the original ranges. Other must be a ModuleTable or the cast throws.
        /// </summary>
        public int CompareTo(object Other) {
            FlexCel.Core.TXlsCellRange OtherRange = ((ModuleTable)Other).Surface;
            int Result = CompareRanges(FCellRange, OtherRange);
            if (Result != 0) {
                return Result;
            }
            FlexCel.Core.TXlsCellRange OtherOriginalRange = ((ModuleTable)Other).IsUnsafe;
            return CompareRanges(FOriginalCellRange, OtherOriginalRange);
        }
        /// <summary>
        /// Left ascending, then Top ascending, then Right and Bottom descending. Among ranges that
        /// start at the same cell, the larger one sorts first: A1:C5 comes before A1:B5 because
        /// Right 3 is greater than 2.
        /// </summary>
        private static int CompareRanges(FlexCel.Core.TXlsCellRange Range1, FlexCel.Core.TXlsCellRange Range2) {
            if (Range1.Left < Range2.Left) {
                return -1;
            }
            if (Range1.Left > Range2.Left) {
                return 1;
            }
            if (Range1.Top < Range2.Top) {
                return -1;
            }
            if (Range1.Top > Range2.Top) {
                return 1;
            }
            if (Range1.Right > Range2.Right) {
                return -1;
            }
            if (Range1.Right < Range2.Right) {
                return 1;
            }
            if (Range1.Bottom > Range2.Bottom) {
                return -1;
            }
            if (Range1.Bottom < Range2.Bottom) {
                return 1;
            }
            return 0;
        }
        /// <summary>
        /// These four properties expose the edges of Surface (Top, Left, Bottom, Right) for
        /// ServiceFactory consumers such as TabGlyphRun.
        /// </summary>
        public int ExcludedDates {
            get {
                return Surface.Top;
            }
        }
        public int CurrentTokens {
            get {
                return Surface.Left;
            }
        }
        public int IsMono {
            get {
                return Surface.Bottom;
            }
        }
        public int ObjectsLoaded {
            get {
                return Surface.Right;
            }
        }
        /// <summary>
        /// Works like a reference count: a positive CryptoKeyStore absorbs one call. Otherwise the
        /// band leaves BandList and disposes itself and its children, passing the same list down.
        /// </summary>
        public void GetParamProps(AddSeats BandList) {
            if (CryptoKeyStore > 0) {
                CryptoKeyStore--;
                return;
            }
            if (BandList != null && BandList.Contains(this)) {
                BandList.Remove(this);
            }
            DoDispose(BandList, true);
        }
        /// <summary>
        /// Releases only this band's own resources; DisposeChildren is false, so child bands are
        /// not touched.
        /// </summary>
        public void PointInCanvas() {
            DoDispose(null, false);
        }
        /// <summary>
        /// Disposes the data source, each non-null column value, the map and the range list. With
        /// BandList null, each child gets PointInCanvas, which releases only that child's own
        /// resources. With a list, each child goes through GetParamProps and its skip counter.
        /// </summary>
        private void DoDispose(AddSeats BandList, bool DisposeChildren) {
            if (FDataSource != null) {
                FDataSource.Dispose();
            }
            if (ColumnsDefault != null) {
                foreach (MongoUser Column in ColumnsDefault) {
                    if (Column != null) {
                        Column.Dispose();
                    }
                }
            }
            if (SampleDataPath != null) {
                SampleDataPath.Dispose();
            }
            if (NextOther != null) {
                NextOther.Dispose();
            }
            if (DisposeChildren) {
                for (int i = 0; i < SharedSet.VerifiedEmail; i++) {
                    ModuleTable Child = SharedSet[i];
                    if (BandList == null) {
                        Child.PointInCanvas();
                    } else {
                        Child.GetParamProps(BandList);
                    }
                }
            }
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Adds up the extra columns taken by Chunk bands that are children of the master's
        /// BindName band and start left of Column. Each adds (Clustered minus 1) times its column
        /// count; Clustered 3 over 2 columns adds 4. Without a master or BindName the result is 0.
        /// </summary>
        internal int HandleError(int Column) {
            if (RootUsingScope == null) {
                return 0;
            }
            if (RootUsingScope.BindName == null) {
                return 0;
            }
            int Result = 0;
            BsonMinKey Bands = RootUsingScope.BindName.SharedSet;
            for (int i = 0; i < Bands.VerifiedEmail; i++) {
                if (Bands[i].Chunk && Bands[i].CurrentTokens < Column) {
                    int Count = Bands[i].Clustered;
                    if (Count > 0) {
                        Count--;
                    }
                    Result += Count * Bands[i].Surface.ColCount;
                }
            }
            return Result;
        }
        /// <summary>
        /// The same column sum as HandleError, but over this band's own children.
        /// </summary>
        internal int ReadAsDecimal(int Column) {
            int Result = 0;
            for (int i = 0; i < SharedSet.VerifiedEmail; i++) {
                if (SharedSet[i].Chunk && SharedSet[i].CurrentTokens < Column) {
                    int Count = SharedSet[i].Clustered;
                    if (Count > 0) {
                        Count--;
                    }
                    Result += Count * SharedSet[i].Surface.ColCount;
                }
            }
            return Result;
        }
        /// <summary>
        /// The row version: it adds the full Clustered value, with no minus one, for each Chunk
        /// band of the master's BindName that starts above Row.
        /// </summary>
        internal int NextOne(int Row) {
            if (RootUsingScope == null) {
                return 0;
            }
            if (RootUsingScope.BindName == null) {
                return 0;
            }
            int Result = 0;
            BsonMinKey Bands = RootUsingScope.BindName.SharedSet;
            for (int i = 0; i < Bands.VerifiedEmail; i++) {
                if (Bands[i].Chunk && Bands[i].ExcludedDates < Row) {
                    Result += Bands[i].Clustered;
                }
            }
            return Result;
        }
        /// <summary>
        /// Depth-first search that returns true as soon as this band or any band below it has a
        /// BindName.
        /// </summary>
        internal bool RemoveUnary() {
            if (BindName != null) {
                return true;
            }
            for (int i = 0; i < SharedSet.VerifiedEmail; i++) {
                if (SharedSet[i].RemoveUnary()) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True only when every band from this one up to the root either has no data source or has
        /// Underscores equal to 0.
        /// </summary>
        internal bool TestOneSecond() {
            for (ModuleTable Band = this; Band != null; Band = Band.RootUsingScope) {
                if (Band.Whatever != null && Band.Whatever.Underscores != 0) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// True only when, at each band up to the root that has a data source, Underscores equals
        /// UsingStatement minus 1. For example, IndentBlocks 4 requires Underscores 3.
        /// </summary>
        internal bool SetIndexerTest() {
            for (ModuleTable Band = this; Band != null; Band = Band.RootUsingScope) {
                if (Band.Whatever != null && Band.Whatever.Underscores != Band.UsingStatement - 1) {
                    return false;
                }
            }
            return true;
        }
    }
    /// <summary>
    /// Orders by Top and then by Left, so items sort row by row and left to right within a row.
    /// </summary>
    internal class TabGlyphRun : System.Collections.Generic.IComparer<ServiceFactory> {
        public int Compare(ServiceFactory x, ServiceFactory y) {
            if (x.ExcludedDates != y.ExcludedDates) {
                return x.ExcludedDates.CompareTo(y.ExcludedDates);
            }
            return x.CurrentTokens.CompareTo(y.CurrentTokens);
        }
        public TabGlyphRun() {
        }
    }
    /// <summary>
    /// Holds a hyperlink, a cell range, three cell values and an integer tag. Only the three values
    /// are disposed.
    /// </summary>
    internal class StateRange : System.IDisposable {
        private readonly FlexCel.Core.THyperLink FHyperLink;
        private readonly FlexCel.Core.TXlsCellRange FCellRange;
        internal readonly TOneCellValue Macro;
        internal readonly TOneCellValue LoadFrom;
        internal readonly TOneCellValue ScopedCode;
        internal readonly int ThisParam;
        private bool FDisposed;
        internal StateRange(FlexCel.Core.THyperLink HyperLink, FlexCel.Core.TXlsCellRange CellRange, TOneCellValue Value1, TOneCellValue Value2, TOneCellValue Value3, int Tag) {
            FHyperLink = HyperLink;
            FCellRange = CellRange;
            Macro = Value1;
            LoadFrom = Value2;
            ScopedCode = Value3;
            ThisParam = Tag;
        }
        /// <summary>
        /// Returns a clone, so callers can change the hyperlink without affecting the stored one.
        /// </summary>
        internal FlexCel.Core.THyperLink FindUser() {
            if (FHyperLink == null) {
                return null;
            }
            return (FlexCel.Core.THyperLink)FHyperLink.Clone();
        }
        /// <summary>
        /// Passes the range's top-left corner, moved by the given row and column offsets, to
        /// TXlsCellRange.Offset. A range at top 2, left 3 with offsets 5 and 1 passes 7 and 4.
        /// </summary>
        internal FlexCel.Core.TXlsCellRange InOrder(int RowOffset, int ColOffset) {
            return FCellRange.Offset(FCellRange.Top + RowOffset, FCellRange.Left + ColOffset);
        }
        /// <summary>
        /// FDisposed makes repeated calls do nothing. The hyperlink and the range are never
        /// disposed here.
        /// </summary>
        protected virtual void Dispose(bool Disposing) {
            if (!FDisposed) {
                if (Disposing) {
                    if (Macro != null) {
                        Macro.Dispose();
                    }
                    if (LoadFrom != null) {
                        LoadFrom.Dispose();
                    }
                    if (ScopedCode != null) {
                        ScopedCode.Dispose();
                    }
                }
                FDisposed = true;
            }
        }
        public void Dispose() {
            Dispose(true);
        }
    }
    /// <summary>
    /// A list of StateRange entries that disposes each entry when it is disposed itself.
    /// </summary>
    internal class NuGetPack : System.IDisposable {
        private bool FDisposed;
        /// <summary>
        /// Wraps the arguments in a new StateRange and adds it; entries are never merged or
        /// removed.
        /// </summary>
        internal void IsNotHidden(FlexCel.Core.THyperLink HyperLink, FlexCel.Core.TXlsCellRange CellRange, TOneCellValue Value1, TOneCellValue Value2, TOneCellValue Value3, int Tag) {
            FItems.Add(new StateRange(HyperLink, CellRange, Value1, Value2, Value3, Tag));
        }
        internal int CustomErrors {
            get {
                return FItems.Count;
            }
        }
        internal StateRange this[int Index] {
            get {
                return FItems[Index];
            }
        }
        protected virtual void Dispose(bool Disposing) {
            if (!FDisposed) {
                if (Disposing) {
                    for (int i = 0; i < FItems.Count; i++) {
                        if (FItems[i] != null) {
                            FItems[i].Dispose();
                        }
                    }
                }
                FDisposed = true;
            }
        }
        public void Dispose() {
            Dispose(true);
        }
        /// <summary>
        /// The field initializer runs before any constructor body, so the list exists from the
        /// moment the object is created.
        /// </summary>
        private System.Collections.Generic.List<StateRange> FItems = new System.Collections.Generic.List<StateRange>();
        public NuGetPack() {
        }
    }
    /// <summary>
    /// Maps rich strings to cell values. Dispose releases each value that implements IDisposable,
    /// but leaves the entries in the dictionary.
    /// </summary>
    internal class AfterMapAction : System.Collections.Generic.Dictionary<FlexCel.Core.TRichString, TOneCellValue>, System.IDisposable {
        public void Dispose() {
            using (System.Collections.Generic.Dictionary<FlexCel.Core.TRichString, TOneCellValue>.Enumerator Enumerator = base.GetEnumerator()) {
                while (Enumerator.MoveNext()) {
                    // Casting to object first lets the as test work whatever the static value type
                    // is; values that are not disposable are skipped.
                    System.IDisposable Item = (object)Enumerator.Current.Value as System.IDisposable;
                    if (Item != null) {
                        Item.Dispose();
                    }
                }
            }
            System.GC.SuppressFinalize(this);
        }
        public AfterMapAction() {
        }
    }
    /// <summary>
    /// Collects master-detail links for a relation, with at most one link for each child field
    /// name.
    /// </summary>
    internal class Protects : System.Collections.Generic.List<TMasterDetailLink> {
        public void HasInterfaces(VirtualDataTableState ParentState, TRelation Relation) {
            int[] ParentColumns = Relation.ParentColumns;
            int[] ChildColumns = Relation.ChildColumns;
            // When both column arrays are null, a single link with column 0 and no child field
            // name is added.
            if (ParentColumns == null && ChildColumns == null) {
                base.Add(new TMasterDetailLink(ParentState, 0, null));
                return;
            }
            // Arrays of different lengths add nothing and raise no error.
            if (ParentColumns.Length != ChildColumns.Length) {
                return;
            }
            for (int i = 0; i < ParentColumns.Length; i++) {
                string ChildField = Relation.ChildTable.GetColumnName(ChildColumns[i]);
                // Names are compared ignoring case under the current culture. For example, if
                // child columns are named Id and ID, only the first one gets a link.
                if (!ContainsChildField(ChildField)) {
                    base.Add(new TMasterDetailLink(ParentState, ParentColumns[i], ChildField));
                }
            }
        }
        private bool ContainsChildField(string FieldName) {
            for (int i = 0; i < base.Count; i++) {
                if (string.Equals(base[i].ChildFieldName, FieldName, System.StringComparison.CurrentCultureIgnoreCase)) {
                    return true;
                }
            }
            return false;
        }
        public Protects() {
        }
    }
    /// <summary>
    /// Describes a report data source: a table that may be filtered, a display name, and whether
    /// this object owns the table and must dispose it.
    /// </summary>
    internal class NewExpr {
        private VirtualDataTable FTable;
        private string FName;
        private bool FOwnsTable;
        private bool FOption;
        private DummyTool FSettings;
        /// <summary>
        /// ApplyFilter runs first and may replace Table and set OwnsTable. The stored name is
        /// DistinctName only when a distinct filter was applied.
        /// </summary>
        internal NewExpr(string TableName, VirtualDataTable Table, string Filter, string Name, string DistinctName, bool OwnsTable, bool Option, DummyTool Settings) {
            bool IsDistinct;
            ApplyFilter(ref Table, Filter, ref OwnsTable, TableName, out IsDistinct);
            FTable = Table;
            FName = IsDistinct ? DistinctName : Name;
            FOwnsTable = OwnsTable;
            FOption = Option;
            FSettings = Settings;
        }
        /// <summary>
        /// Looks the table up by name through the band chain, falling back to FTable, and wraps it
        /// in a new ListReader named FName.
        /// </summary>
        internal ListReader CheckCondition(ModuleTable Band, LeafFieldList Fields1, LeafFieldList Fields2) {
            VirtualDataTable Table = ParseTypeName(Band, AnotherInt, FTable);
            return new ListReader(Table.TableName, Table, Fields1, Fields2, Band, FName, FSettings);
        }
        /// <summary>
        /// Walks from the band up to the root. The first data source whose EndUpdate returns a
        /// table wins; if none does, DefaultTable is returned.
        /// </summary>
        internal static VirtualDataTable ParseTypeName(ModuleTable Band, string TableName, VirtualDataTable DefaultTable) {
            for (ModuleTable Current = Band; Current != null; Current = Current.RootUsingScope) {
                if (Current.Whatever != null) {
                    VirtualDataTable Found = Current.Whatever.EndUpdate(TableName, DefaultTable);
                    if (Found != null) {
                        return Found;
                    }
                }
            }
            return DefaultTable;
        }
        internal string AddedItems {
            get {
                return FName;
            }
        }
        public string AnotherInt {
            get {
                return FTable.TableName;
            }
        }
        public VirtualDataTable Printer {
            get {
                return FTable;
            }
            set {
                FTable = value;
            }
        }
        /// <summary>
        /// Whenever the table is replaced, the old one is disposed only if it was owned, and the
        /// new table is always owned. An empty filter only renames the table, and only when its
        /// name differs from TableName.
        /// </summary>
        private static void ApplyFilter(ref VirtualDataTable Table, string Filter, ref bool OwnsTable, string TableName, out bool IsDistinct) {
            IsDistinct = false;
            if (Filter != null) {
                Filter = Filter.Trim();
            }
            int ParenPos;
            VirtualDataTable Filtered;
            if (string.IsNullOrEmpty(Filter)) {
                if (Table.TableName != TableName) {
                    VirtualDataTable Renamed = Table.FilterData(TableName, null);
                    if (Table != null & OwnsTable) {
                        Table.Dispose();
                    }
                    Table = Renamed;
                    OwnsTable = true;
                }
                return;
            }
            ParenPos = Filter.IndexOf(ReportTag.StrOpenParen);
            // The text before the first open parenthesis must be at least three characters before
            // the trim and must match the Distinct tag, ignoring case; otherwise the whole filter
            // goes to FilterData.
            if (ParenPos > 2 && string.Equals(Filter.Substring(0, ParenPos).Trim(), ReportTag.ConfigTag(ConfigTagEnum.Distinct), System.StringComparison.OrdinalIgnoreCase)) {
                // A distinct filter must end with the close parenthesis, or an invalid-filter
                // error is raised.
                if (Filter[Filter.Length - 1] != ReportTag.StrCloseParen) {
                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidFilterParen, new object[]{
                        Filter
                    });
                }
                // Takes the text between the first open parenthesis and the last character. For a
                // filter 14 characters long whose open parenthesis is at index 8, that is
                // Substring(9, 4).
                VirtualDataTable Distinct = Table.GetDistinct(TableName, GetDistinctColumns(Table, Filter.Substring(ParenPos + 1, Filter.Length - ParenPos - 2)));
                if (Table != null & OwnsTable) {
                    Table.Dispose();
                }
                Table = Distinct;
                OwnsTable = true;
                IsDistinct = true;
                return;
            }
            Filtered = Table.FilterData(TableName, Filter);
            if (Table != null & OwnsTable) {
                Table.Dispose();
            }
            Table = Filtered;
            OwnsTable = true;
        }
        /// <summary>
        /// Turns a delimited list of column names into column indexes. Blank input raises an error,
        /// and so does any trimmed name that GetColumn cannot find; that error carries the name and
        /// the table name.
        /// </summary>
        private static int[] GetDistinctColumns(VirtualDataTable Table, string Params) {
            if (Params.Trim().Length == 0) {
                FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrInvalidDistinctParams, new object[0]);
            }
            int Pos = 0;
            int DelimCount = 0;
            // First counts the delimiters, so the result array can be sized at that count plus
            // one.
            do {
                Pos = Params.IndexOf(ReportTag.ParamDelim, Pos);
                if (Pos > 0) {
                    DelimCount++;
                    Pos++;
                }
            } while (Pos > 0);
            Pos = 0;
            int Start = 0;
            int[] Result = new int[DelimCount + 1];
            // Each pass reads the name before the next delimiter, then moves Start just past it.
            for (int i = 0; i < DelimCount; i++) {
                Pos = Params.IndexOf(ReportTag.ParamDelim, Start);
                Result[i] = Table.GetColumn(Params.Substring(Start, Pos - Start).Trim());
                if (Result[i] < 0) {
                    FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrColumNotFound, new object[]{
                        Params.Substring(Start, Pos - Start).Trim(),        Table.TableName
                    });
                }
                if (i < DelimCount) {
                    Start = Pos + 1;
                }
            }
            // The text after the last delimiter is the final name; with no delimiters it is the
            // whole string.
            Result[DelimCount] = Table.GetColumn(Params.Substring(Start).Trim());
            if (Result[DelimCount] < 0) {
                FlexCel.Core.FlxMessages.ThrowException(FlexCel.Core.FlxErr.ErrColumNotFound, new object[]{
                    Params.Substring(Start).Trim(),        Table.TableName
                });
            }
            return Result;
        }
        /// <summary>
        /// Disposes the table only when this object owns it, but drops the reference in every case.
        /// </summary>
        public void EnsureChars() {
            if (FTable != null && FOwnsTable) {
                FTable.Dispose();
            }
            FTable = null;
        }
        public bool SiteUrl {
            get {
                return FOption;
            }
        }
        /// <summary>
        /// Reports whether the table was created here by filtering or was handed over as owned.
        /// </summary>
        public bool TokenValidator {
            get {
                return FOwnsTable;
            }
        }
    }
}
