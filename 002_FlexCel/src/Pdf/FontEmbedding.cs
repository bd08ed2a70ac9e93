/*
 * Writes the PDF font objects for text output, and measures and encodes strings for those fonts.
 * CustomLock holds the shared path for fonts whose metrics come from DefaultGroup. It scales those
 * metrics to 1000 units, writes the font descriptor with an optional embedded font file and
 * used-code stream, and splits measured text into runs wherever a glyph pair has an entry in the
 * pair table. SYMTYPE adds single-byte encoding, tracking the lowest and highest code used plus a
 * bitset of marked codes, then writes a TrueType font dictionary before the descriptor.
 * QueryClause maps a font name to one of four families and writes a Type1 dictionary with no
 * embedded data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlexCel.Core;
using FlexCel.Pdf;
using System.Linq;


namespace FlexCel.Pdf
{
#region GlyphMap

	/// <summary>
	/// Stores the first argument plus one, so a default, all-zero instance reports ReferencedType
	/// as -1 rather than 0; new OptionChanged(0, x) keeps 1 internally and returns 0.
	/// </summary>
	internal struct OptionChanged
	{
		private readonly int IntentName;

		public readonly ushort RequestContext;

		public OptionChanged(int HandlerType, ushort IndexFilePath)
		{
			IntentName = HandlerType + 1;
			RequestContext = IndexFilePath;
		}

		public int ReferencedType { get { return IntentName - 1; } }
	}

	#endregion

	#region CustomLock
	/// <summary>
	/// Base for fonts measured through DefaultGroup; subclasses supply the encoded bytes
	/// (QuoteWraps2) and the used-code stream content (Create2DArray).
	/// </summary>
	internal abstract class CustomLock: CObjectId
	{
		#region Variables
		/// <summary>
		/// Source of every metric, glyph lookup and pair table below; OptAttributes and GridFS
		/// treat null as neither kind, but the other members read it without a null check.
		/// </summary>
		[Borrower]
		protected NLogXmlElement DefaultGroup;

		[Borrower]
		protected HashSet<int> Salt1;
		[Borrower]
		protected SpecialPath InstanceId;
		/// <summary>
		/// Passed to InitToolbar and CreateFile, and set as the output's IsReadOnly while the
		/// used-code stream bytes are written.
		/// </summary>
		protected bool HiRange;
		/// <summary>
		/// Style flags: they choose the prefix in GenerateSecret and are returned as ObjectName.
		/// </summary>
		protected TUIFontStyle RuleSetDict;

		#endregion

		#region Methods
		public abstract byte[] Create2DArray();

		protected abstract byte[] QuoteWraps2(string UniqueColumns, int Javascript, int Factory);
		#endregion

		#region Constructors
		/// <summary>
		/// Copies three members out of LowestSeqNo so later calls read the fields directly; FnDo15
		/// is an inherited member.
		/// </summary>
		protected CustomLock(TUIFont IdMemberMap, int WriteWindow, bool IsTryCast, bool VerticalRuler, SpecialPath LowestSeqNo, TUIFontStyle IsGeneric, CommandB ResourceFiles): base(IdMemberMap, WriteWindow, VerticalRuler, ResourceFiles)
		{
			HiRange = IsTryCast;
			InstanceId = LowestSeqNo;
			DefaultGroup = LowestSeqNo.Modulo;
			Salt1 =LowestSeqNo.RootType;
			FnDo15 = LowestSeqNo.DispatchFn;
			RuleSetDict = IsGeneric;
		}
		#endregion

		#region Properties
		protected override TUIFontStyle ObjectName { get { return RuleSetDict; } }

		public bool OptAttributes { get { return DefaultGroup != null && DefaultGroup.IsMainAssembly; } }
		public bool GridFS { get { return DefaultGroup != null && DefaultGroup.IsImport; } }
		#endregion

		#region Helpers
		/// <summary>
		/// Builds a PDF name: "/" plus, only when both flags are true, a style prefix, then the
		/// name from DefaultGroup.SourceContext. With either flag false, no prefix is added.
		/// </summary>
		protected string DeleteNonce(bool ModifierType, bool ExpirationTime)
		{
			string Result = "/";
			if (ExpirationTime && ModifierType)
				Result += GenerateSecret();

			Result += AXmlElement.GetLastEpoch(DefaultGroup.SourceContext);
			return Result;
		}

		/// <summary>
		/// Picks one of four fixed prefixes from the Bold and Italic bits; Bold alone gives
		/// "ABGVAB+", Bold with Italic gives "ABGVBI+". Different styles of one family therefore
		/// get distinct names.
		/// </summary>
		private string GenerateSecret()
		{
			if ((RuleSetDict & TUIFontStyle.Italic) != 0)
				if ((RuleSetDict & TUIFontStyle.Bold) != 0)
					return "ABGVBI+";
				else
					return "ABGVAI+";

			if ((RuleSetDict & TUIFontStyle.Bold) != 0)
				return "ABGVAB+";

			return "ABGVAA+";
		}


		/// <summary>
		/// Each metric override scales a raw DefaultGroup value to 1000 units per DbAccessor; a
		/// value of 1024 with DbAccessor 2048 returns 500.
		/// </summary>
		public override double KeywordCompare()
		{
			return DefaultGroup.AdjustDuration * 1000d / DefaultGroup.DbAccessor;
		}

		public override double ColumnString()
		{
			return DefaultGroup.Initialized * 1000d / DefaultGroup.DbAccessor;
		}

		public override double WriteInt64()
		{
			return DefaultGroup.AppContainer * 1000d / DefaultGroup.DbAccessor;
		}

		public override double ReadNull()
		{
			return DefaultGroup.DataPath * 1000d / DefaultGroup.DbAccessor;
		}

		public override double WithHeader()
		{
			return DefaultGroup.PostRequest * 1000d / DefaultGroup.DbAccessor;
		}

		public override double EmitEpilogue()
		{
			return DefaultGroup.CorDebug * 1000d / DefaultGroup.DbAccessor;
		}

		public override double GetAllCommits()
		{
			return DefaultGroup.SpaceAsPlus * 1000d / DefaultGroup.DbAccessor;
		}

		/// <summary>
		/// Writes the font descriptor as object MyMessages, then the font file objects through
		/// CreateFile, then the used-code stream when both flags are set. DisposingField and
		/// EnumProperty are used only in that last case.
		/// </summary>
		protected void GetIListCount(OptionType FoundAsset, int MyMessages,  int DisposingField, int EnumProperty, CV_Line_Flags CheckpointData, bool WarningAssert, bool MapBsonArrayTo)
		{

			// A font that is neither kind cannot be described, so the call stops here before any
			// output is written.
			if (!OptAttributes && !GridFS)
				PdfMessages.ThrowException(PdfErr.ErrFontNotSupported, IsBsonSymbol);

			// Begin object, open dictionary, entries, close dictionary, end object: the entries
			// below must stay between ComposeEmail and SetFieldProps.
			HeapBuffer.GetSizeInBytes(CheckpointData, FoundAsset, MyMessages);
			HashedSet.ComposeEmail(FoundAsset);

			HashedSet.DownloadItem(FoundAsset, TPdfToken.TypeName, TPdfToken.FontDescriptorName);
			HashedSet.ScalePoint(FoundAsset, TPdfToken.FontNameName, DeleteNonce(WarningAssert, MapBsonArrayTo));
			// The bounding box is formatted by ActivityType with DbAccessor as its scale, and
			// wrapped in array brackets.
			string BBox = TPdfTokens.GetString(TPdfToken.OpenArray) + DefaultGroup.ActivityType.Prepend(DefaultGroup.DbAccessor) + TPdfTokens.GetString(TPdfToken.CloseArray);
			HashedSet.ScalePoint(FoundAsset, TPdfToken.FontBBoxName, BBox);
			// Ascent, descent and cap height use the same 1000-unit scaling as the metric
			// overrides, rounded to integers.
			HashedSet.DoEdge2(FoundAsset, TPdfToken.FontAscentName, (int)Math.Round(DefaultGroup.Initialized * 1000d / DefaultGroup.DbAccessor));
			HashedSet.DoEdge2(FoundAsset, TPdfToken.FontDescentName, (int)Math.Round(DefaultGroup.AppContainer * 1000d / DefaultGroup.DbAccessor));
			HashedSet.DoEdge2(FoundAsset, TPdfToken.CapHeightName, (int)Math.Round(DefaultGroup.PropertyMapped * 1000d / DefaultGroup.DbAccessor));
			HashedSet.ScalePoint(FoundAsset, TPdfToken.ItalicAngleName, ServiceBuilder.AlsoListenTo(DefaultGroup.DebugMessages));
			HashedSet.DoEdge2(FoundAsset, TPdfToken.StemVName, 80);
			HashedSet.DoEdge2(FoundAsset, TPdfToken.FlagsName, DefaultGroup.NullObject);

			// The font file reference is written only when embedding.
			if (WarningAssert)
			{
				// FontFile2 is the PDF key for TrueType programs and FontFile3 for other formats,
				// so the key follows which kind DefaultGroup reports.
				TPdfToken TagName = OptAttributes ? TPdfToken.FontFile2Name : TPdfToken.FontFile3Name;
				HashedSet.ScalePoint(FoundAsset, TagName, HeapBuffer.DataTypesTest(InstanceId.RenameTeam(FoundAsset, CheckpointData)));
				// The CIDSet entry points at object DisposingField, the same number ChunkedSend
				// fills below, so the two must stay in step.
				if (MapBsonArrayTo)
					HashedSet.ScalePoint(FoundAsset, TPdfToken.CIDSetName, HeapBuffer.DataTypesTest(DisposingField));
			}
			
			// The descriptor object is closed before CreateFile, which writes objects of its own.
			HashedSet.SetFieldProps(FoundAsset);
			HeapBuffer.ProcessChange(FoundAsset);

			// CreateFile gets the same name as the FontName entry, so the two agree.
			InstanceId.CreateFile(FoundAsset, CheckpointData, HiRange, DeleteNonce(WarningAssert, MapBsonArrayTo));

			if (WarningAssert && MapBsonArrayTo)
				ChunkedSend(FoundAsset, CheckpointData, DisposingField, EnumProperty);

		}

		/// <summary>
		/// Writes the Create2DArray bytes as a stream in object FeatureArgs, then writes its byte
		/// length as a separate object ForceLogLevel. The length is known only after writing, which
		/// is why it comes second.
		/// </summary>
		public void ChunkedSend(OptionType SortBy, CV_Line_Flags KeyMaker, int FeatureArgs, int ForceLogLevel)
		{
			byte[] Buf = Create2DArray();
			HeapBuffer.GetSizeInBytes(KeyMaker, SortBy, FeatureArgs);
			ScriptResult.InitToolbar(SortBy, ForceLogLevel, HiRange);

			// Output positions before and after the stream give the length; for example 100 and
			// 132 give 32.
			long StreamStart = SortBy.FilterString;
			bool OldReadOnly = SortBy.IsReadOnly;
			try 
			{
				// The finally block restores the previous IsReadOnly even if writing throws.
				SortBy.IsReadOnly = HiRange;
				SortBy.InsertNull(Buf);
			}
			finally 
			{ 
				SortBy.IsReadOnly = OldReadOnly; 
			}


			long StreamEnd = SortBy.FilterString;
			ScriptResult.OnLogMessage(SortBy);
			HeapBuffer.ProcessChange(SortBy);

			// This object holds only the measured length, as culture-independent digits.
			HeapBuffer.GetSizeInBytes(KeyMaker, SortBy, ForceLogLevel);
			HostControl.ReadToken(SortBy, (StreamEnd - StreamStart).ToString(CultureInfo.InvariantCulture));
			HeapBuffer.ProcessChange(SortBy);
		}

		/// <summary>
		/// Returns this font if it has the character, else walks the fallback chain through
		/// IsUniqueName with an increasing index, recursing once per candidate; null when the chain
		/// ends.
		/// </summary>
		public override CObjectId JumpLine1(int ExpiresColumn, int TiltFactor)
		{
			if (DefaultGroup.ItemStar3(ExpiresColumn)) 
				return this;

			CObjectId Result = IsUniqueName(TiltFactor);
			if (Result != null) 
				return Result.JumpLine1(ExpiresColumn, TiltFactor + 1);

			return null;
		}

		/// <summary>
		/// Returns either one run for the whole substring, or, when Repeat is set, several runs
		/// split after each glyph pair found in MonoPowered.
		/// </summary>
		protected PutUserData DoCallback(CheckboxAuto VisualTop, int AddNewLines, int CreationDate, bool Repeat)
		{

			// A zero count or Repeat false takes the single-run path at the end.
			if (Repeat && CreationDate > 0)
			{
				// Called once, before any pair lookup.
				DefaultGroup.CallReadValue();

				PutUserData LineHeight = new PutUserData();

				int ChangeOffset = 0;
				double CurWidth = 0;
				// Char holds the glyph of the current character and PrevChar the one before it, so
				// each pair is looked up once.
				int Char = DefaultGroup.TestNow(VisualTop.FrameFunc[AddNewLines], false, FnDo15, Salt1);
				int PrevChar = 0;
				for (int i = 1; i < CreationDate; i++)
				{
					PrevChar = Char;
					Char = DefaultGroup.TestNow(VisualTop.FrameFunc[AddNewLines + i], false, FnDo15, Salt1);

					// The previous glyph's width is added before the pair test, so a run that ends
					// at i includes the width of its last character.
					CurWidth += DefaultGroup.TestRead(PrevChar);

					// The pair key is built from (previous, current), so the lookup order must
					// match how MonoPowered was filled.
					uint Pair = (uint)TypePool.ShortAndInt(PrevChar, Char);
					if (DefaultGroup.MonoPowered.TryGetValue(Pair, out int off))
					{
						// The run covers characters ChangeOffset to i-1, and carries the pair
						// offset scaled to 1000 units. For "AVA" with a hit on (A,V) at i=1, the
						// first run is "A".
						LineHeight.Center.Add(new SpinOrbital(
							AXmlElement.ParseInternal(QuoteWraps2(VisualTop.FrameFunc, AddNewLines + ChangeOffset, i - ChangeOffset)),
							0, 0,
							CurWidth, off * 1000d / DefaultGroup.DbAccessor, 0, 0));

						ChangeOffset = i;
						CurWidth = 0;
					}
				}

				// The last character was never a PrevChar, so its width is added here; the final
				// run has no adjustment.
				CurWidth += DefaultGroup.TestRead(Char);

				LineHeight.Center.Add(new SpinOrbital(
						AXmlElement.ParseInternal(QuoteWraps2(VisualTop.FrameFunc, AddNewLines + ChangeOffset, CreationDate - ChangeOffset)),
						0, 0,
						CurWidth, 0, 0, 0));

				return LineHeight;
			}
			// Bytes and total width come from the same start and count, so they describe the same
			// text.
			return new PutUserData(
				AXmlElement.ParseInternal(QuoteWraps2(VisualTop.FrameFunc, AddNewLines, CreationDate)),
				AssertSet(VisualTop, Repeat, AddNewLines, CreationDate)
				);

		}

		#endregion
	}
	#endregion

	#region Type
	/// <summary>
	/// Single-byte font: it encodes text through PowerSetting, records the code range and marked
	/// codes, then writes a TrueType font dictionary followed by the descriptor.
	/// </summary>
	internal class SYMTYPE : CustomLock
	{
		#region Variables
		private readonly bool PostActions;
		private readonly bool Chunk3;
		/// <summary>
		/// Lowest code encoded so far, with -1 meaning none yet; UriBaseV2 is the highest.
		/// </summary>
		protected int Launched;
		protected int UriBaseV2;
		private int UserToken;
		private int NullTask;
		private int ReadShort;

		/// <summary>
		/// Bitset with the highest bit first: code n sets bit 7 - n%8 of byte n/8.
		/// </summary>
		private readonly List<byte> InputBus = new List<byte>();
		#endregion

		#region Constructors
		public SYMTYPE(TUIFont Rating, int AllVariables, bool HotelTypes, TFontSubset JsonResponses, bool HasBody, bool CustomerId, SpecialPath Compress, TUIFontStyle ReadWindow, CommandB SendQueueSize)
			: base(Rating, AllVariables, HasBody, CustomerId, Compress, ReadWindow, SendQueueSize)
		{
			PostActions = HotelTypes;
			Chunk3 = JsonResponses == TFontSubset.Subset;
			Launched = -1;
			UriBaseV2 = 0;
			// 128 sets the bit for code 0 before any text is encoded.
			InputBus.Add(128);
		}


		#endregion

		#region PdfNames
		private static string Test2Async() => TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);

		private static string ResolveType() => TPdfTokens.GetString(TPdfToken.TrueTypeName);
		#endregion

		/// <summary>
		/// Writes the Widths array for codes from the clamped lowest to the highest, inclusive.
		/// Each code is mapped back to a character and then to a glyph before its width is taken
		/// and rounded.
		/// </summary>
		private void IsValueClass(OptionType TestContext)
		{
			HostControl.ReadToken(TestContext, TPdfTokens.GetString(TPdfToken.WidthsName) + " " + TPdfTokens.GetString(TPdfToken.OpenArray));

			// With nothing encoded, Launched is -1 and UriBaseV2 is 0, so a single entry for code
			// 0 is written.
			int FirstCharacter = this.Launched;
			if (FirstCharacter < 0) 
				FirstCharacter = 0;

			for (int ch = FirstCharacter; ch <= UriBaseV2; ch++)
			{
				int RealCh = PowerSetting.IsSelectedPage((byte)ch);
				HostControl.ReadToken(TestContext, ServiceBuilder.QueryStructure(Math.Round(DefaultGroup.TestRead(DefaultGroup.TestNow(RealCh, false, FnDo15, Salt1)))));
			}

			HostControl.ReadToken(TestContext, TPdfTokens.GetString(TPdfToken.CloseArray));

		}

		internal override PutUserData CreateStore(CheckboxAuto InsertSQL, int SocketTimeout, int AtTime, bool OnMono)
		{
			return DoCallback(InsertSQL, SocketTimeout, AtTime, OnMono);
		}

		/// <summary>
		/// Encodes count characters from the start index into bytes. As a side effect it widens the
		/// code range and marks codes, so FirstChar, LastChar, Widths and the bitset cover only
		/// text encoded before BuildInQuery.
		/// </summary>
		protected override byte[] QuoteWraps2(string CompileUnits, int StaticName, int RemoveDevices)
		{
			byte[] CharsetUsed = new byte[RemoveDevices];

			for (int i = StaticName; i < StaticName + RemoveDevices; i++)
			{
				int Ch = CompileUnits[i];
				byte MappedChar = PowerSetting.GetLocalCount(Ch);

				CharsetUsed[i - StaticName] = MappedChar;
				if (Launched < 0 || MappedChar < Launched) 
					Launched = MappedChar;
				if (MappedChar > UriBaseV2) 
					UriBaseV2 = MappedChar;
				// Codes are marked only when embedding and subsetting are both on.
				if (PostActions && Chunk3)
				{
					int CharCode = InstanceId.NoCycle(Ch);
					GetTagById(CharCode);
				}
			}

			return CharsetUsed;
		}

		/// <summary>
		/// Sets the bit for one code, growing the list with zero bytes first; code 10 goes to byte
		/// 1 with mask 0x20.
		/// </summary>
		private void GetTagById(int Political)
		{
			int ByteIndex = Political >> 3;
			if (InputBus.Count <= ByteIndex)
			{
				for (int i = InputBus.Count; i <= ByteIndex; i++)
					InputBus.Add(0);
			}
			byte BitShift = (byte)(Political & 0x7);
			InputBus[(int) ByteIndex] = (byte)(InputBus[(int) ByteIndex] | (1 << (7 - BitShift)));
		}

		/// <summary>
		/// Maps each character to a glyph with TestNow (second argument true) and lets
		/// PasswordPrompt total them; HandledChange starts all false.
		/// </summary>
		public override double AssertSet(CheckboxAuto MatchLength, bool UseExplict, int Concierge, int ShouldIgnore)
		{
			int[] Wx = new int[ShouldIgnore];
			bool[] HandledChange = new bool[ShouldIgnore];

			for (int i = 0; i < ShouldIgnore; i++)
				Wx[i] = DefaultGroup.TestNow(MatchLength.FrameFunc[Concierge + i], true, FnDo15, Salt1);
			return DefaultGroup.PasswordPrompt(Wx, UseExplict, HandledChange);
		}

		/// <summary>
		/// Object numbers are taken only while UserToken is unset, so repeated calls keep the first
		/// numbers. The two extra numbers are reserved only when GetIListCount will use them.
		/// </summary>
		public override void CtorGoodUri(OptionType UseV1MD5, CV_Line_Flags IsLoaded)
		{
			base.CtorGoodUri(UseV1MD5, IsLoaded);
			if (UserToken <= 0)
			{
				UserToken = IsLoaded.BrokenMethod();
				if (Chunk3 && PostActions)
				{
					NullTask = IsLoaded.BrokenMethod();
					ReadShort = IsLoaded.BrokenMethod();
				}
			}

		}

		/// <summary>
		/// Writes the font dictionary as object OrderSeats, then the descriptor, which takes
		/// UserToken as its object number. CtorGoodUri must therefore have run first.
		/// </summary>
		public override void BuildInQuery(OptionType AsBsonDateTime, CV_Line_Flags Creates)
		{
			HeapBuffer.GetSizeInBytes(Creates, AsBsonDateTime, OrderSeats);
			HashedSet.ComposeEmail(AsBsonDateTime);

			HashedSet.DownloadItem(AsBsonDateTime, TPdfToken.TypeName, TPdfToken.FontName);
			HashedSet.ScalePoint(AsBsonDateTime, TPdfToken.SubtypeName, ResolveType());
			HashedSet.ScalePoint(AsBsonDateTime, TPdfToken.BaseFontName, DeleteNonce(PostActions, Chunk3));
			// The Encoding entry is omitted when IntFromYaml returns true.
			if (!DefaultGroup.IntFromYaml())
			{
				HashedSet.ScalePoint(AsBsonDateTime, TPdfToken.EncodingName, Test2Async());
			}
			// Uses the same clamp as IsValueClass, so FirstChar and LastChar match the Widths
			// count.
			long FirstCharacter = this.Launched;
			if (FirstCharacter < 0) 
				FirstCharacter = 0;

			HashedSet.ScalePoint(AsBsonDateTime, TPdfToken.FirstCharName, ServiceBuilder.WriteBuffer(FirstCharacter));
			HashedSet.ScalePoint(AsBsonDateTime, TPdfToken.LastCharName, ServiceBuilder.WriteBuffer(UriBaseV2));
			HashedSet.ScalePoint(AsBsonDateTime, TPdfToken.FontDescriptorName, HeapBuffer.DataTypesTest(UserToken));
			this.IsValueClass(AsBsonDateTime);
			HashedSet.SetFieldProps(AsBsonDateTime);
			HeapBuffer.ProcessChange(AsBsonDateTime);


			AsBsonDateTime.UpdateAll(Creates);

			this.GetIListCount(AsBsonDateTime, UserToken, NullTask, ReadShort, Creates, PostActions, Chunk3);
		}

		/// <summary>
		/// Pads the bitset with zero bytes up to the byte holding the code from ToClrType. This
		/// padding stays in InputBus, and a new array is returned.
		/// </summary>
		public override byte[] Create2DArray()
		{
			int CharsetLongestIndex = InstanceId.ToClrType() >> 3;
			int CharsetCount = InputBus.Count;
			if (CharsetCount <= CharsetLongestIndex)
			{
				for (int i = CharsetCount; i <= CharsetLongestIndex; i++)
					InputBus.Add(0);
			}

			byte[] Result = InputBus.ToArray();
			return Result;
		}
	}
	#endregion

	#region QueryClause

	/// <summary>
	/// Font written as one of four families chosen from the font name, with a Type1 dictionary and
	/// no embedded data.
	/// </summary>
	internal class QueryClause : CObjectId
	{
		#region Variables
			private readonly CircleBrush FacebookClient;
 
			private readonly int[] AppSecret;

			[Borrower]
			private readonly EventBuffer LessCompiler;
		#endregion

		#region PdfNames
			/// <summary>
			/// Four entries each, indexed by (int)FacebookClient, so the constructor's four choices
			/// must map to indexes 0 to 3.
			/// </summary>
			private static readonly int[] NonDBFile = new [] {683, 718, 693, 629};
 
			private static readonly int[] StreamRevision = new [] {217, 207, 216, 157};
 
			private static readonly int[] Reservation = new [] {-100, -100, -100, -100};
 
			private static readonly int[] DelegateInvoke =  new [] {50, 50, 50, 50};
 
			private static readonly int[] VsixNamespace = new [] {150, 150, 150, 150};

			/// <summary>
			/// Builds the base font name. The Times family takes a suffix for every style,
			/// including regular; the others get an oblique or bold suffix, and no suffix when
			/// regular.
			/// </summary>
			private string ParameterNames()
			{
				string Result = "/" + OauthVersion;
				// Compares the name after the slash with the Times token, so this branch runs only
				// when the constructor chose Times.
				if (String.Compare(Result, 1 , TPdfTokens.GetString(TPdfToken.PsTimes), 0, Result.Length, StringComparison.Ordinal) == 0)
				{
					if ((SavedLocation & TUIFontStyle.Italic) != 0)
						if ((SavedLocation & TUIFontStyle.Bold) != 0)
							Result += TPdfTokens.GetString(TPdfToken.PsBoldItalic);
						else
							Result += TPdfTokens.GetString(TPdfToken.PsItalic);
					else if ((SavedLocation & TUIFontStyle.Bold) != 0) 
						Result += TPdfTokens.GetString(TPdfToken.PsBold);
					else 
						Result += TPdfTokens.GetString(TPdfToken.PsRoman);
					return Result;
				}

				if ((SavedLocation & TUIFontStyle.Italic) != 0)
					if ((SavedLocation & TUIFontStyle.Bold) != 0)
						Result += TPdfTokens.GetString(TPdfToken.PsBoldOblique);
					else
						Result += TPdfTokens.GetString(TPdfToken.PsOblique);
				else if ((SavedLocation & TUIFontStyle.Bold) != 0) Result += TPdfTokens.GetString(TPdfToken.PsBold);

				return Result;
			}

			private static string GetEmbedLevel() => TPdfTokens.GetString(TPdfToken.WinAnsiEncodingName);
		#endregion	


		#region Constructors

		public QueryClause(TUIFont Expanded, int DisplayFlags, bool DomainWildcard, CommandB NativeType)
			: base(Expanded, DisplayFlags, DomainWildcard, NativeType)
		{
			// Spaces are removed, the name is upper-cased and wrapped in semicolons, so only whole
			// list entries match; "Times New Roman" becomes ";TIMESNEWROMAN;". Names found in none
			// of the three lists fall back to Helvetica.
			string Op = ";" + Expanded.Name.Replace(" ", string.Empty).ToUpperInvariant() + ";";

			if (TPdfTokens.GetString(TPdfToken.StSymbolFonts).IndexOf(Op, StringComparison.Ordinal) >= 0 )
			{
				OauthVersion = TPdfTokens.GetString(TPdfToken.PsSymbol);
				FacebookClient = CircleBrush.Luminosity;
			}
			else if (TPdfTokens.GetString(TPdfToken.StSerifFonts).IndexOf(Op, StringComparison.Ordinal) >= 0)
			{
				OauthVersion = TPdfTokens.GetString(TPdfToken.PsTimes);
				FacebookClient = CircleBrush.EnumValue;
			}
			else if (TPdfTokens.GetString(TPdfToken.StFixedFonts).IndexOf(Op, StringComparison.Ordinal) >= 0)
			{
				OauthVersion = TPdfTokens.GetString(TPdfToken.PsCourier);
				FacebookClient = CircleBrush.MasterColumns;
			}
			else
			{
				OauthVersion = TPdfTokens.GetString(TPdfToken.PsHelvetica);
				FacebookClient = CircleBrush.ImageBlobId;
			}

			// Width table for the chosen family and style; it is used by CreateStore and
			// AssertSet.
			AppSecret = ArgbFunction.DeleteTestCase(FacebookClient, SavedLocation);

			// The pair table is built only when Parameters is true, and stays null otherwise.
			if (Parameters)
				LessCompiler = ArgbFunction.Test2x3(FacebookClient, SavedLocation);
		}

		#endregion

		#region Methods
		protected override TUIFontStyle ObjectName { get { return TUIFontStyle.Regular; } }


		/// <summary>
		/// Same run splitting as DoCallback, but widths and pairs come from the raw characters. The
		/// pair offset is used as is, not scaled by 1000/DbAccessor.
		/// </summary>
		internal override PutUserData CreateStore(CheckboxAuto ServiceCfg, int OhlohProject, int Pooled, bool EmitCount)
		{
			if (EmitCount && Pooled > 0)
			{
				PutUserData LineHeight = new PutUserData();

				int ChangeOffset = 0;
				double CurWidth = 0;
				for (int i = 1; i < Pooled; i++)
				{
					// Width of the character before position i, so each run ends with its last
					// character's width included.
					CurWidth += TypePool.TestFSync(ServiceCfg.FrameFunc[OhlohProject + i - 1], AppSecret);

					// The pair key is (previous, current), the same order used in DoCallback.
					uint Pair = (uint)TypePool.ShortAndInt(ServiceCfg.FrameFunc[OhlohProject + i - 1], ServiceCfg.FrameFunc[OhlohProject + i]);
					if (LessCompiler.TryGetValue(Pair, out int off))
					{
						LineHeight.Center.Add(new SpinOrbital(AXmlElement.ParseInternal(PowerSetting.PauseJob(ServiceCfg.FrameFunc, OhlohProject+ChangeOffset, i-ChangeOffset)),
							0, 0, 
							CurWidth, off, 0, 0));
						ChangeOffset = i;
						CurWidth = 0;
					}
				}

				CurWidth += TypePool.TestFSync(ServiceCfg.FrameFunc[OhlohProject + Pooled - 1], AppSecret);

				LineHeight.Center.Add(new SpinOrbital(AXmlElement.ParseInternal(PowerSetting.PauseJob(ServiceCfg.FrameFunc, OhlohProject+ChangeOffset, Pooled-ChangeOffset)),
					0, 0, 
					CurWidth, 0, 0, 0));

				return LineHeight;
			}
			else
			{
				return new PutUserData(
					AXmlElement.ParseInternal(PowerSetting.PauseJob(ServiceCfg.FrameFunc, OhlohProject, Pooled)),
					AssertSet(ServiceCfg, EmitCount, OhlohProject, Pooled)
					);		
			}
		}

		

		#endregion

		public override CObjectId JumpLine1(int ModifierTokens, int DateTimeLocal)
		{
			if (PowerSetting.XMLBody(ModifierTokens)) 
				return this;

			CObjectId Result = IsUniqueName(DateTimeLocal);
			if (Result != null) 
				return Result.JumpLine1(ModifierTokens, DateTimeLocal + 1);

			return null;
		}

		/// <summary>
		/// Encodes the characters and totals their widths with the family table and pair table at
		/// 1000 units.
		/// </summary>
		public override double AssertSet(CheckboxAuto IsEmpty, bool HasCoordinates, int Conneg, int ImportAction)
		{
			byte[] Chars = PowerSetting.PauseJob(IsEmpty.FrameFunc, Conneg, ImportAction);
			int[] Extra = new int[Chars.Length];
			bool[] HandledChange = new bool[Chars.Length];
			
			for (int i = 0; i < Chars.Length; i++)
				Extra[i] = Chars[i];

			return TypePool.BuildMetadata(Extra, HasCoordinates, AppSecret, LessCompiler, 1000, HandledChange);
		}

		/// <summary>
		/// Fixed metrics read from the family arrays; EmitEpilogue and GetAllCommits return 0 for
		/// every family.
		/// </summary>
		public override double KeywordCompare()
		{
			return VsixNamespace[(int)FacebookClient];
		}

		public override double ColumnString()
		{
			return NonDBFile[(int)FacebookClient];
		}

		public override double WriteInt64()
		{
			return StreamRevision[(int)FacebookClient];
		}

		public override double ReadNull()
		{
			return Reservation[(int)FacebookClient];
		}

		public override double WithHeader()
		{
			return DelegateInvoke[(int)FacebookClient];
		}

		public override double EmitEpilogue()
		{
			return 0;
		}

		public override double GetAllCommits()
		{
			return 0;
		}

		/// <summary>
		/// Writes only a font dictionary with WinAnsi encoding; no widths, descriptor or font file
		/// object follow.
		/// </summary>
		public override void BuildInQuery(OptionType LivePreview, CV_Line_Flags PassedModules)
		{
			HeapBuffer.GetSizeInBytes(PassedModules, LivePreview, OrderSeats);
			HashedSet.ComposeEmail(LivePreview);

			HashedSet.DownloadItem(LivePreview, TPdfToken.TypeName, TPdfToken.FontName);
			HashedSet.DownloadItem(LivePreview, TPdfToken.SubtypeName, TPdfToken.Type1Name);
			HashedSet.ScalePoint(LivePreview, TPdfToken.BaseFontName, ParameterNames());
			HashedSet.ScalePoint(LivePreview, TPdfToken.EncodingName, GetEmbedLevel());
			HashedSet.SetFieldProps(LivePreview);

			HeapBuffer.ProcessChange(LivePreview);
		}
	}

#endregion
}
