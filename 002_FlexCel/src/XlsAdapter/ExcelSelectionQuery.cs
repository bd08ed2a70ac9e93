/*
 * Keeps a list of entries ordered by a numeric key, finds them by binary search, and writes them
 * through a RenderStatus as a header followed by one fixed-size block per entry, capped at a
 * per-list limit. ResolveFlags chooses which entries fall inside a range's Top..Bottom, and it
 * inserts, removes and shifts keys as rows move. Combinator stores 56 color values in its byte
 * data and mirrors them in two color arrays and an ARGB lookup that GetFileSet keeps in step.
 * SimpleQuery reads and writes four integers at fixed byte offsets.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
#region CIndex
	/// <summary>
	/// Allows to set CIndex into an easy to use collection
	/// </summary>
	internal abstract class SortTypeFlag<T> :CsrfToken
		where T: ByteSerializer
   {
   #region Private Members
		/// <summary>
		/// Limit on how many entries are written. RunTestIn, SetError and AppendRecordTo clamp to
		/// it, or throw when NextTableName is set.
		/// </summary>
		protected int TypeIdentity;
		/// <summary>
		/// Record identifier passed to ParseComment when writing; the subclass sets it.
		/// </summary>
		protected int CommentsStack;

		/// <summary>
		/// Writes SettingName entries starting at sorted index ItemsInflight. The header length is
		/// 2 + SettingName * AnimalProperty, so 3 entries give 2 + 3 * AnimalProperty. The checked
		/// casts throw if a value exceeds ushort.
		/// </summary>
		private void ApplyTo(RenderStatus IndexBounds, BsonInfo RankCodeKey, int ItemsInflight, int SettingName)
		{
			if (SettingName <= 0) return;
			// ItemsInflight was computed against the sorted order, so the list must be in that
			// order when the entries are written.
			AsNormal(); //it should already be sorted, but just in case.

			IndexBounds.ParseComment((ushort)CommentsStack,  checked((ushort)(2 + SettingName * ByteSerializer.AnimalProperty)));
			IndexBounds.CalcChunkNum(checked((ushort)SettingName));

			for (int i = ItemsInflight; i < checked(ItemsInflight + SettingName); i++)
				IndexBounds.ExceptionTest1(InlineSwitch[i].GetSizeInBytes(), ByteSerializer.AnimalProperty);
		}

		/// <summary>
		/// The base version only sorts and sets the start to -1 ("not found"). Overrides fill in
		/// the start index and count for the range.
		/// </summary>
		protected virtual void ThirdAction(TXlsCellRange BearerToken, ref int SortFly, ref int Member6)
		{
			AsNormal();
			SortFly = -1;
		}

		/// <summary>
		/// True only right after AsNormal. PolySort and SetLogFactory clear it, so BuildAndQuery
		/// sorts again before searching.
		/// </summary>
		protected bool DefaultCodecs;
		/// <summary>
		/// Reusable search probe whose key is overwritten on each BuildAndQuery. A subclass must
		/// create it before any search.
		/// </summary>
		protected T VideoGreeting;
	#endregion
		protected List<T> InlineSwitch;

		public abstract void SetLogFactory(int ExecutionTimeout, int Column, int StartMarker, bool ServerInstance);

		internal SortTypeFlag(int RefreshPeriod)
		{
			TypeIdentity = RefreshPeriod;
			DefaultCodecs = false;
			InlineSwitch = new List<T>();
		}


		/// <summary>
		/// Clears the sorted flag because the new value may break key order.
		/// </summary>
		protected void PolySort(T OutTest, int Report3)
		{
			InlineSwitch[Report3] = OutTest;
			DefaultCodecs = false;
		}


		internal T this[int Ver3]
		{
			get {return InlineSwitch[Ver3];}
			set {PolySort(value, Ver3);}
		}

		public ByteSerializer MakeCamelCase(int ValueEvent)
		{
			return (ByteSerializer)InlineSwitch[ValueEvent];
		}


		public int Compensate()
		{
			return InlineSwitch.Count;
		}

		/// <summary>
		/// Entry count clamped to the limit, for example 1500 entries with a limit of 1023 gives
		/// 1023.
		/// </summary>
		public int RunTestIn()
		{
			return (InlineSwitch.Count < TypeIdentity) ? InlineSwitch.Count : TypeIdentity;
		}

		public bool ReadText()
		{
			return (InlineSwitch.Count > TypeIdentity);
		}

		internal void Successor()
		{
			InlineSwitch.Clear();
		}

		internal void AsNormal()
		{	//we don't want to generate an exception on sort, as sort is usually used on GetSizeInBytes or opposite.
			InlineSwitch.Sort();
			DefaultCodecs = true;
		}

		/// <summary>
		/// Returns true on an exact match. Strength gets the match index or the insertion point:
		/// for keys 2, 5, 9 and a search for 6, BinarySearch returns ~2, so Strength is 2 and the
		/// result is false.
		/// </summary>
		internal bool BuildAndQuery(int PolymorphicArray, out int Strength)
		{
			if (!DefaultCodecs) AsNormal();

			VideoGreeting.NumberMoved = PolymorphicArray;

			int Result1 = InlineSwitch.BinarySearch(0, InlineSwitch.Count, VideoGreeting, null);
			bool Exact = Result1 >= 0;
			if (Result1 < 0) Result1 = ~Result1;

			Strength = Result1;
			return Exact;
		}



		/// <summary>
		/// Byte size for a count of entries: 0 when there are none, else 6 + count *
		/// AnimalProperty. It must agree with what ApplyTo writes.
		/// </summary>
		internal static long SeqCountWorks(int BlargMinus2)
		{
			if (BlargMinus2 == 0) return 0;
			return checked(6 + BlargMinus2 * ByteSerializer.AnimalProperty);
		}

		/// <summary>
		/// A null range writes the clamped list; otherwise only the entries inside the range are
		/// written.
		/// </summary>
		internal void GetDiskIo(RenderStatus VersionMinor, BsonInfo DefaultLocator, TXlsCellRange AsBsonSymbol)
		{
			if (AsBsonSymbol == null) SetError(VersionMinor, DefaultLocator);
			else AppendRecordTo(VersionMinor, DefaultLocator, AsBsonSymbol);
		}

		internal void SetError(RenderStatus IsRemoveOn, BsonInfo OuterSelector)
		{
			if (Compensate() > TypeIdentity)
			{
				if (OuterSelector.NextTableName)
					XlsMessages.ThrowException(XlsErr.ErrTooManyPageBreaks);

				if (FlexCelTrace.Enabled) FlexCelTrace.Write(new TXlsTooManyPageBreaksError(XlsMessages.GetString(XlsErr.ErrTooManyPageBreaks), IsRemoveOn.BirthdayDate));
			}
			// RunTestIn already clamps to the limit, so only the first TypeIdentity entries are
			// written.
			ApplyTo(IsRemoveOn, OuterSelector, 0, RunTestIn());
		}

		internal void AppendRecordTo(RenderStatus SmtpServer, BsonInfo DoubleProperty, TXlsCellRange SpaRoom9)
		{
			int nu1 = 0;
			int nu2 = 0;
			ThirdAction(SpaRoom9, ref nu1, ref nu2);
			// An over-limit count either throws or is cut to the limit, and the trace records the
			// error.
			if (nu2 > TypeIdentity)
			{
				if (DoubleProperty.NextTableName) XlsMessages.ThrowException(XlsErr.ErrTooManyPageBreaks);
				else nu2 = TypeIdentity;

				if (FlexCelTrace.Enabled) FlexCelTrace.Write(new TXlsTooManyPageBreaksError(XlsMessages.GetString(XlsErr.ErrTooManyPageBreaks), SmtpServer.BirthdayDate));
			}

			ApplyTo(SmtpServer, DoubleProperty, nu1, nu2);
		}

		/// <summary>
		/// Size counterpart of GetDiskIo. It takes the same null/range branch so the computed size
		/// matches the written bytes.
		/// </summary>
		internal long TestSpecDivide(TXlsCellRange ForwardEmails) 
		{
			return (ForwardEmails == null) ? PopLocalMinima() : AliasesAre(ForwardEmails);
		}

		internal long PopLocalMinima()
		{
			return SortTypeFlag<T>.SeqCountWorks(RunTestIn());
		}

		internal long AliasesAre(TXlsCellRange ProactiveState)
		{
			int nu1 = 0;
			int nu2 = 0;
			ThirdAction(ProactiveState, ref nu1, ref nu2);

			if (nu2 > TypeIdentity) nu2 = TypeIdentity;
			return SortTypeFlag<T>.SeqCountWorks(nu2);
		}
   }
#endregion

#region ColFormat
	internal class ResolveFlags : SortTypeFlag<CharConstant>
	{
	#region Private Members
		/// <summary>
		/// Scans the first RunTestIn sorted entries. ListenPort becomes the first index with key
		/// &gt;= Top and LastIx the last with key &lt;= Bottom. For keys 2, 5, 9 and range 4..8,
		/// both are 1, giving a count of 1.
		/// </summary>
		protected override void ThirdAction(TXlsCellRange TaskIndexes, ref int ListenPort, ref int Emptyweight)
		{
			base.ThirdAction(TaskIndexes, ref ListenPort, ref Emptyweight);

			int LastIx = -1;
			for (int i = 0; i < RunTestIn(); i++)
			{
				if (ListenPort < 0 && InlineSwitch[i].QueryOrLambda >= TaskIndexes.Top) ListenPort = i;
				if (InlineSwitch[i].QueryOrLambda <= TaskIndexes.Bottom) LastIx = i;
			}
			if (ListenPort >= 0 && LastIx >= 0 && ListenPort <= LastIx)
			{
				Emptyweight = LastIx - ListenPort + 1;
				return;
			}
			// No entry lies in the range, so a count of 0 makes ApplyTo write nothing.
			ListenPort = 0;
			Emptyweight = 0;
		}

   #endregion

	#region Constructor

		internal ResolveFlags() : base(1023)
		{
			CommentsStack = 3 + 24;
            VideoGreeting = new CharConstant(0, 0, 0, false, false);
		}
   #endregion

	#region Public Methods

		/// <summary>
		/// Merges the source's items: keys already present are skipped, and new ones go in at their
		/// binary-search position so order holds.
		/// </summary>
		internal void GeneratedSqlIs(ReadEventsBody DocType)
		{
			int Result1;
			for (int set = 0; set < DocType.StartYear; set++)
			{
				if (BuildAndQuery(DocType.RenderChildren(set), out Result1)) continue;
				InlineSwitch.Insert(Result1, DocType.OutlineField(set));
			}
		}

		/// <summary>
		/// Adds an entry for the key only when none exists, inserted at its sorted position.
		/// </summary>
		internal void EscapeHtml(int SubCategory, bool Humidity)
		{
			int Result1;
			if (BuildAndQuery(SubCategory, out Result1)) return;
			InlineSwitch.Insert(Result1, new CharConstant(SubCategory, 0, FlxConsts.Max_Columns,  false,  Humidity));
		}

		public override void SetLogFactory(int UriElements, int MinVersion, int Supported, bool TestContext)
		{
			// Appends without sorting and clears the sorted flag; a later BuildAndQuery or write sorts the
			// list again.
			InlineSwitch.Add(new CharConstant(UriElements, MinVersion, Supported,  false,  TestContext));
			DefaultCodecs = false;
		}

		/// <summary>
		/// Removes the entry only on an exact key match.
		/// </summary>
		internal void CreateFromName(int RouteType)
		{
			int Result1;
			if (BuildAndQuery(RouteType, out Result1)) InlineSwitch.RemoveAt(Result1);
		}

		internal void GetStatistics(ResolveFlags EndRegexType)
		{
			if (EndRegexType == null) return;
			// Adding to the same list being read would grow Compensate() on every step of the
			// loop.
			if (EndRegexType.InlineSwitch == InlineSwitch) XlsMessages.ThrowException(XlsErr.ErrInternal);

			for (int i = 0; i < EndRegexType.Compensate(); i++)
				InlineSwitch.Add(EndRegexType[i].NewCombGuid());
		}

		/// <summary>
		/// Adds BodyHandler to every key from DarkColor on, bounded by Max_Rows. An entry exactly
		/// at DarkColor with QsRsrcs set keeps its key. For keys 3, 7, 10, DarkColor 7 and
		/// BodyHandler 2, 10 becomes 12, and 7 becomes 9 unless QsRsrcs is set.
		/// </summary>
		internal void WriteInt32(int DarkColor, int BodyHandler)
		{
			int Result1;
			BuildAndQuery(DarkColor, out Result1);
			if (Result1 < Compensate() && Result1 >= 0 && InlineSwitch[Result1].QsRsrcs && InlineSwitch[Result1].QueryOrLambda == DarkColor) Result1++;
			for (int i = Result1; i < Compensate(); i++)
				TYPE_ENUM.ModelDirective(ref InlineSwitch[i].QueryOrLambda, BodyHandler, FlxConsts.Max_Rows, XlsErr.ErrTooManyRows);
		}

		/// <summary>
		/// Removes keys in [IsBase, IsBase + ThirdOne) and lowers later keys by ThirdOne. With
		/// IsBase 5 and ThirdOne 3, keys 5, 6 and 7 go and 9 becomes 6.
		/// </summary>
		internal void OpenViewStream(int IsBase, int ThirdOne)
		{
			int Result1;
			BuildAndQuery(IsBase, out Result1);
			if (Result1 < Compensate() && Result1 >= 0 && InlineSwitch[Result1].QsRsrcs && InlineSwitch[Result1].QueryOrLambda == IsBase) Result1++;
			// Walking backward keeps RemoveAt from shifting entries not yet visited.
			for (int i = Compensate() - 1; i >= Result1; i--)
			{
				if (InlineSwitch[i].QueryOrLambda < IsBase + ThirdOne)
				{
					InlineSwitch.RemoveAt(i);
					continue;
				}
				CharConstant Fmt1 = InlineSwitch[i];
				Fmt1.QueryOrLambda = checked(Fmt1.QueryOrLambda - ThirdOne);
			}
		}

		internal bool MoveCaretDown2(int EventNumber)
		{
			int nu1;
			return BuildAndQuery(EventNumber, out nu1);
		}
	#endregion

	}
#endregion

#region Palette
	internal class Combinator :ToplevelBlock
	{
		#region Private Methods
		/// <summary>
		/// Set of ARGB values in the palette; the string values are unused. It lets NoValueLoose
		/// answer with one lookup.
		/// </summary>
		private readonly Dictionary<int,string> NextWriteID;
		private readonly TUIColor[] Outbound;
		private readonly TLabColor[] Transactional;

		/// <summary>
		/// The 56 default values that ReadFixedArg stores.
		/// </summary>
		private static readonly long[] ReaderPosition = new long[] {0x000000, 0xFFFFFF, 0x0000FF, 0x00FF00, 0xFF0000, 0x00FFFF, 0xFF00FF, 0xFFFF00, 
							0x000080, 0x008000, 0x800000, 0x008080, 0x800080, 0x808000, 0xC0C0C0, 0x808080, 
							0xFF9999, 0x663399, 0xCCFFFF, 0xFFFFCC, 0x660066, 0x8080FF, 0xCC6600, 0xFFCCCC, 
							0x800000, 0xFF00FF, 0x00FFFF, 0xFFFF00, 0x800080, 0x000080, 0x808000, 0xFF0000, 
							0xFFCC00, 0xFFFFCC, 0xCCFFCC, 0x99FFFF, 0xFFCC99, 0xCC99FF, 0xFF99CC, 0x99CCFF, 
							0xFF6633, 0xCCCC33, 0x00CC99, 0x00CCFF, 0x0099FF, 0x0066FF, 0x996666, 0x969696, 
							0x663300, 0x669933, 0x003300, 0x003333, 0x003399, 0x663399, 0x993333, 0x333333};

		/// <summary>
		/// Builds a buffer with the count 56 at offset 0 and each value in 4 bytes starting at
		/// offset 2, so entry i lies at 2 + 4 * i.
		/// </summary>
		internal static Combinator ReadFixedArg()
		{
			byte[] nu1 = new byte[2 + 4*56];

			MergeResult.EditColor(nu1, 0, 56); 
			for (int i = 0; i < 56; i++)
				MergeResult.DeleteStream(nu1, 2 + i * 4, ReaderPosition[i]);

			return new Combinator(0x92, nu1, null);
		}

		#endregion

		/// <summary>
		/// Changes on every GetFileSet call and wraps to int.MinValue instead of overflowing.
		/// </summary>
		public int ScriptPacks;


		#region Internal Methods
		/// <summary>
		/// Bounds-checked read of entry LeftMargins at offset 2 + 4 * index, for example index 3
		/// reads offset 14.
		/// </summary>
		internal long LogUnformatted(int LeftMargins)
		{
			if (LeftMargins >= Fullscreen || LeftMargins < 0) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, LeftMargins, "Palette Color Index", 0, Fullscreen - 1);
			return ParseLong(checked(2 + LeftMargins * 4));
		}

		/// <summary>
		/// Writes the color into the byte data, then updates both arrays and the ARGB lookup.
		/// </summary>
		public void GetFileSet(int ThisVariable, TUIColor UserService)
		{
			long Col = TUIColor.TestOutReduce(UserService.ToArgb());
			if (ThisVariable >= Fullscreen || ThisVariable < 0) XlsMessages.ThrowException(XlsErr.ErrTooManyEntries, ThisVariable, Fullscreen - 1);
			GetKeyInput(checked(2 + ThisVariable * 4), Col);

			// Removes the old color, when no other entry still uses it, before adding the new one
			// so that NoValueLoose stays in sync with the palette.
			int OldArgb = Outbound[ThisVariable].ToArgb();
			Outbound[ThisVariable] = UserService;
			Transactional[ThisVariable] = (TLabColor)UserService;
			bool StillUsed = false;
			for (int i = 0; i < Outbound.Length; i++)
				if (Outbound[i].ToArgb() == OldArgb) StillUsed = true;
			if (!StillUsed) NextWriteID.Remove(OldArgb);
			NextWriteID[Outbound[ThisVariable].ToArgb()] = string.Empty;

			if (ScriptPacks < int.MaxValue) ScriptPacks++;
			else ScriptPacks = int.MinValue;
		}
		#endregion

		#region Public Methods
		public TUIColor TestValidate(int AstNodes)
		{
			if (AstNodes >= Fullscreen || AstNodes < 0) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, AstNodes, "Palette Color Index", 0, Fullscreen - 1);
			return Outbound[AstNodes];
		}

		public TLabColor TestBitwiseNot(int Uptime)
		{
			if (Uptime >= Fullscreen || Uptime < 0) XlsMessages.ThrowException(XlsErr.ErrXlsIndexOutBounds, Uptime, "Palette Color Index", 0, Fullscreen - 1);
			return Transactional[Uptime];
		}

		public bool NoValueLoose(TUIColor AppContainer)
		{
			return NextWriteID.ContainsKey(AppContainer.ToArgb());
		}
		#endregion


		#region Constructor
		/// <summary>
		/// Default palette built from the table. The constructor copies its tail when given data
		/// that is too short.
		/// </summary>
		internal static readonly Combinator OutOfMemory = ReadFixedArg();
		internal static int Fullscreen {get {return 56;}}

		internal Combinator(int ExtentHeight, byte[] Opener, TFormulaChain FooterView) :base(ExtentHeight, Opener, FooterView)
		{
			// The defaults buffer is always full with a count of 56, so building OutOfMemory never
			// reaches this branch, which reads OutOfMemory before it is assigned. Shorter data
			// gets count 56 and default entries after its own bytes.
			if (TextConvert.Length < 2 + 4 * 56 || Calculate(0) < 56)
			{        
				byte[] Temp = new byte[ 2 + 4*56];
				TestFloat(0, 56);

				System.Array.Copy(TextConvert, 0, Temp, 0, TextConvert.Length);
				System.Array.Copy(Combinator.OutOfMemory.TextConvert, TextConvert.Length, Temp, TextConvert.Length, Temp.Length - TextConvert.Length);
				TextConvert = Temp;
			}

			NextWriteID = new Dictionary<int, string>();
			Transactional = new TLabColor[56];
			Outbound = new TUIColor[56];
			for (int i = 0; i < 56; i++)
			{
				// Forces the alpha byte to opaque before caching the color.
				TUIColor NameList = TUIColor.CreateBindings(unchecked((int)0xFF000000) | TUIColor.TestOutReduce(LogUnformatted(i)));
				Transactional[i] = (TLabColor)NameList;
				Outbound[i] = NameList;
				NextWriteID[NameList.ToArgb()] = string.Empty; //so we get faster NoValueLoose.
			}
		}
		#endregion

		#region Utility Methods

		/// <summary>
		/// True only when every one of the 56 entries equals the default palette.
		/// </summary>
		internal bool ImportLessFile()
		{
			for (int i = 0; i < Fullscreen; i++)
			{
				if (OutOfMemory.LogUnformatted(i) != LogUnformatted(i)) return false;
			}
			return true;
		}
		#endregion	
	}
#endregion

#region Prefs
	internal class OneSettings : ToplevelBlock
	{
		internal OneSettings(int InsertionTime, byte[] AllowDropOrder, TFormulaChain InitCount)
			:base(InsertionTime, AllowDropOrder, InitCount)
		{

		}
	}
#endregion

#region Hpages
	internal class SimpleQuery : OneSettings
	{
		internal SimpleQuery(int ExamplePrefix, byte[] SkillMode, TFormulaChain MovedItems)
			:base(ExamplePrefix, SkillMode, MovedItems)
		{

		}

		/// <summary>
		/// Each property reads or writes an integer at byte offset 0, 2, 4 or 6 of the record data.
		/// </summary>
		internal int RawJson
		{
			get {return Calculate(0);}
			set {TestFloat(0, value);}
		}
		#region VPageBreaks
		internal int MagicDate
		{
			get {return Calculate(2);}
			set {TestFloat(2, value);}
		}
		#endregion

		internal int NullableEnum
		{
			get {return Calculate(4);}
			set {TestFloat(4, value);}
		}

		internal int IsCool
		{
			get {return Calculate(6);}
			set {TestFloat(6, value);}
		}
	}
#endregion
}
