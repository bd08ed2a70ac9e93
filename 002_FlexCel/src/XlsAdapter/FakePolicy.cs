/*
 * Holds one defined name (a kind value, option flags, a sheet index, a parsed expression, the name
 * text, a one-character tag, four optional text fields and an optional comment) and moves it
 * between bytes, a TXlsNamedRange and explicit values. The byte constructor reads a 14-byte
 * header, then the name, the expression and the four texts in the same order GetProfile writes
 * them back. Calls that work on the expression go through Channel and turn an ETokenException into
 * an ErrBadName error carrying the name. GetTsiToken and ProcessRPC compute the sizes GetProfile
 * writes, so a layout change in one must be matched in the others.
 */
using System;
using System.Text;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class FakePolicy : ItemsSample
	{

		#region Constants

		/// <summary>
		/// Kind value returned by InterfaceName and written first by GetProfile; every constructor
		/// path except the byte one sets it to 24.
		/// </summary>
		private readonly int StartLineKey;
		internal BaseClass ResultFoo;
		/// <summary>
		/// Name text, possibly null; read it through RequiresSSL, which maps null to an empty
		/// string.
		/// </summary>
		private string StagedEvents;
		internal int SessionKey;
		/// <summary>
		/// Option flags from the first two bytes; exposed as Members, tested by ArrowToken and
		/// written back unchanged.
		/// </summary>
		private readonly int Lambda;

		/// <summary>
		/// Set from byte 2 only when that byte is nonzero, otherwise null; GetProfile writes it
		/// back only if it is an ASCII letter.
		/// </summary>
		internal readonly string TagLine;

		/// <summary>
		/// Sheet index kept as the stored value minus one, so a stored 0 gives -1 and a stored 3
		/// gives 2; writers add the one back.
		/// </summary>
		internal int CurIndent;

		/// <summary>
		/// These four texts have their lengths in header bytes 10 to 13 and are read in that order
		/// after the expression.
		/// </summary>
		internal readonly string CallConvMask;
		internal readonly string BeginLine;
		internal readonly string Gen1ItemsCount;
		internal readonly string MfcIndex;

		/// <summary>
		/// Comment text; only the TXlsNamedRange constructor, the explicit-value constructor and
		/// QnAServices set it, and it alone decides whether GetProfile writes the second block.
		/// </summary>
		private string Iso8601;

		/// <summary>
		/// Offsets run from 14, past the header; OFormulaLength counts what the name and expression
		/// consumed, so each later text starts where the previous one ended.
		/// </summary>
		private FakePolicy(IndexMap AppInfo, int ABoolean, byte[] HttpSource, EmailAdapter Writable)
		{
			int FormatFlagOffset = 14;

			StartLineKey = ABoolean;

			Lambda = FlexCel.Core.ByteArrayOps.GetUInt16(HttpSource, 0);
			if (HttpSource[2] != 0) TagLine = Convert.ToString((char)HttpSource[2], System.Globalization.CultureInfo.InvariantCulture);

			long FCharactCharLengthRead = 0;

			int OFormulaLength = 0;

			if (HttpSource[3] > 0)
			{
				// Byte 3 is the name length; the consumed count returned in FCharactCharLengthRead
				// advances the offset, which stays 0 when the length byte is 0.
				HomeModule.TestTake(false, HttpSource, FormatFlagOffset, true, (int)HttpSource[3], out StagedEvents, out FCharactCharLengthRead);
			}
			OFormulaLength += (int)FCharactCharLengthRead;

			// If the expression would start at or past the array end, an empty expression is used
			// instead of parsing.
			if (FormatFlagOffset + OFormulaLength >= HttpSource.Length)
				ResultFoo = new BaseClass(null);
			else
            {
				bool FileCorrupt; bool MemoryOverflow;
				ResultFoo = Channel.Upload(AppInfo, -1, -1, HttpSource, FormatFlagOffset + OFormulaLength, FlexCel.Core.ByteArrayOps.GetUInt16(HttpSource, 4), true,
					Writable, out FileCorrupt, out MemoryOverflow);
			}
			// The declared expression length is added even when the expression was not parsed, so
			// the later bounds checks see the array as used up.
			OFormulaLength += FlexCel.Core.ByteArrayOps.GetUInt16(HttpSource, 4);

			CurIndent = FlexCel.Core.ByteArrayOps.GetUInt16(HttpSource, 8) - 1;

			// Each text is read only when its start is inside the array and its length byte is
			// nonzero; otherwise it stays null.
			if (FormatFlagOffset + OFormulaLength < HttpSource.Length && HttpSource[10] > 0)
			{
				HomeModule.TestTake(false, HttpSource, FormatFlagOffset + OFormulaLength, true, (int)HttpSource[10], out CallConvMask, out FCharactCharLengthRead);
				OFormulaLength += (int)FCharactCharLengthRead;
			}

			if (FormatFlagOffset + OFormulaLength < HttpSource.Length && HttpSource[11] > 0)
			{
				HomeModule.TestTake(false, HttpSource, FormatFlagOffset + OFormulaLength, true, (int)HttpSource[11], out BeginLine, out FCharactCharLengthRead);
				OFormulaLength += (int)FCharactCharLengthRead;
			}

			if (FormatFlagOffset + OFormulaLength < HttpSource.Length && HttpSource[12] > 0)
			{
				HomeModule.TestTake(false, HttpSource, FormatFlagOffset + OFormulaLength, true, (int)HttpSource[12], out Gen1ItemsCount, out FCharactCharLengthRead);
				OFormulaLength += (int)FCharactCharLengthRead;
			}

			if (FormatFlagOffset + OFormulaLength < HttpSource.Length && HttpSource[13] > 0)
			{
				HomeModule.TestTake(false, HttpSource, FormatFlagOffset + OFormulaLength, true, (int)HttpSource[13], out MfcIndex, out FCharactCharLengthRead);
				OFormulaLength += (int)FCharactCharLengthRead;
			}
		}

		internal static FakePolicy TestToJson(IndexMap FalseBool, int MailSourceType, byte[] UsageTypes,
            EmailAdapter Conferences)
		{
			return new FakePolicy(FalseBool, MailSourceType,UsageTypes, Conferences);
		}

		/// <summary>
		/// Copies the named range's flags, sheet index, name and comment; the tag and the four
		/// texts stay null.
		/// </summary>
		internal FakePolicy(TXlsNamedRange PrivateGetter, ExcelFile LastReading, Model4 AllModifiers)
		{
			StartLineKey = 24;
			ResultFoo = PrivateGetter.GroupBy(LastReading, 0);
			Lambda = PrivateGetter.OptionFlags;
			CurIndent = PrivateGetter.NameSheetIndex;
			StagedEvents = PrivateGetter.Name;
			Iso8601 = PrivateGetter.Comment;
		}

		/// <summary>
		/// Stores every value as given; the factories, GetMethods and SetPluralizer build instances
		/// through it.
		/// </summary>
		internal FakePolicy(int BlobType, BaseClass NotBetween, int FoundRoutes, string IsNotNull, string DroppedDups, int CartIdPrompt, string ModelResult, string EventMinute, string BodyString,
			string PublishedDate, string IsJson)
		{
			StartLineKey = BlobType;
			ResultFoo = NotBetween;
			Lambda = FoundRoutes;
			StagedEvents = IsNotNull;
			TagLine = DroppedDups;
			CurIndent = CartIdPrompt;
			CallConvMask = ModelResult;
			BeginLine = EventMinute;
			Gen1ItemsCount = BodyString;
			MfcIndex = PublishedDate;
			Iso8601 = IsJson;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gives a name with an empty expression, flags 0 and the given sheet index.
		/// </summary>
		internal static FakePolicy Unpublish(string RootNamespaces, int NullableDouble)
		{
			BaseClass NDetails = new BaseClass(null);

			return new FakePolicy(24, NDetails, 0, RootNamespaces, null, NullableDouble, null, null, null, null, null);
		}

		/// <summary>
		/// With RangeStart true the expression is a single ErrName error value and flags are 11;
		/// otherwise the expression is empty and flags are 14, and the sheet index is -1 either
		/// way.
		/// </summary>
		internal static FakePolicy MakeCodedRID(string PackageName, bool RangeStart)
		{
			BaseClass NDetails;
			int OFormulaLength = 14;
			
			if (RangeStart)
			{
				NDetails = new BaseClass(new CheckIdWindow[] {new FileReader(TFlxFormulaErrorValue.ErrName)});
				OFormulaLength = 11;
			}
			else
				NDetails = new BaseClass(null);

			return new FakePolicy(24, NDetails, OFormulaLength , PackageName, null, -1, null, null, null, null, null);
		}

		internal override int InterfaceName
		{
			get
			{
				return StartLineKey;
			}
		}

		/// <summary>
		/// Shifts the sheet index by ListenPort when it is at or after MemoSaveFail: CurIndent 3,
		/// MemoSaveFail 2, ListenPort 1 gives 4; a -1 index is below any nonnegative start and
		/// stays put, and results above 65531 throw ErrTooManySheets.
		/// </summary>
		internal void DeleteNode(int MemoSaveFail, int ListenPort)
		{
			if (CurIndent != 0xFFFF && CurIndent >= MemoSaveFail)
			{
				CurIndent = CurIndent + ListenPort;
				if (CurIndent > 65531)
					XlsMessages.ThrowException(XlsErr.ErrTooManySheets, CurIndent, 65531);
			}
		}

		private void RunProgram(TXlsCellRange FirstRecord, int GREETING, int IsWrapper, int Sensors, int HRefType, CreateBug ServerHi)
		{
			try
			{
				Channel.OutputJson1(ResultFoo, FirstRecord, -1, -1, GREETING, IsWrapper, Sensors, HRefType, ServerHi, true, null);
			}
			catch (ETokenException FileName)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadName, RequiresSSL, FileName.Token);
			}
		}

		/// <summary>
		/// Forwards the range and two offsets, with zero for the other two.
		/// </summary>
		internal void VisitConstant(TXlsCellRange PropertyType, int NumericValue, int NestedDocument, CreateBug TabsToSpaces)
		{
			RunProgram(PropertyType, NumericValue, NestedDocument, 0, 0, TabsToSpaces);
		}

		/// <summary>
		/// Uses the range (0, 0, -1, -1) and zero for the first two offsets, so only the last two
		/// values take effect.
		/// </summary>
		internal void PeekChar(int BeepCount, int Brands, CreateBug Devices)
		{
			RunProgram(new TXlsCellRange(0, 0, -1, -1), 0, 0, BeepCount, Brands, Devices);
		}
		
		private void WithMessage(TXlsCellRange NavigateBack, int UsingAliases, int RuntimeValue, CreateBug MethodToken)
		{
			try
			{
				Channel.GetProcessId(ResultFoo, NavigateBack, -1, -1, UsingAliases, RuntimeValue, MethodToken, null);
			}
			catch (ETokenException FileName)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadName, RequiresSSL, FileName.Token);
			}
		}

		internal void TrueAndFalse(TXlsCellRange NativeType, int ClrType, int OrderedNodes, CreateBug CompletionText)
		{
			WithMessage(NativeType, ClrType, OrderedNodes, CompletionText);
		}

		internal void ObtainLock(string ConnectionType, string ServicePoint)
		{
			ResultFoo.TestReturn(ConnectionType, ServicePoint);
		}

		internal void GetArgs(UsageProcessor UseV1MD5)
		{
			try
			{
				Channel.PrintByteArray(ResultFoo, UseV1MD5);
			}
			catch (ETokenException FileName)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadName, RequiresSSL, FileName.Token);
			}
		}

		/// <summary>
		/// The copy made by CreateMatch gets the new sheet index and the PeekChar adjustment,
		/// leaving this instance unchanged.
		/// </summary>
		internal FakePolicy EnumTypeSpecs(int TokenUri, int DetailTable, int OptionType, CreateBug SomeCoolValues)
		{
			FakePolicy result = (FakePolicy)ItemsSample.CreateMatch(this, SomeCoolValues);
			result.CurIndent = TokenUri;
			result.PeekChar(DetailTable, OptionType, SomeCoolValues);
			
			return result;
		}

		/// <summary>
		/// When IsDayExcluded returns non-null, nothing beyond the base output is written.
		/// </summary>
		internal override void FindAssemblies(DailyCalendar Member1, int ViewBag, AttributeBlock HasOutModifier)
		{
			base.FindAssemblies(Member1, ViewBag, HasOutModifier);

			EventCall AdData = new EventCall();
			int OSheetNameLen;
			byte[] NewPictureLocation = CharacterInput.MakeUrl(HasOutModifier.BoxedFalse.Bounds, ResultFoo, SimpleJob1.ADDRESS, out OSheetNameLen);
			if (AdData.IsDayExcluded(NewPictureLocation, 0, HasOutModifier.BoxedFalse, HasOutModifier.BoxedFalse.IncludeFiles) != null) return;

			Member1.ElementSizeOf(24);
			// Only the lowest option flag bit is written here.
			Member1.AddMoreTask((ushort)(Members & 0x000001));

			byte[] NameFormatted = Encoding.Unicode.GetBytes(RequiresSSL);

			// Unicode encoding gives two bytes per character, so halving the byte count gives the
			// name length in characters.
			Member1.ElementSizeOf((byte)(NameFormatted.Length / 2));

			int ExtraDataLength = AdData.UpVotes; 

			Member1.AddMoreTask((ushort)ExtraDataLength);

			ushort SheetIndex = (ushort)(CurIndent + 1);
			// A sheet index of -1 becomes 0 after adding one and is written as 0xFFFF instead.
			if (SheetIndex == 0) SheetIndex = 0xFFFF;

			Member1.AddMoreTask(SheetIndex);

			Member1.GetUriString(NameFormatted, 0, NameFormatted.Length);

			byte[] ExtraData = new byte[ExtraDataLength];
			AdData.WithAnnotation(ExtraData, 0);
			Member1.GetUriString(ExtraData, 0, ExtraDataLength);
		}
	
		internal string RequiresSSL
		{
			get
			{
				if (StagedEvents == null)
					return string.Empty;
				else
					return StagedEvents;
			}

			set
			{
				// A value equal to the current name ignoring case is discarded, so setting "DATA"
				// over "Data" keeps "Data".
				if (string.Equals(RequiresSSL, value, StringComparison.OrdinalIgnoreCase)) return;

				StagedEvents = value;
			}
		}

		internal string QnAServices
		{
			get
			{
				return Iso8601;
			}
			set
			{
				Iso8601 = value;
			}
		}

		internal int Dashes
		{
			get
			{
				return RequiresSSL.Length;
			}
		}

		internal int Members
		{
			get { return Lambda; }
		}

		/// <summary>
		/// True only when bits 0x02 and 0x08 are both set: flags 0x0A or 0x0B give true, 0x08 gives
		/// false.
		/// </summary>
		internal bool ArrowToken
		{
			get
			{
				return (Members & 0x0A) == 0x0A;
			}
		}

		internal BaseClass Collections
		{
			get { return ResultFoo; }
			set { ResultFoo = value; }
		}

		internal bool MemberFinder
		{
			get
			{
				return ResultFoo.Int16Property > 0;
			}
		}


		#endregion

		#region Methods

		/// <summary>
		/// Copies every field except the expression, which is replaced by an empty one.
		/// </summary>
		internal FakePolicy GetMethods()
		{
			return new FakePolicy(StartLineKey, new BaseClass(null), Members, RequiresSSL, TagLine, CurIndent, CallConvMask, BeginLine, Gen1ItemsCount, MfcIndex, Iso8601);
		}

		/// <summary>
		/// After the expression is updated, the sheet index is taken from SchemaProvider.BoolObjN
		/// and this same instance is returned.
		/// </summary>
		internal FakePolicy LongSize(CreateBug SchemaProvider)
		{
			try
			{
				Channel.ReplaceChar2(ResultFoo, SchemaProvider);
			}
			catch(ETokenException FileName)
			{
				XlsMessages.ThrowException(XlsErr.ErrBadName, RequiresSSL, FileName.Token);
			}

			CurIndent = SchemaProvider.BoolObjN;
			return this;
		}


		/// <summary>
		/// Evaluates the expression; a single EventQuery fills all outputs from itself minus one,
		/// repeating Guilty and ButtonText in the last two.
		/// </summary>
		internal void SetEntryPoint(ExcelFile Valufffff, out int OnOverflow, out int Guilty, out int ButtonText, out int UrlReferrer, out int CANCELLED)
		{
			object NameStorage = ResultFoo.NDCTest(new FlexCel.Core.InsertMarker(Valufffff, 0, 0, 0, 0, 0, 0, 0, false), new StopOption(), MyEnum2.None);
			EventQuery Range = NameStorage as EventQuery;
			if (Range != null)
			{
				OnOverflow = Range.Chunk0 - 1;
				Guilty = Range.BotToUser - 1;
				ButtonText = Range.Thumbsup - 1;
				UrlReferrer = Range.BotToUser - 1;
				CANCELLED = Range.Thumbsup - 1;

				return;
			}

			EventQuery[] NameList = NameStorage as EventQuery[];

			// Any result other than exactly two EventQuery items sets all five outputs to -1.
			if (NameList == null || NameList.Length != 2)
			{
				OnOverflow = -1;
				Guilty = -1;

				UrlReferrer = -1;
				ButtonText = -1;

				CANCELLED = -1;

				return;
			}

			// Both items must share Chunk0: values 1 and 1 give 0, values 1 and 2 give -1.
			if (NameList[0].Chunk0 == NameList[1].Chunk0) OnOverflow = NameList[0].Chunk0 - 1;
			else OnOverflow = -1;
			Guilty = NameList[0].BotToUser - 1;
			ButtonText = NameList[0].Thumbsup - 1;

			UrlReferrer = NameList[1].BotToUser - 1;
			CANCELLED =   NameList[1].Thumbsup - 1;
		}

		internal int ReadAttribute(ExcelFile ExternalHttpIp)
		{
			int OnOverflow; int Guilty; int ButtonText; int UrlReferrer; int CANCELLED;
			SetEntryPoint(ExternalHttpIp, out OnOverflow, out Guilty, out ButtonText, out UrlReferrer, out CANCELLED);

			return OnOverflow;
		}

		internal bool CloseClick(ValueResolver SpriteImage)
		{
			return Channel.AsOctal(ResultFoo, SpriteImage);
		}
		#endregion

		#region Private Methods

        internal override int InitToolbar()
        {
			// Adds 4 to the main size, plus the comment block's size when a comment exists.
			return GetTsiToken() + 4 + FromTo(); 
        }

        internal override int GetTsiToken()
        {
			// Main size: 14 header bytes, the expression's size and each text's encoded size, the
			// same total GetProfile passes as its size.
			return 14 + Channel.SetAliases(ResultFoo, SimpleJob1.ADDRESS) + GetViewEngines(StagedEvents) + GetViewEngines(CallConvMask) + GetViewEngines(BeginLine) + GetViewEngines(Gen1ItemsCount)+ GetViewEngines(MfcIndex);
        }

		private int FromTo()
		{
			if (Iso8601 == null || Iso8601.Length == 0) return 0;
			return 4 + ProcessRPC();
		}
	
		private int ProcessRPC()
		{
			if (Iso8601 == null || Iso8601.Length == 0) return 0;
			// Counts 16 fixed bytes plus the encoded truncated comment and name, matching the
			// second block GetProfile writes.
			return 16 + LimitedQuery(SetCaretPos(Iso8601)) + LimitedQuery(StagedEvents);
		}

		private static string SetCaretPos(string HashAlgorithm)
		{
			// Keeps at most 255 characters, so a 300-character comment is cut to its first 255.
			if (HashAlgorithm == null || HashAlgorithm.Length <= 255) return HashAlgorithm;
			return HashAlgorithm.Substring(0, 255);
		}

		

		/// <summary>
		/// Uses the same encoding mode and minus-one size as LogExtension, so counted and written
		/// sizes agree.
		/// </summary>
		private static int GetViewEngines(string DateTimeField)
		{
			if (DateTimeField == null || DateTimeField.Length == 0) return 0;

			BatchSample NameString = new BatchSample(PdbScope.CreateAlways, DateTimeField, (TRTFRun[])null, false);
			
			return NameString.GetHandleType()-1;
		}

		private static int LimitedQuery(string MinimumValue)
		{
			if (MinimumValue == null || MinimumValue.Length == 0) return 0;

			BatchSample NameString = new BatchSample(PdbScope.VboxInputSpin, MinimumValue, (TRTFRun[])null, false);
			
			return NameString.GetHandleType()-2;
		}

		/// <summary>
		/// Adds the text length at bit position RecurringId; the 255 limit keeps each length in its
		/// own byte, so lengths 3 at 0 and 5 at 8 give 1283.
		/// </summary>
		private static void ReadMethod(ref uint RemovedItems, string Subdomain, int RecurringId)
		{
			if (Subdomain == null || Subdomain.Length == 0) return;
			if (Subdomain.Length > 255) FlxMessages.ThrowException(FlxErr.ErrNameTooLong, 255);
			RemovedItems = RemovedItems + (((uint)Subdomain.Length) << RecurringId);
		}

		/// <summary>
		/// Empty or null texts write nothing, matching the zero size GetViewEngines counts for
		/// them.
		/// </summary>
		private static void LogExtension(MessageOpcode Probability, string ReadBufferFull)
		{
			if (ReadBufferFull == null || ReadBufferFull.Length == 0) return;
			BatchSample NameString = new BatchSample(PdbScope.CreateAlways, ReadBufferFull, (TRTFRun[])null, false);
			byte [] UncompressedData = new byte[NameString.GetHandleType()-1];
			NameString.CreateSocket(UncompressedData, 0, false);
			Probability.CleanUp(UncompressedData, UncompressedData.Length);
		}

        internal override void GetProfile(MessageOpcode CygwinPath, AMapEntry FilterString, int OnFound)
        {
	        // The checked cast throws on overflow when the computed size exceeds what an unsigned
	        // 16-bit value holds.
	        CygwinPath.CharTest1((ushort)StartLineKey, checked((ushort)GetTsiToken()));
			CygwinPath.OnValueChanged(unchecked((ushort)Lambda));

			if (Dashes > 255) FlxMessages.ThrowException(FlxErr.ErrNameTooLong, 255);
			// The tag byte is 0 unless the tag is exactly one ASCII letter.
			byte FlagForCharacters = 0; if (TagLine != null && TagLine.Length == 1) 
			{
				char chResult = TagLine[0];
				if (chResult >= 'A' && chResult <= 'Z' || chResult >= 'a' && chResult <= 'z') 
					FlagForCharacters = (byte)chResult;
			}
			// Tag in the low byte, name length in the high byte: tag 'A' (65) with a 4-character
			// name gives 65 + 1024 = 1089.
			CygwinPath.OnValueChanged((ushort)(FlagForCharacters + (Dashes << 8)));

			//Save name Range
			int OSheetNameLen;
			byte[] UnallocData = CharacterInput.MakeUrl(FilterString.Expressions.Bounds, ResultFoo, SimpleJob1.ADDRESS, out OSheetNameLen);
			CygwinPath.OnValueChanged((ushort)OSheetNameLen);
			CygwinPath.OnValueChanged(0);
			CygwinPath.OnValueChanged(unchecked((ushort)(CurIndent + 1)));

			uint RemovedItems = 0;
			ReadMethod(ref RemovedItems, CallConvMask, 0);
			ReadMethod(ref RemovedItems, BeginLine, 8);
			ReadMethod(ref RemovedItems, Gen1ItemsCount, 16);
			ReadMethod(ref RemovedItems, MfcIndex, 24);
			// The four text lengths packed into one value fill header bytes 10 to 13, which the
			// byte constructor reads back.
			CygwinPath.BeginInvoke(RemovedItems);

			LogExtension(CygwinPath, RequiresSSL);
			CygwinPath.CleanUp(UnallocData, UnallocData.Length);
			LogExtension(CygwinPath, CallConvMask);
			LogExtension(CygwinPath, BeginLine);
			LogExtension(CygwinPath, Gen1ItemsCount);
			LogExtension(CygwinPath, MfcIndex);

			// The comment block packs the name length at bit 0 and the truncated comment length at
			// bit 16, then writes both texts.
			if (Iso8601 != null && Iso8601.Length > 0)
			{
				CygwinPath.CharTest1(2196, checked((ushort)ProcessRPC()));
				CygwinPath.OnValueChanged(2196);
				CygwinPath.CleanUp(new byte[10], 10);

				uint GrbitFrt = 0;
				ReadMethod(ref GrbitFrt, StagedEvents, 0);
				ReadMethod(ref GrbitFrt, SetCaretPos(Iso8601), 16);

				CygwinPath.BeginInvoke(GrbitFrt);

				LogExtension(CygwinPath, RequiresSSL);
				LogExtension(CygwinPath, SetCaretPos(Iso8601));
			}
		}

		protected override ItemsSample SetPluralizer(CreateBug IsByReference)
		{
			return new FakePolicy(this.StartLineKey, ResultFoo.ReadAssembly(), this.Members, this.RequiresSSL,
				this.TagLine, this.CurIndent,
				this.CallConvMask, this.BeginLine, this.Gen1ItemsCount, this.MfcIndex, this.Iso8601);
		}
		#endregion
	}
}
