/*
 * Small internal helpers for the XLS adapter. AstBuilder drives virtual-mode reading: it raises
 * the start-reading and cell-read events on an ExcelFile and records which sheet the handler asks
 * for next. StageEntry holds one 0x0208 record (a clamped height-like value, an option byte, a
 * format index and three flag bits), decodes it from bytes and writes it to two writers.
 * ResolveVisitor measures the width that rich text needs in a cell. KnownTypeCode matches cell
 * values against a search object and hands each match to the LocateOrder method of its subclass.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
internal class Extension : TYPTYPE
{
	/// <summary>
	/// Adds nothing to its base; the three arguments are forwarded unchanged.
	/// </summary>
	internal Extension(int LargeImage, byte[] PropertyKeys, ValueConverter ElseToken): base(LargeImage, PropertyKeys, ElseToken)
	{	}
}internal class BookingDialog
	{
		internal string ResolveButton;
		internal string Thing;
		internal string FindParking;

		/// <summary>
		/// The arguments are not stored in parameter order: OpenTime goes to Thing and DecimalRange
		/// goes to ResolveButton.
		/// </summary>
		internal BookingDialog(string OpenTime, string DecimalRange, string Unvalidated)
		{
			ResolveButton = DecimalRange;
			Thing = OpenTime;
			FindParking = Unvalidated;
		}
	}internal class RgbaFunction
	{
		[Core.Borrower]
		internal DockedPane ExtendedData;
      
		/// <summary>
		/// Yields null when no pane is attached, so callers must handle a null palette.
		/// </summary>
		internal IFlexCelPalette ChildNode
      {
         get
         {
            if (ExtendedData != null) return ExtendedData.PairwiseUnique;
            return null;
         }
      }
      
		internal RgbaFunction(DockedPane TildeToken)
		{
			ExtendedData = TildeToken;
		}

		/// <summary>
		/// The upper bound is inclusive. With NameList 20, an index of 20 is kept, while 21 or -1
		/// becomes 0. It dereferences ExtendedData, so unlike ChildNode it needs a pane.
		/// </summary>
		internal ushort ClearLocation(int CacheFilename)
		{
			if (CacheFilename < 0 || CacheFilename > ExtendedData.Products.NameList) CacheFilename = 0;
			return (ushort)CacheFilename;
		}			
	}
internal class AstBuilder
	{
		/// <summary>
		/// Outlook, MaxToken and ToAppend hold the cell stored by GetMaxSize until TypeForward3
		/// reports it.
		/// </summary>
		private int Outlook;
		private int MaxToken;
		private SparkleGitBin ToAppend;
		internal bool CheckMessages;
		internal bool ActiveEvals;
		internal string MainBox;
		/// <summary>
		/// Sheet names, filled once by ClearSelection; Tasklist[0] holds sheet 1.
		/// </summary>
		private string[] Tasklist;
		[Core.Borrower]
		private readonly ExcelFile PRIME3;
		public StringUtils Bookmarks;
		private readonly TFChunkWriter Discard;
		
		public AstBuilder(ExcelFile Drawable, GuidSerializer ErrorStream)
		{
			Bookmarks = new StringUtils(Drawable, ErrorStream);
			Discard = new TFChunkWriter();
			PRIME3 = Drawable;
		}
		public void Trivial()
		{
			Bookmarks.RemoveNodes();
			Discard.GetThread();
		}
		
		/// <summary>
		/// TypeForward3 runs before the new values are stored, so it reports the previously stored
		/// cell. ControllerType - 1 is the zero-based index into the sheet names: 3 selects
		/// Tasklist[2].
		/// </summary>
		internal void GetMaxSize(int ControllerType, int Evaluator, SparkleGitBin IsConnected)
		{
			TypeForward3(ControllerType - 1);
			// Once the handler has switched sheets, later cells are no longer stored.
			if (!ActiveEvals)
			{
				Outlook = ControllerType;
				MaxToken = Evaluator;
				ToAppend = IsConnected;
			}
		}

		internal void TypeForward3(int SelectedThread)
		{
			// On this path no event is raised; only MainBox is updated from the name list.
			if (ToAppend.StrokeShape)
			{
				ClearSelection();
				// An index past the end of the list yields a null sheet name rather than an
				// exception.
				MainBox = SelectedThread >= Tasklist.Length ? null : Tasklist[SelectedThread];
				return;
			}

			ClearSelection();
			string CurrentSheet = SelectedThread >= Tasklist.Length ? null : Tasklist[SelectedThread];
			// GetHeader receives a field of Bookmarks by ref, so it may update that field while
			// building the value.
			VirtualCellReadEventArgs e = new VirtualCellReadEventArgs(new CellValue(Outlook, MaxToken, ToAppend.ReplyEmails + 1, ToAppend.GetHeader( Bookmarks, ref Bookmarks.Amounts.PairwiseUnique.Succeeded), ToAppend.MinSize), CurrentSheet, Tasklist);
			PRIME3.OnVirtualCellRead(PRIME3, e);
			MainBox = e.NextSheet;
			// A handler that names a different sheet marks the reading as redirected.
			if (MainBox != CurrentSheet) ActiveEvals = true;
			// Switching to a null or empty sheet name means that reading should stop.
			if (ActiveEvals && string.IsNullOrEmpty(MainBox)) CheckMessages = true;
			ToAppend = SparkleGitBin.PhrasePosition;
		}
		
		private void ClearSelection()
		{
			// The names are read only once, so sheets added later are not in the list.
			if (Tasklist != null) return;
			
			Tasklist = new string[PRIME3.SheetCount];
			for (int i = 0; i < PRIME3.SheetCount; i++)
			{
				Tasklist[i] = PRIME3.GetSheetName(i + 1);
			}
		}

		internal void InsertRange(TXlsCellRange AdjustTime, SymbolicValue IsPublicAPI)
		{
			Discard.TryGetMethod(AdjustTime, IsPublicAPI);
		}

		/// <summary>
		/// Returns null when Discard holds nothing at that position. Otherwise it returns a new
		/// value at the requested coordinates that copies only a few parts of r.
		/// </summary>
		internal SymbolicValue RunAction(int LoginLabel, int ExpectedUser)
		{
			SymbolicValue r = Discard.MethodTests(LoginLabel, ExpectedUser);
			if (r == null) return null;

			return new SymbolicValue(LoginLabel, ExpectedUser, (TXlsCellRange)null, r.CheckFullName(), (BookSearchItem)null, null, (int)r.ShiftRightRole, false, 0, r.TcpSecEndPoint);
		}
		
		/// <summary>
		/// Raises the start event; a null or empty NextSheet means there is nothing to read, so
		/// CheckMessages is set at once.
		/// </summary>
		internal void IsInputKey()
		{
			VirtualCellStartReadingEventArgs e = new VirtualCellStartReadingEventArgs(PRIME3);
			PRIME3.OnVirtualCellStartReading(PRIME3, e);
			CheckMessages = string.IsNullOrEmpty(e.NextSheet);
			MainBox = e.NextSheet;
		}

		public bool AbsoluteUrl
		{
			get
			{
				// True once reading has stopped or the handler has switched sheets.
				return CheckMessages || ActiveEvals;
			}
		}
	}
internal class StageEntry: SqlBuilder
	{
		#region"Variables"
		/// <summary>
		/// Backing store of WriteTimeout; assigning it directly bypasses the clamp to
		/// CustomerDTO.CanWrite.
		/// </summary>
		internal ushort TfPosition;
		internal ushort RequestedType;
		/// <summary>
		/// Option byte. Bits 0-2 hold the outline level, 16 is read by CloneTo, 32 is the hidden
		/// flag, a clear 64 makes ResolveDns true, and 128 marks that a format index is present.
		/// </summary>
		private byte LocaleProperty;
		private int StateHandler;
		private SharpTreeNode NotPublic;
		internal TCodeNameRecord FnDo11;
		internal double TimerDisabled;
		internal int IntentName;
		internal int IsControl;
		internal int RefOutMask;
		internal int Implementation;

		#endregion
		#region Properties
		/// <summary>
		/// Sets or clears one SharpTreeNode bit in NotPublic.
		/// </summary>
		private void ProcessPackage(SharpTreeNode PreProperty, bool IgnoredIfNull)
			{
			if (IgnoredIfNull)
				NotPublic |= PreProperty;
			else
				NotPublic = (SharpTreeNode)((int)NotPublic & ~(int)PreProperty);
			}
         
		internal bool IsOneInteger
			{
			get { return (NotPublic & SharpTreeNode.ErrorHandler) != 0; }
			set { ProcessPackage(SharpTreeNode.ErrorHandler, value);}
			}
		internal bool AboutMe
			{
			get { return (NotPublic & SharpTreeNode.GetMemberCall) != 0; }
			set { ProcessPackage(SharpTreeNode.GetMemberCall, value); }
			}
		internal bool FileChunks
			{
			get { return (NotPublic & SharpTreeNode.InvalidMinute) != 0; }
			set { ProcessPackage(SharpTreeNode.InvalidMinute, value); }
			}
		/// <summary>
		/// Unique and Goodbye are not packed by VisitAggregate, unlike the three flags above.
		/// </summary>
		internal bool Unique
			{
			get { return (NotPublic & SharpTreeNode.Layers) != 0; }
			set { ProcessPackage(SharpTreeNode.Layers, value); }
			}
		internal bool Goodbye
         {
			get { return (NotPublic & SharpTreeNode.InvokeBuilder) != 0; }
			set { ProcessPackage(SharpTreeNode.InvokeBuilder, value); }
         }
		#endregion
		#region Constructors
		internal StageEntry(byte[] SecureTcpPort, ConsoleTarget SegmentsCount)
			{
			// LocaleProperty must be read before ResolveDns and GetFormToken are used, because
			// both test bits of it. The method reads up to offset 15, so the array needs at least
			// 16 bytes or BitConverter throws.
			ushort options = BitConverter.ToUInt16(SecureTcpPort, 6);
			RequestedType = BitConverter.ToUInt16(SecureTcpPort, 10);
			LocaleProperty = SecureTcpPort[12];
			// 0x8000 with bit 64 clear gives 285. Otherwise the top two bits are dropped: 0x4123
			// gives 0x123 (291), which the setter then caps at CustomerDTO.CanWrite.
			if (options == 0x8000 && ResolveDns()) WriteTimeout = 285; 
			else WriteTimeout = (ushort)(options & 0x3FFF);

			// Bits 12-14 carry the flags and the low 12 bits carry the format index. For example,
			// 0x300F sets IsOneInteger and AboutMe and gives index 15.
			int flags = BitConverter.ToUInt16(SecureTcpPort, 14);
			IsOneInteger = (flags & 0x1000) != 0;
			AboutMe = (flags & 0x2000) != 0;
			FileChunks = (flags & 0x4000) != 0;
			if (SegmentsCount == null)
				StateHandler = flags & 0xFFF;
			else
			{
				// With a converter, the index is translated only when bit 128 says a format is
				// present; otherwise it becomes 0.
				if (GetFormToken())
					StateHandler = SegmentsCount.OnValueChanged(flags & 0xFFF);
				else StateHandler = 0;
			}
			}
		internal StageEntry(int CurrentRuleSet, bool DebugMessages, int CurrentContext, bool ServiceBus, bool SeatInfoId, bool SkipFinally, int SubFlowMode, bool NullableGuid, bool AccessorRemove, bool Energy)
			{
			// The format index is kept only when DebugMessages is true and the index lies within
			// 0..CustomerDTO.HasError.
			if (CurrentRuleSet < 0 || CurrentRuleSet > CustomerDTO.HasError || !DebugMessages) StateHandler = 0;
			else StateHandler = CurrentRuleSet;

			if (CurrentContext < 0) WriteTimeout = 0;
			else if (CurrentContext > CustomerDTO.CanWrite) WriteTimeout = (ushort)CustomerDTO.CanWrite; 
			else WriteTimeout = (ushort)CurrentContext;

			// This assignment replaces the whole byte, so BuildRoute must come after it. Example:
			// SkipFinally and DebugMessages give 160, and level 2 then makes 162.
			LocaleProperty = (byte)((SeatInfoId? 16 : 0) + (SkipFinally? 32 : 0) + (ServiceBus? 64:0) + (DebugMessages ? 128 : 0));
			BuildRoute(SubFlowMode);

			IsOneInteger = AccessorRemove;
			AboutMe = Energy;
			FileChunks = NullableGuid;
			}
		internal StageEntry(int IDontWork, bool TopBlock)
			{
			// A negative value wraps when cast to ushort and is then capped by the setter.
			WriteTimeout = (ushort)IDontWork;
			// TopBlock leaves bit 64 clear, so ResolveDns returns true.
			LocaleProperty = TopBlock ? (byte)0: (byte)64;
			StateHandler = 0;
			}
		#endregion
		#region Overrides
		internal override int SubValue
			{
			get {return 0x0208;}
			}
		#endregion
		#region Public properties
		internal int HeaderText
			{
			// Without bit 128 the stored index is ignored and 0 is returned. Setting any value,
			// even 0, turns bit 128 on.
			get { if (GetFormToken()) return StateHandler; return 0; }
			set { LocaleProperty |= 128; StateHandler = value; }
			}

		internal ushort WriteTimeout
			{
			get { return TfPosition; }
			set
				{
				if (value > CustomerDTO.CanWrite) value = (ushort)CustomerDTO.CanWrite; 
				if (value < 0) value = 0;
				TfPosition = value;
				}
			}
		#endregion
		#region Public Methods
		internal void RemoveItemRec()
			{
			LocaleProperty |= 64;
			}
		internal void GetExpectedSet()
			{
			LocaleProperty = (byte) (LocaleProperty & ~64);
			}

		/// <summary>
		/// Adjusts bits 16 and 32 against the target level PersistNull - 1. For PersistNull 2: a
		/// stored level of 0 changes nothing; a stored 1 clears both bits, or sets 16 and clears 32
		/// when TypeResolver is true; a stored 3 sets 32.
		/// </summary>
		internal void GetLogger(int PersistNull, TCollapseChildrenMode SensorReading, bool TypeResolver)
			{
			int old = SecondReadMore();
			if (old == 0)
				return;

			int userLevel = PersistNull - 1;
			if (old < userLevel || (old == userLevel && !TypeResolver))
				{
				LocaleProperty &= unchecked((byte)~(32 + 16));
				return;
				}

			if (old == userLevel && TypeResolver)
				{ //collapse to level
				LocaleProperty &= unchecked((byte)~32);
				LocaleProperty |= 16;
				return;
				}

			LocaleProperty |= 32; //outline level contains children.
			// Modes other than Collapsed and Expanded leave bit 16 as it was.
			if (TypeResolver)
				{
				if (SensorReading == TCollapseChildrenMode.Collapsed)
					LocaleProperty |= 16;
				else if (SensorReading == TCollapseChildrenMode.Expanded)
					{
					LocaleProperty &= unchecked((byte)~16);
					}
				}
			}
		internal void ParsePath(bool Attendance)
			{
			if (Attendance) LocaleProperty |= 32; 
			else LocaleProperty &= unchecked((byte)~32); 
			}
		internal bool ResolveDns()
			{
			return !((LocaleProperty & 64) == 64);
			}
		internal bool CloneTo()
			{
			return (LocaleProperty & 16) == 16;
			}
		internal bool GetCORVersion()
			{
			return (LocaleProperty & 32) == 32;
			}
		internal bool GetFormToken()
			{
			return (LocaleProperty & 128) == 128;
			}
		/// <summary>
		/// False only when the hidden bit equals PrimaryMail, no other option bit is set, and the
		/// height equals UnsavedValue. For example, byte 32, PrimaryMail true and a matching height
		/// give false.
		/// </summary>
		internal bool Overloaded(int UnsavedValue, bool PrimaryMail)
			{
			bool cs = (LocaleProperty & 32) != 0;
			bool diffCs = PrimaryMail != cs;

			return ((LocaleProperty & ~32) != 0 || diffCs || WriteTimeout != UnsavedValue);
			}
		
		internal int RemoveSection()
			{
			// Bit 8 is always set in the written word: byte 0x22 gives 0x0122.
			return (ushort)(LocaleProperty + 0x100);
			}

		internal void StringEscaping(int PaidDate)
			{
			LocaleProperty = (byte)(PaidDate & 0xFF);
			}
		internal void BuildRoute(int IsDefaultPort)
			{
			// Only bits 0-2 are replaced; a level of 9 wraps to 1.
			LocaleProperty = (byte)((LocaleProperty & 0xF8) | (IsDefaultPort & 0x7));
			}
		internal int SecondReadMore()
			{
			return LocaleProperty & 7;
			}
		internal void FakeUsers(FileActions AdminDistrict2, InstanceProxy IdProperty, int RoomType, int DefaultPoint, int AggregateType, uint PrivateData, uint HoistedReturn)
			{
			// Clamps the range. With RoomType 2, DefaultPoint 9, PrivateData 0 and HoistedReturn
			// 20, the range becomes 2..10, and the start never exceeds the end.
			if (PrivateData < RoomType) PrivateData = (ushort)RoomType;
			if (HoistedReturn > DefaultPoint + 1) HoistedReturn = (ushort)(DefaultPoint + 1);
			if (PrivateData > HoistedReturn) PrivateData = HoistedReturn;

			WriteMembers(AdminDistrict2, IdProperty, AggregateType, PrivateData, HoistedReturn);
			}
		#endregion
		#region Protected Methods
		protected override StartReader GetVimCatalog(ClientMap RChevronToken)
			{
			// The base result must be a StageEntry, or the cast throws InvalidCastException.
			return (StageEntry)base.GetVimCatalog(RChevronToken);
			}
		#endregion
		#region Internal methods
		internal override void GetImports(
			FileActions NestedStruct,
			InstanceProxy MTA2STA,
			int IsListCreated)
			{
			// This path always throws; records of this type are written through WriteMembers or
			// RegisterFile.
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			}

		internal void WriteMembers(FileActions UniqueId, InstanceProxy LocalTime, int County, uint PropertyMapped, uint IsSpecialCss)
			{
			// The header carries the same id that SubValue returns and the length from
			// PullWrapped. The words that follow must stay in this order.
			UniqueId.AddSubClassMap(0x0208, (ushort)PullWrapped());
			UniqueId.EndOfLine3(County);
			UniqueId.TestFloat((ushort) PropertyMapped);
			UniqueId.TestFloat((ushort) IsSpecialCss);
			ushort w = WriteTimeout;
			if (w > CustomerDTO.CanWrite) w = (ushort)CustomerDTO.CanWrite; 
			UniqueId.TestFloat(w);
			UniqueId.TestFloat(0);
			UniqueId.TestFloat(RequestedType);
			UniqueId.TestFloat((ushort)RemoveSection());
			// When bit 128 is clear, format index 15 is written.
			int xf = GetFormToken()? LocalTime.BasicDefault(StateHandler): 15;
			OrderDao.IfDelete(xf);
			UniqueId.TestFloat(VisitAggregate(xf));
			}
		internal ushort VisitAggregate(int AllDayLower)
			{
			// Mirrors the decoding of offset 14 in the byte constructor: index 15 with
			// IsOneInteger set packs to 0x100F.
			return ((ushort)(AllDayLower + (IsOneInteger ? 0x1000 : 0) + (AboutMe ? 0x2000 : 0) + (FileChunks ? 0x4000 : 0)));
			}

		internal override byte NumberBasic()
			{
			return 8;
			}

		internal override void RegisterFile(OtherSource TryStart, int IsBsonMaxKey, RgbaFunction NoWildcardUri)
			{
			// Values above 0x3FFF write nothing at all.
			if (IsBsonMaxKey > 0x3FFF) return;
			TryStart.ParseCode(8);
			TryStart.ConvertToBson((ushort)(IsBsonMaxKey));
			ushort width = WriteTimeout;
			if (width > CustomerDTO.CanWrite) width = (ushort)CustomerDTO.CanWrite; 
			TryStart.ConvertToBson(width);
			ushort options = 0;
			// Bit 1 is set when the hidden flag (32) is set, whether or not a format is set.
			if (GetCORVersion()) options |= 1;
			TryStart.ConvertToBson(options);
			// HeaderText is 0 when no format is present, and ClearLocation maps any out-of-range
			// index to 0.
			TryStart.ConvertToBson(NoWildcardUri.ClearLocation(HeaderText));
			}

		internal override int PullWrapped()
			{
			// Adds 12 to the size that the base reports.
			return base.PullWrapped() + 12;
			}
		internal void EmitMain(RoundFixture StartTimeUtc)
			{
			// FnDo11 is passed by ref, so DelayBind may replace the field.
			TCodeNameRecord.DelayBind(ref FnDo11, StartTimeUtc);
			}

		#endregion

		}
internal class ResolveVisitor: IDisposable
	{
		private TFlxFont[] Statements;
		private readonly DockedPane Statement;
		private readonly DisposeHandler FSignaler;
		
		/// <summary>
		/// Fonts are cached once here, so later changes to the formats are not seen by this
		/// instance.
		/// </summary>
		internal ResolveVisitor(DockedPane Studio)
		{
			Statement = Studio;
			FSignaler = new DisposeHandler();
			ReadOverrides();  
		}
		private void ReadOverrides()
		{
			Statements = new TFlxFont[Statement.Products.NameList];
			for (int i = 0; i < Statements.Length; i++)
			{
				// Each format index i maps to the font that its format refers to.
				int fontIndex = Statement.Products[i].TryGetValue(Statement.TranslationKey);
				Statements[i] = Statement.TranslationKey[fontIndex].ListQueues();
			}
		}

		/// <summary>
		/// Returns 0 for null or empty text, when layout produces no lines, and for ranges spanning
		/// more than one column.
		/// </summary>
		internal int InSearch3(int LanguageParser, int SelectKeyword, TRichString FormattedPhone, int PropertyMaps, ExcelFile TenantId, double MojePrezime, double ScopeCompleted, MARGINS BaseText)
		{
			if (FormattedPhone == null || FormattedPhone.Length == 0) return 0;
			FubuMode opts = Statement.Products[PropertyMaps];
			
			bool grow;
			double rotation = PageHandler.ToStreamHead(opts.DateTime2, out grow, TenantId.SheetIsRightToLeft);
			TUIFont fnt = FSignaler.UrlOverride.PartialScope(Statements[PropertyMaps], 1);
			
			TXlsCellRange boundaries = TenantId.CellMergedBounds(LanguageParser, SelectKeyword);
			AARole AARoles = new AARole();

			TUISize size;
			ToolBarLabel autoHeight = new ToolBarLabel();

			// With a CellMarginFactor of 10, the margin is 7.2.
			double margin = TenantId.CellMarginFactor*72.0 /100;
			double constrainedWidth = 0; //0 = no wrap.
					
			// The replacement modifies the caller's TRichString itself, not a copy.
			if (!opts.ResolvedLinkTo && FormattedPhone.Value != null)
			{
				if (BsonInt64.CheckResult(FormattedPhone.Value, '\n'))
					FormattedPhone.Value = FormattedPhone.Value.Replace('\n', '\0');
			}

			// Since && binds tighter than ||, the width is unconstrained unless the rotation is
			// ±90 and ResolvedLinkTo is true. In that case the limit is the summed merged row
			// heights divided by MojePrezime, minus two margins.
			if (rotation != 90 && rotation!= -90 || !opts.ResolvedLinkTo)
				constrainedWidth = 1E6;
			else
			{
				TUIRectangle mergedSpace = new TUIRectangle();

				for (int c = boundaries.Top; c <= boundaries.Bottom; c++)
					mergedSpace.Height += TenantId.GetRowHeight(c, true) / (MojePrezime);

				constrainedWidth = mergedSpace.Height - 2 * margin;
			}

			NodeType tw = new NodeType(FormattedPhone, (TFlxReadingOrder) opts.CurrentPalette);
			ConstantFold.SetupFixtures(FSignaler.Constant, FSignaler.UrlOverride, 1, tw, fnt, constrainedWidth, AARoles, out size, grow, autoHeight, null);
			if (AARoles.Count <= 0) return 0;

			double totalWidth = 0;
			double maxWidth = 0;
			int count = AARoles.Count;
			for (int i = 0; i < count; i++)
			{
				totalWidth += AARoles[i].BytesPerRead;
				if (AARoles[i].AutoGenerated > maxWidth)
					maxWidth = AARoles[i].AutoGenerated;

			}

			if (rotation != 0)
			{
				// The local named cos holds the sine. The result is maxWidth·cos(r) +
				// totalWidth·|sin(r)|, so at 90° it is about totalWidth.
				double cos = Math.Sin(rotation * Math.PI / 180);
				double sin = Math.Cos(rotation * Math.PI / 180);

				maxWidth = maxWidth * sin + totalWidth * Math.Abs(cos);
			}

			double rotationSpace = 0 ; //Angle = 90
			if (opts.RawDocuments != 0) rotationSpace = opts.RawDocuments * 3 * ExcelMetrics.GetFont0SpaceWidth(TenantId) * 0.743;

			// Example: scale 1, maxWidth 50, margin 7.2 and no indent give 50 + 28.8 = 78.8,
			// rounded up to 79.
			int width = (int)Math.Ceiling(ScopeCompleted * (maxWidth + 4 * margin + rotationSpace));

			if (boundaries.ColCount > 1)
			{
				// Multi-column ranges are queued in BaseText, when one is given, instead of
				// returning a width.
				if (BaseText != null)
					BaseText.Add(new UrlNewTarget(boundaries, width));
				return 0;
			}

			if (width < 0) width = 0;
			return width;
		}

		public void Dispose()
		{
			FSignaler.Dispose();
			GC.SuppressFinalize(this);
		}
	}

   [AtomicLong("Object", "TCellValue")]
   internal abstract class KnownTypeCode
   {

      #region Variables
      /// <summary>
      /// True if the comparison is case insensitive.
      /// </summary>
      protected readonly bool TadaFace;

      /// <summary>
      /// When true, formula cells match only at the top-left of their span and are compared by
      /// their Text.
      /// </summary>
      protected readonly bool UseGrouping;

      /// <summary>
      /// When true, only whole matches count, and the substring test is skipped.
      /// </summary>
      protected readonly bool DetermineMode;

      /// <summary>
      /// How to compare the values
      /// </summary>
      private readonly StringComparison AliasScope;

      /// <summary>
      /// We store the comparisson object here so we do not keep boxing inside the loop.
      /// </summary>
      protected object EditOpts;

      /// <summary>
      /// We store if the comparisson is with a datetime here so we do not keep boxing inside the loop.
      /// </summary>
      protected bool NestedPublic;

      /// <summary>
      /// We store if the comparisson is with a string here so we do not keep boxing inside the loop.
      /// </summary>
      private readonly string PNumbers;

      protected object JobgroupField;
      protected string BoundElement;
      protected string ChangedSubject;

      // True if we need to use the Raw value of the cell for comparisons
      protected bool RunnerRaw;
      #endregion

      internal abstract void TryReadNext();
      internal abstract bool LocateOrder(ExcelFile DebuggeeState, object SchedulerType, int BuiltinType, int WhileToken, bool TheBool1);


      internal KnownTypeCode(bool CaseToken, object ChildProperty, bool SomeField1, bool Values4, bool ImageSource)
      {
	      RunnerRaw = CaseToken;
	      JobgroupField = ChildProperty;
	      NestedPublic = ChildProperty is DateTime;
	      // If conversion yields null, ChangedSubject and BoundElement stay null and only null
	      // cells can match.
	      EditOpts = TExcelTypes.ConvertToAllowedObject(ChildProperty, CaseToken);
	      PNumbers = ChildProperty as string;

	      TadaFace = SomeField1;
	      if (SomeField1)
	         AliasScope = StringComparison.OrdinalIgnoreCase;
	      else 
	         AliasScope = StringComparison.Ordinal;
	      UseGrouping = Values4;
	      DetermineMode = ImageSource;

	      if (EditOpts != null) 
	      {
		      ChangedSubject = JobgroupField.ToString();
		      BoundElement = ChangedSubject.ToUpper();
	      }
      }

      /// <summary>
      /// Example with a case-insensitive search for "ab": cell "AB" matches whole, so the final
      /// argument is false; cell "xABy" matches as a substring, so LocateOrder receives true.
      /// </summary>
      internal virtual bool GetNoneIntent(ExcelFile IsChildContext, object SessionState, int Business, int Extrainfo)
      {
	      object initialObj = SessionState; 
	      if (UseGrouping)
	      {
		      TFormula frm = SessionState as TFormula;
		      if (frm != null)
		      {
			      if (!frm.Span.IsTopLeft) return false;

			      initialObj = frm.Text;
		      }
	      }

	      if (EditOpts == null)
		      return (initialObj == null && LocateOrder(IsChildContext, initialObj, Business, Extrainfo, false));
	
	      if (initialObj == null) return false;
	      if (PNumbers != null)
	      {
		      string sValue = initialObj as string;
		      if (sValue != null && string.Equals(sValue, PNumbers, AliasScope)) return LocateOrder(IsChildContext, initialObj, Business, Extrainfo, false);
		      if (DetermineMode) return false;
	      }
	      else
	      {
		      // A non-string value counts only when DefineSection agrees; otherwise, unless
		      // DetermineMode is set, it falls back to the text comparison.
		      if (EditOpts.Equals(initialObj))
		      {
			      if (DefineSection(IsChildContext, Business, Extrainfo, initialObj)) return LocateOrder(IsChildContext, initialObj, Business, Extrainfo, false);
		      }
		
		      if (DetermineMode) return false;
	      }

	      string sComp = initialObj.ToString();
	      if (TadaFace)
	      {
		      if (sComp.IndexOf(BoundElement, StringComparison.OrdinalIgnoreCase) >= 0)
			      return LocateOrder(IsChildContext, initialObj, Business, Extrainfo, !string.Equals(sComp, BoundElement, StringComparison.OrdinalIgnoreCase));
	      }
	      else
	      {
		      if (sComp.IndexOf(ChangedSubject, StringComparison.Ordinal) >= 0)
			      return LocateOrder(IsChildContext, initialObj, Business, Extrainfo, !string.Equals(sComp, ChangedSubject, StringComparison.Ordinal));
	      }
	      return false;
      }

      private bool DefineSection(ExcelFile InputItems, int ToPath, int Truncated, object HashBitLength)
      {
	      // Non-double values pass. A double passes only if its cell's date-or-time format agrees
	      // with whether the search object was a DateTime, so 45000.0 in a plain number format
	      // fails a DateTime search.
	      if (!(HashBitLength is double)) return true;
	
	      bool isNumericD = TFlxNumberFormat.HasDateOrTime(InputItems.GetFormat(InputItems.GetCellFormat(ToPath, Truncated)).Format);
	      return (isNumericD && NestedPublic || !isNumericD && !NestedPublic);			
      }
   }
}
