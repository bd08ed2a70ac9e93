/*
 * A base class and its subclasses each carry a text, a TValueType and an int, and they write an
 * evaluated result into a shared DataApi. StatusMessage4 and ShowNodeTree drive the work.
 * InsertScanbeam first asks the DataApi's PackManager for a chunk, using the text and the current
 * Visitor. Then the virtual Dictionary1, or Unnamed, writes into the DataApi, and finally the
 * chunk receives the new Visitor. Every subclass except ThingTwo does its own step in Dictionary1
 * and then calls base, which clears Visitor and sets VersionElement. The static factories split
 * parameter text into parts, map keywords to enum values and compile the other parts as formulas.
 */
using System;

namespace FlexCel.Report
{
	[Core.Alias("Object", "TReportValue")]
    internal class SystemTime: IDisposable
    {
        internal TValueType NetFxNotFound;
        /// <summary>
        /// Every subclass in this file passes -1 here.
        /// </summary>
        internal int EnableRunAs;
     	/// <summary>
     	/// Key passed to PackManager.EvaluateAsInt. ThingTwo passes the fixed text "Constant", and
     	/// the factories pass the text they parsed.
     	/// </summary>
     	internal string StateVariables;
     		
        internal SystemTime(string OldState, TValueType UseHttpPath, int ControlPoints)
        {
        	StateVariables = OldState;
            NetFxNotFound = UseHttpPath;
            this.EnableRunAs = ControlPoints;            
        }
		
        /// <summary>
        /// Returns null when the DataApi has no PackManager, and callers then skip the chunk
        /// update. Otherwise the chunk is fetched with Visitor as it stands before Dictionary1
        /// changes it, and then WordBoundary2 is called on the same PackManager.
        /// </summary>
        Core.BsonChunk InsertScanbeam(DataApi WriteEncoding)
        {			
        	Core.BsonChunk chunk = null;
        	if (WriteEncoding.PackManager != null)
        	{
 				chunk = WriteEncoding.PackManager.EvaluateAsInt(StateVariables, WriteEncoding.Visitor);
	        	WriteEncoding.PackManager.WordBoundary2();
        	}
        	return chunk;
        }
        								
        /// <summary>
        /// Clearing Visitor keeps a DataApi that is reused across calls from carrying an older
        /// value forward, and VersionElement takes this object's type.
        /// </summary>
        internal void PeekFirst(DataApi Succeed)
        {
            Succeed.Visitor = null;
            Succeed.VersionElement = this.NetFxNotFound;
        }

        /// <summary>
        /// Subclass hook; the base only calls PeekFirst. Overrides in this file do their extra work
        /// first and then call this, except ThingTwo, which writes its own value instead.
        /// </summary>
        virtual protected void Dictionary1(int Birthday, int IsArbiter, int IoTHubDeviceId, int IntValue, DataApi Int32Property)
        {
            PeekFirst(Int32Property);
        }

        /// <summary>
        /// Like the base Dictionary1, but it leaves the #N/A error value in Visitor. ShowNodeTree
        /// takes this path, and no subclass here overrides it.
        /// </summary>
        virtual protected void Unnamed(int IsAddOn, int HttpBadGateway, int InQueryString, int HasCreatorMaps, DataApi XamlSource)
        {
            PeekFirst(XamlSource);
			XamlSource.Visitor = Core.TFlxFormulaErrorValue.ErrNA;
        }

        /// <summary>
        /// Order matters: the chunk lookup must see Visitor before Dictionary1 clears or replaces
        /// it, and the chunk is given Visitor afterwards so it holds the value Dictionary1 wrote.
        /// TestOrNull runs only when a chunk was returned.
        /// </summary>
        internal void StatusMessage4(int AppDomainID, int ProgressSpeed, int TypeIsArray, int AddressExample, DataApi DownloadPath)
        {
			Core.BsonChunk	CurrentRow = InsertScanbeam(DownloadPath);

        	Dictionary1(AppDomainID, ProgressSpeed, TypeIsArray, AddressExample, DownloadPath);
        	if (CurrentRow != null)
        	{
	        	CurrentRow.LazyLoading = DownloadPath.Visitor;
	        	DownloadPath.PackManager.TestOrNull();
        	}
        }

        /// <summary>
        /// Mirrors StatusMessage4 but runs Unnamed, so the chunk receives ErrNA unless a subclass
        /// overrides Unnamed.
        /// </summary>
        internal void ShowNodeTree(int TypeUri, int IsGuid, int HasStackTrace, int UpdatedTime, DataApi Initializer)
        {
			Core.BsonChunk	CurrentRow = InsertScanbeam(Initializer);

        	Unnamed(TypeUri, IsGuid, HasStackTrace, UpdatedTime, Initializer);
        	if (CurrentRow != null)
        	{
	        	CurrentRow.LazyLoading = Initializer.Visitor;
 	        	Initializer.PackManager.TestOrNull();
        	}
        }

        /// <summary>
        /// The base returns null for any arguments; WebChat calls it with zeros and a null index.
        /// </summary>
        internal virtual TOneCellValue BitCount(int JumpOrigins, int TaskQueue, int ButtonWidget, int SmtpPort, Core.FakeTableIndex NoOptimization, int TheImage)
        {
			return null;
        }

        internal virtual TOneCellValue WebChat()
        {
            return BitCount(0, 0, 0, 0, null, 0);
        }

        internal virtual BsonBinaryType GetBlock()
        {
            return null;
        }
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            // Use SupressFinalize in case a subclass
            // of this type implements a finalizer.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Nothing to release in the base. Dispose() passes true here and then suppresses
        /// finalization.
        /// </summary>
        protected virtual void Dispose(bool TargetReference)
        {

        }

        #endregion
    }

    /// <summary>
    /// Built with the text "Constant" and TValueType.Const, it writes back the value it was given
    /// at construction.
    /// </summary>
    internal class ThingTwo: SystemTime
    {
    	[Core.Alias("TCellValue")]
        internal object FnMode;

        internal ThingTwo(TOneCellValue Corlib, object LabelIndent): base("Constant", TValueType.Const, -1)
        {
            FnMode = LabelIndent;
        }

        /// <summary>
        /// Does not call base, so Visitor is set to FnMode rather than cleared, and VersionElement
        /// is still copied from NetFxNotFound.
        /// </summary>
        protected override void Dictionary1(int Briefcase, int Extract, int PathAndQuery, int InvokeMethod, DataApi IsGroupJoin)
        {
            IsGroupJoin.Visitor = FnMode;
            IsGroupJoin.VersionElement = NetFxNotFound;

        }
    }

    internal class CancelStrings: SystemTime
    {
        internal CObjectId ReloadCounter;

		internal CancelStrings(string AskForDuration, TOneCellValue NumberReturned, CObjectId AllTasks): base(AskForDuration, TValueType.FormatRange, -1)
        {
            ReloadCounter = AllTasks;
        }


        /// <summary>
        /// When the DataApi has a BehaviorTypes target, ReloadCounter goes to its DoBigTest before
        /// base clears Visitor. With no target, only the base step runs.
        /// </summary>
        protected override void Dictionary1(int TheItems, int Sensors, int TargetElement, int ActiveElements, DataApi TrimWhiteSpace)
        {
            if (TrimWhiteSpace.BehaviorTypes != null)
            {
                TrimWhiteSpace.BehaviorTypes.DoBigTest(ReloadCounter);
            }
            base.Dictionary1(TheItems, Sensors, TargetElement, ActiveElements, TrimWhiteSpace);
        }
    }

    internal class TransformToSsa: SystemTime
    {
        internal CObjectId ListLock;

     internal TransformToSsa(string ToolBar, TOneCellValue DispatchIntent, CObjectId DatePlaced): base(ToolBar, TValueType.FormatCell, -1)
        {
            ListLock = DatePlaced;
        }

	    /// <summary>
	    /// Static factory that forwards its arguments to the constructor.
	    /// </summary>
	    internal static TransformToSsa BuildClaims(string CorProcess, TOneCellValue LeaseId, CObjectId SomeInt)
        {
            return new TransformToSsa(CorProcess, LeaseId, SomeInt);
        }

        /// <summary>
        /// Same pattern as CancelStrings, but it uses the SwitchType target and ListLock.
        /// </summary>
        protected override void Dictionary1(int WindowTitle, int IsLastPage, int IndexLocals, int PasswordHash, DataApi AString)
        {
            if (AString.SwitchType != null)
            {
                AString.SwitchType.DoBigTest(ListLock);
            }
            base.Dictionary1(WindowTitle, IsLastPage, IndexLocals, PasswordHash, AString);
        }
    }



 /// <summary>
 /// Holds a MediaRange built from parsed parameters and, optionally, a formula whose result
 /// replaces the first value of that range on each evaluation.
 /// </summary>
 internal class NullHttp: SystemTime
    {
        internal MediaRange ColumnSplitter;
     	/// <summary>
     	/// Compiled formula from the first parameter part. It is null when that part was an integer
     	/// or when no parameters were given.
     	/// </summary>
     	private readonly TOneCellValue SignIn;

            private NullHttp(string Decimal2, TOneCellValue TotalTime, double AccelGroup, double CleanShutdown, bool TextEditor, TOneCellValue IsInDesignTime)
            :base(Decimal2, TValueType.ImgSize, -1)
        {
            ColumnSplitter = new MediaRange(AccelGroup, CleanShutdown, TextEditor);
            SignIn = IsInDesignTime;
        }

        internal static NullHttp InvokeOnError(Core.ExcelFile QueueCount, NonceDataTable PaintBrushes, BsonBinaryType LogOnType, FlexCelReport UsingStatement, TOneCellValue PictureUrl, Core.TRichString IsCompound, Core.TRichString IndentCaseBody)
        {
            bool noParams = false;
            TOneCellValue sizeFormula = null;
            double Divisor = 0;
            double Placeholder = 0;

            if (IndentCaseBody == null || IndentCaseBody.ToString().Trim().Length == 0)
            {
                noParams = true;
            }
            else
            {
                Core.TRichString[] parts = new Core.TRichString[2];
                ClassMapBase.GetFrom(IsCompound, IndentCaseBody, parts);

                int intValue;

                if (Core.DoubleClass.ReadMethod(parts[0].ToString(), out intValue))
                {
                    Divisor = intValue;
                }
                else
                {
                    // CompileResults advances pos by reference, and SafelyDispose receives that
                    // updated position along with the same ExcelFile, table and report objects.
                    int pos = -1;
                    sizeFormula = ClassMapBase.SafelyDispose(ClassMapBase.CompileResults(QueueCount, parts[0], ref pos), QueueCount, PaintBrushes, pos, LogOnType, UsingStatement);
                }
                // The second part is parsed with the invariant culture, so "1.5" means 1.5 on any
                // machine. If parts[1] is null or not a number, this throws.
                Placeholder = Convert.ToDouble(parts[1].ToString(), System.Globalization.CultureInfo.InvariantCulture);
            }

            return new NullHttp(IsCompound.ToString(), PictureUrl, Divisor, Placeholder, noParams, sizeFormula);
        }

        /// <summary>
        /// With a formula, the formula is evaluated into a fresh DataApi rather than the caller's.
        /// Its Visitor is converted to int with the current culture: null gives 0, and a double 2.5
        /// gives 2 by Convert's rounding. A new MediaRange is built from that number and
        /// ColumnSplitter's other two values. Without a formula, the shared ColumnSplitter instance
        /// itself is assigned.
        /// </summary>
        protected override void Dictionary1(int TokenNotFound, int AspectRatio, int SetupState, int RouteUrl, DataApi ChildrenTokens)
        {
            if (SignIn != null)
            {
                DataApi innerValue = new DataApi();
                SignIn.ReferenceClass(TokenNotFound, AspectRatio, SetupState, RouteUrl, innerValue);

                ChildrenTokens.TheHttpWriter = new MediaRange(Convert.ToInt32(innerValue.Visitor, System.Globalization.CultureInfo.CurrentCulture), ColumnSplitter.QueryOperators, ColumnSplitter.JsonConvert);
            }
            else
            {
                ChildrenTokens.TheHttpWriter = ColumnSplitter;
            }

            base.Dictionary1(TokenNotFound, AspectRatio, SetupState, RouteUrl, ChildrenTokens);
        }
    }

 /// <summary>
 /// Holds a DotClass built from two keywords and two optional formulas, and puts it on
 /// DataApi.Execute during evaluation.
 /// </summary>
 internal class Scanline: SystemTime
    {
        internal DotClass OrbitalIndices;

            private Scanline(string DeviceId, TOneCellValue ContinueKind, JobStoreCMT CustomErrors, LocalTemporary CaseToken, TOneCellValue SecurePassword, TOneCellValue Temperature)
            :base(DeviceId, TValueType.ImgPos, -1)
        {
            OrbitalIndices = new DotClass(CustomErrors, CaseToken, SecurePassword, Temperature);
        }

        /// <summary>
        /// TestSkip splits NullableDate into up to four parts, and a missing part keeps its
        /// default. For example, if only the first part is given, the second keyword stays
        /// LocalTemporary.RecurSym and both formulas stay null. Parts 2 and 3 are compiled
        /// separately, each with its own position counter.
        /// </summary>
        internal static Scanline RelocateSymURL(Core.ExcelFile IsShutdown, NonceDataTable Reputation,
                                                BsonBinaryType TokenLength, FlexCelReport BrushWidth,
                                                TOneCellValue TenantName, Core.TRichString IsCacheValid, Core.TRichString NullableDate)
        {
            JobStoreCMT SetWhite = JobStoreCMT.VboxOutputSpin;

            LocalTemporary Balance = LocalTemporary.RecurSym; 

            TOneCellValue FormatId = null;
            TOneCellValue Parent1 = null;

            Core.TRichString[] parts = new Core.TRichString[4];
            ClassMapBase.TestSkip(IsCacheValid, NullableDate, parts, true);

            if (parts[0] != null)
            {
                SetWhite = ToMessage(parts[0].ToString());
            }

            if (parts[1] != null)
            {
                Balance = WithAnnotation(parts[1].ToString());
            }

            int pos1 = -1;
            int pos2 = -1;
            if (parts[2] != null)
            {
                FormatId = ClassMapBase.SafelyDispose(ClassMapBase.CompileResults(IsShutdown, parts[2], ref pos1), IsShutdown, Reputation, pos1, TokenLength, BrushWidth);
            }
            if (parts[3] != null)
            {
                Parent1 = ClassMapBase.SafelyDispose(ClassMapBase.CompileResults(IsShutdown, parts[3], ref pos2), IsShutdown, Reputation, pos2, TokenLength, BrushWidth);
            }

            return new Scanline(IsCacheValid.ToString(), TenantName, SetWhite, Balance, FormatId, Parent1);
        }



        /// <summary>
        /// Null or blank gives the default. Otherwise the whole string is matched ignoring case,
        /// and anything unmatched throws with the three accepted constants in the message.
        /// StrAlignCenter is accepted here and in WithAnnotation but maps to a different enum in
        /// each.
        /// </summary>
        private static JobStoreCMT ToMessage(string Symmetry)
        {
            if (Symmetry == null || Symmetry.Trim().Length == 0)
                return JobStoreCMT.VboxOutputSpin;

            if (string.Equals(Symmetry, ReportTag.StrAlignTop, StringComparison.OrdinalIgnoreCase))
                return JobStoreCMT.Mapped2;

            if (string.Equals(Symmetry, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase))
                return JobStoreCMT.HaveName;

            if (string.Equals(Symmetry, ReportTag.StrAlignBottom, StringComparison.OrdinalIgnoreCase))
                return JobStoreCMT.PrepareAck;

            Core.FlxMessages.ThrowException(Core.FlxErr.ErrInvalidImgPosParameter, Symmetry, ReportTag.StrAlignTop, ReportTag.StrAlignCenter, ReportTag.StrAlignBottom);
            return JobStoreCMT.VboxOutputSpin; //never reached.
        }

        /// <summary>
        /// Same rule as ToMessage, applied to the second part with StrAlignLeft, StrAlignCenter and
        /// StrAlignRight.
        /// </summary>
        private static LocalTemporary WithAnnotation(string HeaderView)
        {
            if (HeaderView == null || HeaderView.Trim().Length == 0)
                return LocalTemporary.RecurSym;

            if (string.Equals(HeaderView, ReportTag.StrAlignLeft, StringComparison.OrdinalIgnoreCase))
                return LocalTemporary.Retrieve;

            if (string.Equals(HeaderView, ReportTag.StrAlignCenter, StringComparison.OrdinalIgnoreCase))
                return LocalTemporary.ScopeOption;

            if (string.Equals(HeaderView, ReportTag.StrAlignRight, StringComparison.OrdinalIgnoreCase))
                return LocalTemporary.AllocStatus;

            Core.FlxMessages.ThrowException(Core.FlxErr.ErrInvalidImgPosParameter, HeaderView, ReportTag.StrAlignLeft, ReportTag.StrAlignCenter, ReportTag.StrAlignRight);
            return LocalTemporary.RecurSym; //never reached.
        }

        /// <summary>
        /// Stores the shared OrbitalIndices on the DataApi before base clears Visitor; the same
        /// instance is assigned on every call.
        /// </summary>
        protected override void Dictionary1(int NameCache, int LocalInfo, int SourceFilePath, int TheInt2, DataApi ConfigPath)
        {
            ConfigPath.Execute = OrbitalIndices;
            base.Dictionary1(NameCache, LocalInfo, SourceFilePath, TheInt2, ConfigPath);
        }
    }



    /// <summary>
    /// Holds a FindCommand built from two fit keywords and two optional formulas, and puts it on
    /// DataApi.File1 during evaluation.
    /// </summary>
    internal class MD5Util: SystemTime
    {
        internal FindCommand PreJitDeny;

        private MD5Util(string ChildObject, TOneCellValue ControlWorkQ, VectorParent SkillIds, VectorParent ParamType, TOneCellValue ProfileValues, TOneCellValue ILOffset)
            :base(ChildObject, TValueType.ImgFit, -1) 
        {
        	PreJitDeny = new FindCommand(SkillIds, ParamType, ProfileValues, ILOffset);
            }

        /// <summary>
        /// Same four-part layout as Scanline.RelocateSymURL: a keyword for rows, a keyword for
        /// columns, then two optional formulas, and any missing part keeps its default.
        /// </summary>
        internal static MD5Util TestFrozenCopy(Core.ExcelFile TextForeground, NonceDataTable ConstructorMap, BsonBinaryType ReflectionEx, FlexCelReport AdapterType, TOneCellValue IsLast, Core.TRichString Energy, Core.TRichString RoutePattern)
        {
            VectorParent rowFit = VectorParent.EventChoice;
            VectorParent colFit = VectorParent.EventChoice;

            TOneCellValue firstFormula = null;
            TOneCellValue secondFormula = null;

            Core.TRichString[] parts = new Core.TRichString[4];
            ClassMapBase.TestSkip(Energy, RoutePattern, parts, true);

            if (parts[0] != null)
            {
                rowFit = MakeNewVersion(parts[0].ToString());
            }

            if (parts[1] != null)
            {
                colFit = RemoveFor(parts[1].ToString());
            }

            int pos1 = -1;
            int pos2 = -1;
            if (parts[2] != null)
            {
                firstFormula = ClassMapBase.SafelyDispose(ClassMapBase.CompileResults(TextForeground, parts[2], ref pos1), TextForeground, ConstructorMap, pos1, ReflectionEx, AdapterType);
            }
            if (parts[3] != null)
            {
                secondFormula = ClassMapBase.SafelyDispose(ClassMapBase.CompileResults(TextForeground, parts[3], ref pos2), TextForeground, ConstructorMap, pos2, ReflectionEx, AdapterType);
            }

            return new MD5Util(Energy.ToString(), IsLast, rowFit, colFit, firstFormula, secondFormula);
        }



        /// <summary>
        /// Accepts StrInRow, StrDontGrow or StrDontShrink, ignoring case; null or blank gives the
        /// default. Anything else throws, and the message lists StrInRow.
        /// </summary>
        private static VectorParent MakeNewVersion(string SymbolStream)
        {
            if (SymbolStream == null || SymbolStream.Trim().Length == 0)
                return VectorParent.EventChoice;

            if (string.Equals(SymbolStream, ReportTag.StrInRow, StringComparison.OrdinalIgnoreCase))
                return VectorParent.Rebuilder;

            if (string.Equals(SymbolStream, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
                return VectorParent.SpySettings;

            if (string.Equals(SymbolStream, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
                return VectorParent.DisposeMe;

            Core.FlxMessages.ThrowException(Core.FlxErr.ErrInvalidImgFitParameter, SymbolStream, ReportTag.StrInRow);
            return VectorParent.EventChoice; //never reached.
        }

        /// <summary>
        /// Counterpart for the second part. StrInCol takes the place of StrInRow and maps to the
        /// same VectorParent.Rebuilder, so which part the keyword fills decides its meaning.
        /// </summary>
        private static VectorParent RemoveFor(string MyselfConst)
        {
            if (MyselfConst == null || MyselfConst.Trim().Length == 0)
                return VectorParent.EventChoice;

            if (string.Equals(MyselfConst, ReportTag.StrInCol, StringComparison.OrdinalIgnoreCase))
                return VectorParent.Rebuilder;

            if (string.Equals(MyselfConst, ReportTag.StrDontGrow, StringComparison.OrdinalIgnoreCase))
                return VectorParent.SpySettings;

            if (string.Equals(MyselfConst, ReportTag.StrDontShrink, StringComparison.OrdinalIgnoreCase))
                return VectorParent.DisposeMe;

            Core.FlxMessages.ThrowException(Core.FlxErr.ErrInvalidImgFitParameter, MyselfConst, ReportTag.StrInCol);
            return VectorParent.EventChoice; //never reached.
        }

        /// <summary>
        /// Assigns the shared PreJitDeny to File1 before base clears Visitor.
        /// </summary>
        protected override void Dictionary1(int MoveLayerDown, int QueryString, int IsUnmanaged, int StaticProperty, DataApi StringB)
        {
            StringB.File1 = PreJitDeny;
            base.Dictionary1(MoveLayerDown, QueryString, IsUnmanaged, StaticProperty, StringB);
        }
    }

    internal class LRUItem: SystemTime
    {
        private readonly WhileStatement BoolObjN;

        internal LRUItem(string ShowWarnings, TOneCellValue NewStartTime, WhileStatement IsPrimaryBlob)
            :base(ShowWarnings, TValueType.DeleteRow, -1) 
        { 
            BoolObjN = IsPrimaryBlob;
        }

        /// <summary>
        /// Runs only when DesiredSize is set. The range takes the first and second arguments plus
        /// one each, with BoolObjN's two middle values kept, so arguments 4 and 2 give a first
        /// value of 5 and a last value of 3. The checked context makes int.MaxValue + 1 throw
        /// OverflowException instead of wrapping.
        /// </summary>
        protected override void Dictionary1(int VisibleObjects, int AvatarUrl, int OffsetLayer, int PhotoId, DataApi ModFlags)
        {
            if (ModFlags.DesiredSize != null)
			{
		        WhileStatement deleteRange = checked(new WhileStatement(VisibleObjects + 1, BoolObjN.NewEventStatus, BoolObjN.IsExtension, AvatarUrl + 1));
		        ModFlags.DesiredSize.Sanity(deleteRange);
			}
        	base.Dictionary1(VisibleObjects, AvatarUrl, OffsetLayer, PhotoId, ModFlags);
        }
    }

    internal class FromDouble: SystemTime
    {
        private readonly BlendConstant PauseAtStart;

     internal FromDouble(string ToolLayer, TOneCellValue SomeMethod, BlendConstant IsPartial)
            :base(ToolLayer, TValueType.DeleteCol, -1) { PauseAtStart = IsPartial;}

        /// <summary>
        /// Mirrors LRUItem with the two arguments swapped: the second argument plus one comes first
        /// and the first plus one comes last, so 4 and 2 give 3 and 5. Overflow throws the same
        /// way.
        /// </summary>
        protected override void Dictionary1(int NoSkipPrompt, int IsReuseSlot, int IsZeroInteger, int AffectedEntity, DataApi Workspace)
        {
             if (Workspace.DesiredSize != null)
			{
		        BlendConstant deleteRange = checked(new BlendConstant(IsReuseSlot + 1, PauseAtStart.BaseDeleteTask, PauseAtStart.STXBUFFER, NoSkipPrompt + 1));
		        Workspace.DesiredSize.Sanity(deleteRange);
			}
        	base.Dictionary1(NoSkipPrompt, IsReuseSlot, IsZeroInteger, AffectedEntity, Workspace);
        }
    }

 internal class GroupMatcher: SystemTime
    {
        internal CollectionInfo NewBsonDouble;

            internal GroupMatcher(string IsResolved, TOneCellValue LoginRequired, CollectionInfo SubProperName)
            :base(IsResolved, TValueType.DeleteRange, -1) 
        { 
            NewBsonDouble = SubProperName;
        }

        /// <summary>
        /// Hands the stored CollectionInfo to DesiredSize unchanged, so, unlike the row and column
        /// cases, the call arguments do not alter it.
        /// </summary>
        protected override void Dictionary1(int IconFile, int Typeface, int JustADecimal, int DepartureTime, DataApi HookFormSubmit)
        {
            if (HookFormSubmit.DesiredSize != null)
            {
                HookFormSubmit.DesiredSize.Sanity(NewBsonDouble);
            }
            base.Dictionary1(IconFile, Typeface, JustADecimal, DepartureTime, HookFormSubmit);
        }
    }
}
