/*
 * Keeps a tree of report ranges and the data tables they read. Each MethodSpec node has a parent
 * (EqualValidator), a child map (NextTableName), a data source (InStandbyMode) and two copies of
 * its cell range, one of which may be widened to whole rows or columns. Nodes add themselves to a
 * MapObservable set and release their resources recursively, honoring a per-node pending-release
 * counter. TargetWithISet wraps a VirtualDataTable after applying a filter or distinct selection
 * and tracks whether it owns that table. ReplyMessage keeps those wrappers by case-insensitive
 * name and disposes owned ones when they are dropped.
 */
using System.Collections.Generic; 
using System; 
using System.Data; 
 
namespace FlexCel.Report 
{ 
    /// <summary>
    /// Set of live nodes. GreaterThan removes a node from it when the node is really released.
    /// </summary>
    internal class MapObservable : HashSet<MethodSpec> 
    { 
        /// <summary>
        /// Returns null for a null report instead of throwing.
        /// </summary>
        internal static MapObservable GetDouble(FlexCelReport DelegateToken) 
        { 
            if (DelegateToken == null) return null; 
 
            return DelegateToken.AutoLoggerName; 
        }  
    } 
 
    internal class MethodSpec : IComparable, AddressOp 
    { 
        /// <summary>
        /// Data source of this node, exposed as InStandbyMode and disposed by BuildCtor.
        /// </summary>
        SqlBlobStorage MutexName; 
        /// <summary>
        /// Number of GreaterThan calls absorbed before the node really releases; each absorbed call
        /// decrements it.
        /// </summary>
        internal int UNCHECKED; 
        [CastEnumerator] MethodSpec CurrentResults; 
        [CastEnumerator] MethodSpec NoLock; 
        APersistentMap FlagOverride; 
        /// <summary>
        /// Range used for addresses and ordering; the constructor may widen it to whole rows or
        /// columns.
        /// </summary>
        TXlsCellRange Edges; 
        /// <summary>
        /// Unwidened copy of the constructor range, used as the tie-breaker in CompareTo.
        /// </summary>
        TXlsCellRange IgnoredObject; 
        FakeEndpoint Serializer; 
        string HueDelta; 
        string OriginalAsset; 
        bool BuffPosition; 
        internal HttpFile[] Secondary; 
        internal XmlBamlElement Gen2ItemsCount; 
        internal FakeInputModel ExactArity; 
        internal bool DefaultCodecs; 
        internal int ResetContent; 
        internal int Quality; 
        internal int TempDirectory; 
        internal int MainBox; 
        internal int TheMedia; 
        internal LocalMinima OriginalEnd; 
        internal LocalMinima UNSAFE; 
        internal bool MemoizedStats; 
        internal int CurrentMethod; 
        internal bool HeaderProperty; 
        [CastEnumerator] internal MethodSpec PRIME1; 
        internal bool Multiline; 
        internal int TraceLevel; 
 
        internal MethodSpec(MapObservable IsDisplayClass, SqlBlobStorage LinkMetaData, MethodSpec NotIncluded, MethodSpec VisitorPlugins, TXlsCellRange Synthesized, string MaxValueCount, FakeEndpoint IsOver9000, bool GuidProperty, string PreviousLevel, bool HttpForbidden) 
        { 
            // A null set skips registration.
            if (IsDisplayClass != null) 
                IsDisplayClass.Add(this); 
            MutexName = LinkMetaData; 
            CurrentResults = NotIncluded; 
            NoLock = VisitorPlugins; 
            FlagOverride = new APersistentMap(); 
            Serializer = IsOver9000; 
            HueDelta = MaxValueCount; 
            OriginalAsset = PreviousLevel; 
            BuffPosition = GuidProperty; 
 
            if (Synthesized != null) 
            { 
                // Two separate clones are needed so that widening Edges leaves IgnoredObject at
                // the original range.
                Edges = (TXlsCellRange)Synthesized.Clone(); 
                IgnoredObject = (TXlsCellRange)Synthesized.Clone(); 
 
                if (HttpForbidden) 
                { 
                    // ExcludePaths reads Serializer, which is assigned above, so the widening
                    // depends on that order. TheSource and EvalComplete span rows 1 to Max_Rows+1,
                    // and OptionTypeRole and None span all columns the same way.
                    if (ExcludePaths == FakeEndpoint.TheSource || ExcludePaths == FakeEndpoint.EvalComplete) 
                    { 
                        Edges.Top = 1; Edges.Bottom = FlxConsts.Max_Rows + 1; 
                    } 
                    if (ExcludePaths == FakeEndpoint.OptionTypeRole || ExcludePaths == FakeEndpoint.None) 
                    { 
                        Edges.Left = 1; Edges.Right = FlxConsts.Max_Columns + 1; 
                    } 
                } 
            } 
            else 
            { 
                IgnoredObject = null; 
                Edges = null; 
            } 
        } 
 
        /// <summary>
        /// Passes the same node as both the parent and NoLock.
        /// </summary>
        internal MethodSpec(MapObservable YieldToken, SqlBlobStorage HasConstant, MethodSpec InsertMode, TXlsCellRange ErrorPrinter, string BoolValue, FakeEndpoint DetailKey, bool AcceptCharset, string AddressLine1, bool MoveLayerDown) 
            :this(YieldToken, HasConstant, InsertMode, InsertMode, ErrorPrinter, BoolValue, DetailKey, AcceptCharset, AddressLine1, MoveLayerDown) { } 
 
        internal SqlBlobStorage InStandbyMode 
        {  
            get { return MutexName; }  
            set { MutexName = value; } 
        } 
 
        internal int Snapshot 
        { get { if (InStandbyMode == null)  return 1; return InStandbyMode.RegexType; } } 
        internal int WatermarkColor 
        { get { int LengthType = Snapshot - CurrentMethod; if (LengthType < 1) LengthType = 1;  return LengthType; } } 
 
        /// <summary>
        /// For each array entry whose InternalHttpIp equals the scores' Improved value,
        /// CompletedEvent is recomputed from that entry's data source, which must exist. If several
        /// entries match, the last one wins.
        /// </summary>
        internal void WarningEnable(MethodSpec[] BestFriend) 
        { 
            if (InStandbyMode != null && InStandbyMode.Scores != null) 
            { 
                MouseHover ShadowText = InStandbyMode.Scores; 
 
                for (int ContextName = 0; ContextName < BestFriend.Length; ContextName++) 
                    if (BestFriend[ContextName] != null && ShadowText.Improved == BestFriend[ContextName].InternalHttpIp) 
                        ShadowText.CompletedEvent = SquaresBrush.MixinWithArgs(BestFriend[ContextName].InStandbyMode.Inclusive(), ShadowText.ResolveCache); 
            } 
        } 
 
        internal void CreateStepper(int HasImage, int JoinVariable, int HasOperators, int Prepend) 
        { 
            // Created lazily on the first call from this node's left column plus the offset, so
            // AllVariables must be set by then. Later calls reuse it and ignore the offset.
            if (OriginalEnd == null) 
                OriginalEnd = new LocalMinima(AllVariables.Left + Prepend); 
            OriginalEnd.GetNativeCode(JoinVariable, HasOperators, HasImage); 
        } 
 
        internal void CreateRuns(int ValueAsInt, int TimeMinutes, int LockOwners, int LineHeight) 
        { 
            // Adds to this node's total and forwards only to the parent's CreateStepper, which
            // does not pass it on further up.
            ResetContent += ValueAsInt; 
            if (EqualValidator != null) EqualValidator.CreateStepper(ValueAsInt, TimeMinutes, LockOwners, LineHeight); 
        } 
 
        internal void RemoveItemsAt(int HasChildNodes, int Height, int CommandNames, int GrandChildInt) 
        { 
            // Same lazy creation as CreateStepper, but keyed on the top row plus the offset.
            if (UNSAFE == null) 
                UNSAFE = new LocalMinima(AllVariables.Top + GrandChildInt); 
            UNSAFE.GetNativeCode(Height, CommandNames, HasChildNodes); 
        } 
 
        internal void ResetContext(int PropertyList, int SubNarf, int IndentCaseBody, int IsAcquired) 
        { 
            // Row counterpart of CreateRuns: adds to Quality and forwards to the parent's
            // RemoveItemsAt only.
            Quality += PropertyList; 
            if (EqualValidator != null) EqualValidator.RemoveItemsAt(PropertyList, SubNarf, IndentCaseBody, IsAcquired); 
        } 
 
        internal void GetCtorTypes(SimpleType Routes) 
        { 
            // The node's own source gets AssertHasFile, and each child's source gets TestMapDouble
            // before recursing. ShowEndOfLine is passed down as BadUri, so only the starting node
            // sees ShowEndOfLine.
            if (InStandbyMode != null) InStandbyMode.AssertHasFile(); 
 
            if (Routes == SimpleType.None) return; 
 
            SimpleType SnakeCaseKey = Routes; 
            if (Routes == SimpleType.ShowEndOfLine) SnakeCaseKey = SimpleType.BadUri; 
 
            for (int HasChildNodes = 0; HasChildNodes < NextTableName.Endpoints; HasChildNodes++) 
            { 
                SqlBlobStorage MapName = NextTableName[HasChildNodes].InStandbyMode; 
                if (MapName != null)  
                    MapName.TestMapDouble(); 
                NextTableName[HasChildNodes].GetCtorTypes(SnakeCaseKey); 
            } 
        } 
 
        /// <summary>
        /// Unlike GetCtorTypes, this stops at once when there is no data source and calls
        /// ListAllAsync on its own source. It still recurses into the children through
        /// GetCtorTypes.
        /// </summary>
        internal void QuitClicked(SimpleType CommandType) 
        { 
            if (InStandbyMode == null) return; 
            InStandbyMode.ListAllAsync(); 
 
            if (CommandType == SimpleType.None) return; 
 
            SimpleType SnakeCaseKey = CommandType; 
            if (CommandType == SimpleType.ShowEndOfLine) SnakeCaseKey = SimpleType.BadUri; 
 
            for (int HasChildNodes = 0; HasChildNodes < NextTableName.Endpoints; HasChildNodes++) 
            { 
                SqlBlobStorage MapName = NextTableName[HasChildNodes].InStandbyMode; 
                if (MapName != null)  
                    MapName.TestMapDouble(); 
 
                NextTableName[HasChildNodes].GetCtorTypes(SnakeCaseKey); 
            } 
        } 
 
        /// <summary>
        /// A node without a data source never blocks; otherwise the source's SetFullName decides.
        /// </summary>
        internal bool PostEvents() 
        { 
            if (InStandbyMode == null) 
                return true; 
 
            return InStandbyMode.SetFullName(); 
        } 
 
        internal void AtomDollar4(bool TestRegister) 
        { 
            DefaultCodecs = TestRegister; 
            if (NextTableName != null) 
            { 
                // Sets the flag on the whole subtree, visiting children from last to first.
                for (int ContextName = NextTableName.Endpoints - 1; ContextName >= 0; ContextName--) 
                    NextTableName[ContextName].AtomDollar4(TestRegister); 
            } 
        } 
 
        internal TXlsCellRange AllVariables 
        { 
            get { return Edges; } 
        } 
        internal TXlsCellRange SpriteImage 
        { 
            get { return IgnoredObject; } 
        } 
 
        internal MethodSpec EqualValidator 
        { 
            get { return CurrentResults; }  
            set { CurrentResults = value; } 
        } 
 
        internal MethodSpec ReservedSeats 
        { 
            get { return NoLock; }  
            set { NoLock = value; } 
        } 
        internal APersistentMap NextTableName 
        { 
            get { return FlagOverride; } 
        } 
 
        internal FakeEndpoint ExcludePaths 
        { 
            get { return Serializer; } 
            set { Serializer = value; } 
        } 
 
        internal bool PaddingRight 
        { 
            get { return BuffPosition; } 
        } 
 
        public string InternalHttpIp 
        { 
            get { return OriginalAsset; } 
            set { OriginalAsset = value; } 
        } 
        public string AllEvents1 
        { 
            get { return HueDelta; } 
            set { HueDelta = value; } 
        } 
 
        #region IComparable Members 
        /// <summary>
        /// Orders by the possibly widened range first and breaks ties with the original one. The
        /// argument must be a MethodSpec, and both nodes need both ranges set.
        /// </summary>
        public int CompareTo(object ZipFileName) 
        { 
            TXlsCellRange CurrentCount = ((MethodSpec)ZipFileName).AllVariables; 
            int TransformBody = CompareCellRanges(this.Edges, CurrentCount); 
            if (TransformBody != 0) return TransformBody; 
            TXlsCellRange EndIndex = ((MethodSpec)ZipFileName).SpriteImage; 
            return CompareCellRanges(this.IgnoredObject, EndIndex); 
        } 
 
        /// <summary>
        /// Left and top ascend while right and bottom descend, so of two ranges that start at the
        /// same cell the larger sorts first. For example, A1:C3 comes before A1:B2 because its
        /// right edge 3 exceeds 2.
        /// </summary>
        private static int CompareCellRanges(TXlsCellRange TextForeground, TXlsCellRange HttpsRequired) 
        { 
            if (TextForeground.Left < HttpsRequired.Left) return -1; 
            if (TextForeground.Left > HttpsRequired.Left) return 1; 
            if (TextForeground.Top < HttpsRequired.Top) return -1; 
            if (TextForeground.Top > HttpsRequired.Top) return 1; 
            if (TextForeground.Right > HttpsRequired.Right) return -1; 
            if (TextForeground.Right < HttpsRequired.Right) return 1; 
            if (TextForeground.Bottom > HttpsRequired.Bottom) return -1; 
            if (TextForeground.Bottom < HttpsRequired.Bottom) return 1; 
            return 0; 
        } 
        #endregion 
 
        #region AddressOp Members 
 
        /// <summary>
        /// The address members report the possibly widened range.
        /// </summary>
        public int CommandText  { get { return AllVariables.Top; } } 
        public int Quotes { get { return AllVariables.Left; } } 
        public int BirthDateRaw { get { return AllVariables.Bottom; }} 
        public int IsNotId { get { return AllVariables.Right; } } 
        #endregion 
 
        /// <summary>
        /// Reference-counted release: while UNCHECKED is positive, each call only decrements it.
        /// Otherwise the node leaves the set and releases itself, and its children go through this
        /// same method, so each child's own counter applies.
        /// </summary>
        public void GreaterThan(MapObservable RangeStop) 
        { 
            if (UNCHECKED > 0) 
            { 
                UNCHECKED--; return; 
            } 
            if (RangeStop != null) 
            { 
                if (RangeStop.Contains(this)) RangeStop.Remove(this); 
            } 
            BuildCtor(RangeStop, true); 
        } 
 
        /// <summary>
        /// Releases only this node's resources; the subtree and the set are left untouched.
        /// </summary>
        public void CreateAssembly() 
        { 
            BuildCtor(null, false); 
        } 
 
        /// <summary>
        /// Disposes the data source, each non-null HttpFile and the two optional resources. When
        /// Distance is set it recurses into the children, and it ignores their counters when no set
        /// is given.
        /// </summary>
        private void BuildCtor(MapObservable CountyName, bool Distance) 
        { 
            if (MutexName != null) MutexName.Dispose(); 
            if (Secondary != null) 
            { 
                foreach (HttpFile GroupCount in Secondary) 
                { 
                    if (GroupCount != null) 
                        GroupCount.Dispose(); 
                } 
            } 
            if (Gen2ItemsCount != null) Gen2ItemsCount.Dispose(); 
            if (ExactArity != null) ExactArity.Dispose(); 
 
            if (Distance) 
            { 
                for (int HasChildNodes = 0; HasChildNodes < NextTableName.Endpoints; HasChildNodes++) 
                { 
                    MethodSpec GrandChildInt = NextTableName[HasChildNodes]; 
                    if (CountyName == null) 
                        GrandChildInt.BuildCtor(null, true); 
                    else 
                        GrandChildInt.GreaterThan(CountyName); 
                } 
            } 
            GC.SuppressFinalize(this); 
        } 
 
        /// <summary>
        /// Looks at the children of the parent's PRIME1 node. Each Multiline child that starts left
        /// of the given column adds (TraceLevel - 1, floored at 0) times its column count; for
        /// example, TraceLevel 3 and 2 columns add 4. Returns 0 without a parent or without PRIME1.
        /// </summary>
        internal int FindEntity(int Projections) 
        { 
            if (EqualValidator == null) return 0; 
            if (EqualValidator.PRIME1 == null) return 0; 
 
            int ParentMethod = 0; 
            APersistentMap InsertCommaIndent = EqualValidator.PRIME1.NextTableName; 
            for (int HasChildNodes = 0; HasChildNodes < InsertCommaIndent.Endpoints; HasChildNodes++) 
            { 
                if (InsertCommaIndent[HasChildNodes].Multiline && InsertCommaIndent[HasChildNodes].Quotes < Projections) 
                { 
                    int GetMaxInt = InsertCommaIndent[HasChildNodes].TraceLevel; 
                    if (GetMaxInt > 0) GetMaxInt--; 
                    ParentMethod += GetMaxInt * InsertCommaIndent[HasChildNodes].AllVariables.ColCount; 
                } 
            } 
            return ParentMethod; 
        } 
        /// <summary>
        /// Same sum as FindEntity, taken over this node's own children.
        /// </summary>
        internal int GetGcStats(int FirstChild) 
        { 
            int ParentMethod = 0; 
            for (int HasChildNodes = 0; HasChildNodes < NextTableName.Endpoints; HasChildNodes++) 
            { 
                if (NextTableName[HasChildNodes].Multiline && NextTableName[HasChildNodes].Quotes < FirstChild) 
                { 
                    int GetMaxInt = NextTableName[HasChildNodes].TraceLevel; 
                    if (GetMaxInt > 0) GetMaxInt--; 
                    ParentMethod += GetMaxInt * NextTableName[HasChildNodes].AllVariables.ColCount; 
                } 
            } 
            return ParentMethod; 
        } 
        /// <summary>
        /// Sums the TraceLevel of the parent's PRIME1 children that are Multiline and start above
        /// the given row, with no minus-one adjustment.
        /// </summary>
        internal int EndOfLine5(int ScrolledWindow) 
        { 
            if (EqualValidator == null) return 0; 
            if (EqualValidator.PRIME1 == null) return 0; 
 
            int ParentMethod = 0; 
            APersistentMap InsertCommaIndent = EqualValidator.PRIME1.NextTableName; 
            for (int HasChildNodes = 0; HasChildNodes < InsertCommaIndent.Endpoints; HasChildNodes++) 
            { 
                if (InsertCommaIndent[HasChildNodes].Multiline && InsertCommaIndent[HasChildNodes].CommandText < ScrolledWindow) 
                    ParentMethod += InsertCommaIndent[HasChildNodes].TraceLevel; 
            } 
            return ParentMethod; 
        } 
 
        /// <summary>
        /// Depth-first test: true if this node or any descendant has PRIME1 set.
        /// </summary>
        internal bool ToProper() 
        { 
            if (PRIME1 != null) return true; 
            for (int HasChildNodes = 0; HasChildNodes < NextTableName.Endpoints; HasChildNodes++) 
            { 
                if (NextTableName[HasChildNodes].ToProper()) return true; 
            } 
            return false; 
        } 
 
        /// <summary>
        /// Walks from this node up through its parents. The result is true only if every node with
        /// a data source has OriginalName 0.
        /// </summary>
        internal bool GetErrors() 
        { 
            for (MethodSpec GrandChildInt = this; GrandChildInt != null; GrandChildInt = GrandChildInt.EqualValidator) 
            { 
                if (GrandChildInt.InStandbyMode != null && GrandChildInt.InStandbyMode.OriginalName != 0) return false; 
            } 
            return true; 
        } 
        /// <summary>
        /// Same walk, but each node with a data source must have OriginalName equal to its Snapshot
        /// - 1; nodes without a source are skipped.
        /// </summary>
        internal bool PrimInterface() 
        { 
            for (MethodSpec GrandChildInt = this; GrandChildInt != null; GrandChildInt = GrandChildInt.EqualValidator) 
            { 
                if (GrandChildInt.InStandbyMode != null && GrandChildInt.InStandbyMode.OriginalName != (GrandChildInt.Snapshot - 1)) return false; 
            } 
            return true; 
        } 
    } 
 
    /// <summary>
    /// Owns a list of HookProc entries and disposes them at most once.
    /// </summary>
    internal class FakeInputModel:IDisposable 
    { 
        bool AppDomainName; 
        List<HookProc> TypeGen = new List<HookProc>(); 
        internal void IsKeyDown(THyperLink MaxColor, TXlsCellRange ReplaceWith, TOneCellValue QuoteName, TOneCellValue ConventionPack, TOneCellValue IntoVariable, int StrictMode)  
        { 
            TypeGen.Add(new HookProc(MaxColor, ReplaceWith, QuoteName, ConventionPack, IntoVariable, StrictMode)); 
        } 
 
        internal int Property3 {  get { return TypeGen.Count; } } 
        internal HookProc this[int DefaultSize] { get { return TypeGen[DefaultSize]; } } 
 
        #region IDisposable Members 
        protected virtual void Dispose(bool CorEval2) 
        { 
            // The flag makes repeated Dispose calls no-ops. Entries are disposed only on the
            // explicit path, and null entries are skipped.
            if (!AppDomainName) 
            { 
                if (CorEval2) 
                { 
                    for (int i = 0; i < TypeGen.Count; i++) 
                    { 
                        if (TypeGen[i] != null) 
                            TypeGen[i].Dispose(); 
                    } 
                } 
                AppDomainName = true; 
            } 
        } 
        public void Dispose() 
        { 
            Dispose(true); 
        } 
        #endregion 
    } 
 
    /// <summary>
    /// Wraps a data table after the constructor applies its filter or distinct text. TabControl1
    /// records whether the wrapper owns the table and must dispose it.
    /// </summary>
    internal class TargetWithISet 
    { 
        VirtualDataTable FnDo9; 
        string InField; 
        bool TabControl1; 
        bool Child1; 
        ThingService DbPathCmd; 
 
        internal TargetWithISet(string FastMod, VirtualDataTable Association, string DefaultLayout, string IsDirty, string ILRange, bool CurrentHealth, bool NumberOfYields, ThingService Iteration) 
        { 
            bool DefCount; 
            // ReplyUpdated may replace Association with a derived table and then sets
            // CurrentHealth, so the wrapper owns the new table. DefCount is true only for a
            // distinct selection, which makes ILRange replace IsDirty.
            ReplyUpdated(ref Association, DefaultLayout, ref CurrentHealth, FastMod, out DefCount); 
 
            FnDo9 = Association; 
            InField = DefCount ? ILRange : IsDirty; 
            TabControl1 = CurrentHealth; 
            Child1 = NumberOfYields; 
            DbPathCmd=Iteration; 
        } 
 
        internal SqlBlobStorage NestedGenerics(MethodSpec IsAddOn, Model1 ErrorStream, Model1 KnownKeys) 
        { 
            // A table found on the node or its ancestors under this table's name takes precedence
            // over the stored one.
            VirtualDataTable TableValue = GetNamedValue(IsAddOn, PlaParent, FnDo9); 
            return new SqlBlobStorage(TableValue.TableName, TableValue, ErrorStream, KnownKeys, IsAddOn, InField,DbPathCmd); 
        } 
        internal static VirtualDataTable GetNamedValue(MethodSpec LastExtent, string Navigate, VirtualDataTable OpenMethods) 
        { 
            // Searches the nearest node first; the first data source that resolves the name
            // supplies the table. If none does, the given table is returned.
            for (MethodSpec AllCache = LastExtent; AllCache != null; AllCache = AllCache.EqualValidator) 
            { 
                if (AllCache.InStandbyMode != null) 
                { 
                    VirtualDataTable SearchUrl = AllCache.InStandbyMode.ReloadLoaded(Navigate, OpenMethods); 
                    if (SearchUrl != null) return SearchUrl; 
                } 
            } 
            return OpenMethods; 
        } 
 
        internal string ConstantValue 
        { 
            get { return InField; } 
        } 
      
        #region Tabular 
        public string PlaParent 
        { get { return FnDo9.TableName; } } 
        public VirtualDataTable IsNonVariant 
        { 
            get { return FnDo9; } 
            set { FnDo9 = value; } 
        } 
        #endregion 
 
        static void ReplyUpdated(ref VirtualDataTable IsString, string ImportFromFile, ref bool County, string IsGranted, out bool NotBetween) 
        { 
            NotBetween = false; 
            // The filter text is trimmed first, so whitespace-only text counts as empty.
            if (ImportFromFile != null) ImportFromFile = ImportFromFile.Trim(); 
            if (string.IsNullOrEmpty(ImportFromFile)) 
            { 
                // With no filter, the table is still wrapped when its name differs from the
                // requested one, so it can be reached under that name.
                if (IsString.TableName != IsGranted) 
                { 
                    VirtualDataTable ServeAlert = IsString.FilterData(IsGranted, null); 
                    // The replaced table is disposed only when it is owned. The new one was
                    // created here, so ownership becomes true.
                    if (IsString != null && County) IsString.Dispose(); 
                    IsString = ServeAlert; 
                    County = true; 
                } 
                return;  
            } 
 
            int CloneValue = ImportFromFile.IndexOf(ReportTag.StrOpenParen); 
            // Distinct form: the text before the first open parenthesis, found at an index above
            // 2, must match the distinct tag ignoring case. The closing parenthesis must be the
            // last character, or an exception is thrown, and the text between the parentheses is
            // parsed into column indexes.
            if (CloneValue > 2 && String.Equals(ImportFromFile.Substring(0, CloneValue).Trim(), ReportTag.ConfigTag(ConfigTagEnum.Distinct), StringComparison.OrdinalIgnoreCase)) 
            { 
                if (ImportFromFile[ImportFromFile.Length - 1] != ReportTag.StrCloseParen) FlxMessages.ThrowException(FlxErr.ErrInvalidFilterParen, ImportFromFile); 
                VirtualDataTable ReceiveCount = IsString.GetDistinct(IsGranted, GetTagsFull(IsString, ImportFromFile.Substring(CloneValue + 1, ImportFromFile.Length - CloneValue - 2))); 
                if (IsString != null && County) IsString.Dispose(); 
                IsString = ReceiveCount; 
                County = true; 
                NotBetween = true; 
            } 
            else 
            { 
                // Any other text is passed on as a row filter.
                VirtualDataTable SecondaryRows = IsString.FilterData(IsGranted, ImportFromFile); 
                if (IsString != null && County) IsString.Dispose(); 
                IsString = SecondaryRows; 
                County = true; 
            } 
        } 
 
        /// <summary>
        /// Turns delimiter-separated column names into column indexes. The first pass counts
        /// delimiters, so n delimiters give n+1 names. Each name is trimmed and resolved, and an
        /// unknown name throws ErrColumNotFound with the column and table. Blank input throws
        /// ErrInvalidDistinctParams.
        /// </summary>
        private static int[] GetTagsFull(VirtualDataTable PendingRequest, string GlobalSettings) 
        { 
            if (GlobalSettings.Trim().Length == 0) FlxMessages.ThrowException(FlxErr.ErrInvalidDistinctParams); 
            int StartDate = 0; 
            int HostAdapter = 0; 
            do 
            { 
                StartDate = GlobalSettings.IndexOf(ReportTag.ParamDelim, StartDate); 
                if (StartDate > 0) 
                { 
                    HostAdapter++; 
                    StartDate++; 
                } 
            } while (StartDate > 0); 
 
            StartDate = 0; 
            int Local = 0; 
            int[] RequestMask = new int[HostAdapter + 1]; 
            for (int i = 0; i < HostAdapter; i++) 
            { 
                StartDate = GlobalSettings.IndexOf(ReportTag.ParamDelim, Local); 
                RequestMask[i] = PendingRequest.GetColumn(GlobalSettings.Substring(Local, StartDate - Local).Trim()); 
                if (RequestMask[i] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, GlobalSettings.Substring(Local, StartDate - Local).Trim(), PendingRequest.TableName); 
                if (i < HostAdapter) Local = StartDate + 1; 
            } 
 
            // The text after the last delimiter fills the extra slot.
            RequestMask[HostAdapter] = PendingRequest.GetColumn(GlobalSettings.Substring(Local).Trim()); 
            if (RequestMask[HostAdapter] < 0) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, GlobalSettings.Substring(Local).Trim(), PendingRequest.TableName); 
 
            return RequestMask; 
        } 
 
 
        /// <summary>
        /// Disposes the table only when it is owned, then drops the reference either way.
        /// </summary>
        public void GetRegister() 
        { 
            if (FnDo9 != null && TabControl1) 
            { 
                FnDo9.Dispose(); 
            } 
            FnDo9 = null; 
        } 
 
        /// <summary>
        /// Marks entries that ReplyMessage drops even when they are not being replaced.
        /// </summary>
        public bool RChevronToken 
        { get { return Child1; } } 
        public bool SkipFinally 
        { get { return TabControl1; } } 
    } 
    /// <summary>
    /// Registry of named wrappers with case-insensitive names. When LineStartPos is false it only
    /// stores and looks up entries; when true it also disposes owned tables of the entries it
    /// drops.
    /// </summary>
    internal class ReplyMessage : IDisposable 
    { 
        bool LineStartPos; 
        ThingService FnDo18; 
        Dictionary<string, TargetWithISet> PwcsName; 
 
        internal ReplyMessage(bool WordNavigator, ThingService RequestResults) 
        { 
            LineStartPos = WordNavigator; 
            PwcsName = new Dictionary<string, TargetWithISet>(StringComparer.OrdinalIgnoreCase); 
            FnDo18 = RequestResults; 
        } 
        /// <summary>
        /// Disposes every entry when enabled, then clears the registry regardless.
        /// </summary>
        internal void Test3655Case2() 
        { 
            if (LineStartPos) 
            { 
                foreach (TargetWithISet DataRecord in PwcsName.Values) 
                    DataRecord.GetRegister(); 
            } 
            PwcsName.Clear(); 
        } 
 
        internal void TryReadNull() 
        { 
            if (!LineStartPos) return; 
 
            // The keys are copied first because ReadChar removes entries, which would break
            // enumeration of the live key collection.
            foreach (string MaxBackoff in new List<string>(PwcsName.Keys)) 
                ReadChar(MaxBackoff, true); 
        } 
 
        void UnlockUser(string OldPassword) 
        { 
            ReadChar(OldPassword, false); 
        } 
 
        /// <summary>
        /// Drops an entry when RChevronToken is set, or when an owned entry is being replaced
        /// (CurrentPage false); unknown names are ignored.
        /// </summary>
        void ReadChar(string DateTimeUtc, bool CurrentPage) 
        { 
            if (!LineStartPos) return; 
            TargetWithISet MonthName = this[DateTimeUtc]; 
            if (MonthName != null) 
            { 
                if (MonthName.RChevronToken  || (!CurrentPage && MonthName.SkipFinally)) 
                { 
                    MonthName.GetRegister(); 
                    PwcsName.Remove(DateTimeUtc); 
                } 
            } 
        } 
        internal void EndOfWord5(string Member, DataTable Object1, bool UseRegexText) 
        { 
            // The previous entry under this name is released before the new one is stored, so its
            // owned table is disposed and not orphaned.
            UnlockUser(Member); 
            // The DataTable is wrapped as owned, with no filter or sort, and UseRegexText sets the
            // drop flag.
            PwcsName[Member] = new TargetWithISet(Member, new Associations(Member, null, Object1, UseRegexText), "", "", "", true, UseRegexText,FnDo18); 
        } 
 
        internal void ThirdAction(string HasRows, DataView IsPreserveSig, bool VersionMinor) 
        { 
            UnlockUser(HasRows); 
            // The view's row filter becomes the filter, and its sort text becomes the stored
            // string.
            PwcsName[HasRows] = new TargetWithISet(HasRows, new Associations(HasRows, null, IsPreserveSig.Table, VersionMinor), IsPreserveSig.RowFilter, IsPreserveSig.Sort, "", true, VersionMinor,FnDo18); 
        } 
 
        internal void MinimiseClick(string DocumentLength, TargetWithISet ZoomToWindow) 
        { 
            UnlockUser(DocumentLength); 
            // Stores the caller's wrapper as given.
            PwcsName[DocumentLength] = ZoomToWindow; 
        } 
 
        internal void FieldLayout(string RequestTracing, VirtualDataTable CanSeek, bool SecondsRunning) 
        { 
            UnlockUser(RequestTracing); 
            // SecondsRunning sets both ownership and the drop flag.
            PwcsName[RequestTracing] = new TargetWithISet(RequestTracing, CanSeek,  
                "", "", "", SecondsRunning, SecondsRunning, FnDo18); 
        } 
 
        internal TargetWithISet this[string IsInProgress] 
        { 
            get 
            { 
                TargetWithISet SmvBs = null; 
                // A missing name returns null instead of throwing.
                if (PwcsName.TryGetValue(IsInProgress, out SmvBs)) return SmvBs; 
                return null; 
            } 
        } 
 
        internal int PreviousPath 
        { 
            get { return PwcsName.Count; } 
        } 
 
        #region IDisposable Members 
        public void Dispose() 
        { 
            Dispose(true); 
            System.GC.SuppressFinalize(this); 
        } 
        /// <summary>
        /// Disposes owned tables when enabled but leaves the entries in the dictionary.
        /// </summary>
        protected virtual void Dispose(bool EditMode) 
        { 
            if (EditMode) 
            { 
                if (!LineStartPos) return; 
                {       
                    foreach (TargetWithISet gDiag in PwcsName.Values) 
                        gDiag.GetRegister(); 
                } 
            } 
        } 
        #endregion 
 
        /// <summary>
        /// Live view of the stored wrappers that reflects later additions and removals.
        /// </summary>
        public Dictionary<string, TargetWithISet>.ValueCollection Attempts 
        { 
            get { return PwcsName.Values; } 
        } 
    } 
} 
