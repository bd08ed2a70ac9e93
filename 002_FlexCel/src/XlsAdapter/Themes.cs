/*
 * Gives typed views over binary records and writes them back out. Many classes only forward an
 * integer, a byte payload and a context object to OAuthToken. Others read fields at fixed offsets
 * from the inherited DirtyBaseText buffer, for example turning 16-bit codes and 8-byte doubles
 * into TChartRelativeRectangle layouts. Several static helpers emit a fixed sequence on a
 * MessageOpcode: CharTest1 with a number and a length, then the payload values. InputKind keeps
 * one packed 32-bit number that is either a 30-bit integer or the top half of a double, optionally
 * scaled by 100. Its encoder, its decoder and all of its output overrides share that one packed
 * field.
 */
using System;
using System.Globalization;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Adds nothing to OAuthToken; the constructor only forwards its three arguments, as do the
	/// constructors of the other classes here that declare no members.
	/// </summary>
	internal class WhenStep: OAuthToken
	{
		internal WhenStep(int ProfileValues, byte[] SyntaxErrors, DebuggerObject DisplayText): base(ProfileValues, SyntaxErrors, DisplayText)
		{
		}
	}
	internal class SetChannel: OAuthToken
	{
		internal SetChannel(int SiteBase, byte[] Succeeded, DebuggerObject TypeElements): base(SiteBase, Succeeded, TypeElements)
		{
		}
	}
	internal class SetupFixture: OAuthToken
	{
		internal SetupFixture(int FoundRoutes, byte[] IsNotNull, DebuggerObject DroppedDups): base(FoundRoutes, IsNotNull, DroppedDups)
		{
		}
	}
	internal class TrieNode: OAuthToken
	{
		internal TrieNode(int BeepCount, byte[] Brands, DebuggerObject Devices): base(BeepCount, Brands, Devices)
		{
		}
	}
	internal class FnMethod: OAuthToken
	{
		internal FnMethod(int ButtonText, byte[] UrlReferrer, DebuggerObject CANCELLED): base(ButtonText, UrlReferrer, CANCELLED)
		{
		}
	}
	internal class EmptyStatement: OAuthToken
	{
		internal EmptyStatement(int ExternalHttpIp, byte[] SpriteImage, DebuggerObject HashAlgorithm): base(ExternalHttpIp, SpriteImage, HashAlgorithm)
		{
		}
	}
	internal class Int32ToEnum: OAuthToken
	{
		internal Int32ToEnum(int DateTimeField, byte[] MinimumValue, DebuggerObject RemovedItems): base(DateTimeField, MinimumValue, RemovedItems)
		{
		}
		internal int AddTypeMembers()
		{
			// Shifts binds tighter than &, so this is (value >> 3) & 7, giving 0..7; for a value
			// of 40 at offset 12 the result is 5.
			return GetThisValue(12) >> 3 & 7;
		}
	}
	internal class PathIsNull: OAuthToken
	{
		internal PathIsNull(int ReadBufferFull, byte[] CygwinPath, DebuggerObject FilterString): base(ReadBufferFull, CygwinPath, FilterString)
		{
		}
	}
	internal class ConfirmOrder: OAuthToken
	{
		internal ConfirmOrder(int OnFound, byte[] CheckpointTag, DebuggerObject IsByReference): base(OnFound, CheckpointTag, IsByReference)
		{
		}
	}
	internal class ConsoleTarget: OAuthToken
	{
		internal ConsoleTarget(int ProgressSpeed, byte[] ByKeyword, DebuggerObject Mimetypes): base(ProgressSpeed, ByKeyword, Mimetypes)
		{
		}
	}
	internal class KVPair: OAuthToken
	{
		internal KVPair(int ThreadPoolType, byte[] InvalidDSig, DebuggerObject NextTableName): base(ThreadPoolType, InvalidDSig, NextTableName)
		{
		}
	}
	internal class ReadType: TypeTuple
	{
		internal static int AddRange(QSimMeasure RawJson)
		{
			// The CbThunk member short-circuits to 0; any other value defers to the shared
			// TypeTuple result.
			if (RawJson == QSimMeasure.CbThunk)
			{
				return 0;
			}
			return TypeTuple.FulfillAsync();
		}
		internal static void MarkFoldEnd(MessageOpcode NoDefaultValue, QSimMeasure Issued)
		{
			NoDefaultValue.CharTest1(51, 2);
			// The checked cast throws OverflowException when the enum's numeric value is outside
			// 0..65535.
			NoDefaultValue.OnValueChanged(checked((ushort)(int)Issued));
		}
	}
	internal class SaveCommand: OAuthToken
	{
		internal SaveCommand(int JsonSerializer, byte[] ScriptArgs, DebuggerObject FacebookName): base(JsonSerializer, ScriptArgs, FacebookName)
		{
		}
	}
	internal class MockObj: OAuthToken
	{
		internal MockObj(int TooltipText, byte[] SpaManiPedi, DebuggerObject DatePlaced): base(TooltipText, SpaManiPedi, DatePlaced)
		{
		}
	}
	internal class UserError: OAuthToken
	{
		internal UserError(int WriteCount3, byte[] WriterSettings, DebuggerObject Fronttrack): base(WriteCount3, WriterSettings, Fronttrack)
		{
		}
	}
	internal class LastfmBase: OAuthToken
	{
		internal LastfmBase(int IsNotId, byte[] ScfEnergy, DebuggerObject Column1): base(IsNotId, ScfEnergy, Column1)
		{
		}
	}
	internal class MySQLDelegate: OAuthToken
	{
		internal MySQLDelegate(int ResponseType, byte[] SubProperty1, DebuggerObject PauseRequested): base(ResponseType, SubProperty1, PauseRequested)
		{
		}
		/// <summary>
		/// Returns true for exactly the twelve members listed below and false for every other
		/// value, including integers that match no MvxApplication member.
		/// </summary>
		internal static bool TryModify(int TypeFullName)
		{
			switch ((MvxApplication)TypeFullName)
			{
				case MvxApplication.StatementRole:
				{
					return true;
				}
				case MvxApplication.DisposeBuffer:
				{
					return true;
				}
				case MvxApplication.XrdsNamespace:
				{
					return true;
				}
				case MvxApplication.InputBus:
				{
					return true;
				}
				case MvxApplication.Filler:
				{
					return true;
				}
				case MvxApplication.EndTimeOfDay:
				{
					return true;
				}
				case MvxApplication.DomainPassword:
				{
					return true;
				}
				case MvxApplication.Doctype:
				{
					return true;
				}
				case MvxApplication.TheContentType:
				{
					return true;
				}
				case MvxApplication.NoOverwrite:
				{
					return true;
				}
				case MvxApplication.IUnknown:
				{
					return true;
				}
				case MvxApplication.MaxStage:
				{
					return true;
				}
				default:
				{
					return false;
				}
			}
		}
	}
	internal class AfterMapAction: OAuthToken
	{
		internal AfterMapAction(int HardwareId, byte[] NullableDate, DebuggerObject LastChangeDate): base(HardwareId, NullableDate, LastChangeDate)
		{
		}
	}
	internal class CV_SIGNATURE: OAuthToken
	{
		internal CV_SIGNATURE(int AssetsDir, byte[] AutoPostBack, DebuggerObject IsFirstPage): base(AssetsDir, AutoPostBack, IsFirstPage)
		{
		}
	}
	internal class SparkleLink: OAuthToken
	{
		internal SparkleLink(int CallbackUrl, byte[] ChildPopup, DebuggerObject EndCount): base(CallbackUrl, ChildPopup, EndCount)
		{
		}
	}
	internal class MyThing: OAuthToken
	{
		internal MyThing(int NextPage, byte[] LastIntent, DebuggerObject PrecedingQuery): base(NextPage, LastIntent, PrecedingQuery)
		{
		}
	}
	internal class LogHost
		: OAuthToken
	{
		internal LogHost(int SpeechKey, byte[] InitLocals, DebuggerObject HmacLength): base(SpeechKey, InitLocals, HmacLength)
		{
		}
		internal Guid SourceFilePath
		{
			get
			{
				// Only the first 16 bytes are used, so DirtyBaseText must hold at least 16 bytes
				// or Array.Copy throws; Guid(byte[]) reads the first three groups in little-endian
				// order.
				byte[] ThemeName = new byte[16];
				Array.Copy(DirtyBaseText, 0, ThemeName, 0, 16);
				return new Guid(ThemeName);
			}
		}
	}
	internal class WriteMode: HelpOption
	{
		/// <summary>
		/// Both arguments are ignored; no state is kept.
		/// </summary>
		internal WriteMode(int TomorrowLower, byte[] OpenFileImpl)
		{
		}
		internal static void InternList(MessageOpcode AssignToken)
		{
			AssignToken.CharTest1(427, 2);
			AssignToken.OnValueChanged(1);
		}
		internal static int IsPredicate()
		{
			return 6;
		}
	}
	internal class CsvQuotingMode: TypeTuple
	{
		internal static void Backslashes(MessageOpcode SequenceID, int WindowSettings)
		{
			SequenceID.CharTest1(4097, 2);
			// Throws OverflowException for negative values or values above 65535 instead of
			// truncating them.
			SequenceID.OnValueChanged(checked((ushort)WindowSettings));
		}
	}
	internal class _Default: FlexCel.Core.ButtonMixin
	{
		internal _Default(int ResultPath, byte[] ReadLocalTime, DebuggerObject RogueProperty): base(ResultPath, ReadLocalTime, RogueProperty)
		{
		}
		internal bool ColumnType()
		{
			return true;
		}
		public bool ParseRuleSet(int SomeInt, int InToken, int IsLastPage)
		{
			// The XOR is done in 16 bits and sign-extended before it is compared with the 32-bit
			// value at offset 12. Arguments 1, 2 and 4 give 7, which matches only if that int is
			// 7; a result above 0x7FFF becomes negative.
			return (short)((short)((short)(0 ^ (short)SomeInt) ^ (short)InToken) ^ (short)IsLastPage) == FlexCel.Core.ByteArrayOps.GetInt32(DirtyBaseText, 12);
		}
		internal int GetAllMessages()
		{
			// A nonzero value at any of the four mode offsets forces 7, whatever is stored at
			// offset 16.
			if (GetThisValue(18) != 0 || GetThisValue(20) != 0 || GetThisValue(22) != 0 || GetThisValue(24) != 0)
				return 7;

			// Takes bits 1 to 4 of the value at offset 16, giving 0..15; a value of 10 gives 5.
			return (GetThisValue(16) >> 1) & 15;
		}
		internal double ResetPeriod
		{
			get
			{
				// The four doubles sit back to back at offsets 26, 34, 42 and 50, eight bytes
				// each, and are read in the machine's byte order.
				return BitConverter.ToDouble(DirtyBaseText, 26);
			}
		}
		internal double TopBlock
		{
			get
			{
				return BitConverter.ToDouble(DirtyBaseText, 34);
			}
		}
		internal double JsonSerializer
		{
			get
			{
				return BitConverter.ToDouble(DirtyBaseText, 42);
			}
		}
		internal double HasStrongName
		{
			get
			{
				return BitConverter.ToDouble(DirtyBaseText, 50);
			}
		}
		public TChartLayoutMode HandlesClause
		{
			get { return WrapResult(18); }
		}
		public TChartLayoutMode QuotedValue
		{
			get { return WrapResult(20); }
		}
		public TChartLayoutMode PrimaryMail
		{
			get { return WrapResult(22); }
		}
		public TChartLayoutMode BarValue2
		{
			get { return WrapResult(24); }
		}
		private TChartLayoutMode WrapResult(int OffLabel)
		{
			// Code 1 maps to Factor and 2 to Edge; 0 and any other code fall back to Auto.
			switch (ConvertFinally(OffLabel))
			{
				case 1: return TChartLayoutMode.Factor;
				case 2: return TChartLayoutMode.Edge;
				default: return TChartLayoutMode.Auto;
			}
		}
		public bool CutToSecond()
		{
			// True when either of the first two modes, at offsets 18 and 20, is Auto.
			return HandlesClause == TChartLayoutMode.Auto || QuotedValue == TChartLayoutMode.Auto;
		}
		public TChartRelativeRectangle TestPrecision()
		{
			// Uses only the first two modes and the first two doubles; the last two modes are
			// fixed to Auto and the last two values to 0.
			return new TChartRelativeRectangle(HandlesClause, QuotedValue, TChartLayoutMode.Auto, TChartLayoutMode.Auto, ResetPeriod, TopBlock, 0
				, 0);
		}
		/// <summary>
		/// The modes go in the order of the getters' offsets: 18, 20, 22 and 24.
		/// </summary>
		public TChartRelativeRectangle TestWriteBytes()
		{
			// The doubles follow in the same order: offsets 26, 34, 42 and 50.
			return new TChartRelativeRectangle(HandlesClause, QuotedValue, PrimaryMail, BarValue2, ResetPeriod, TopBlock, JsonSerializer, HasStrongName);
		}
	}
	internal class ActionEndpoint
		: FlexCel.Core.ButtonMixin
	{
		internal ActionEndpoint(int SmtpUserName, byte[] SendCallbacks, DebuggerObject IsExecuting): base(SmtpUserName, SendCallbacks, IsExecuting)
		{
		}
		internal bool Export()
		{
			return true;
		}
		public TChartRelativeRectangle ReplyTryAgain()
		{
			// This layout sits eight bytes later than the one in _Default: the mode codes are at
			// 26 to 32 and the doubles at 34, 42, 50 and 58.
			return new TChartRelativeRectangle(GetEndOfRun(26), GetEndOfRun(28), GetEndOfRun(30), GetEndOfRun(32), BitConverter.ToDouble(DirtyBaseText, 34)
				, BitConverter.ToDouble(DirtyBaseText, 42), BitConverter.ToDouble(DirtyBaseText, 50), BitConverter.ToDouble(DirtyBaseText, 58));
		}
		private TChartLayoutMode GetEndOfRun(int PagePos)
		{
			switch (ConvertFinally(PagePos))
			{
				case 1: return TChartLayoutMode.Factor;
				case 2: return TChartLayoutMode.Edge;
				default: return TChartLayoutMode.Auto;
			}

		}
		public TChartLayoutTarget BuildDialog()
		{
			// Only the low bit of byte 16 is tested; every other bit in that byte is ignored.
			if ((DirtyBaseText[16] & 1) == 1) return TChartLayoutTarget.Inner;

			return TChartLayoutTarget.Outer;
		}
		public bool AddCustom()
		{
			return RemoveFolding(26) == 0;
		}
		public bool FindSegment(int ListItemValue, int TypeConverters, int Synthesized, int Clippy)
		{
			// Compares against the codes at offsets 18 to 24, not the 26 to 32 range that
			// ReplyTryAgain uses for its modes.
			return ListItemValue == ConvertFinally(18) && TypeConverters == ConvertFinally(20) && Synthesized == ConvertFinally(22) && Clippy ==
				ConvertFinally(24);
		}
	}
	internal class AQueryClause: OAuthToken
	{
		internal AQueryClause(int SubFlowMode, byte[] PreviousLevel, DebuggerObject FullJobName): base(SubFlowMode, PreviousLevel, FullJobName)
		{
		}
	}
	internal sealed class InputKind
		: OPWrapper1
	{
		/// <summary>
		/// Packed number: bit 1 set means bits 2 to 31 hold a signed integer; bit 1 clear means
		/// bits 2 to 31 are the top bits of a double. In both forms, bit 0 set means the result is
		/// divided by 100.
		/// </summary>
		internal int XmlSerializer;
		internal InputKind(byte[] ColumnTemplate)
		{
			XmlSerializer = BitConverter.ToInt32(ColumnTemplate, 6);
		}
		internal InputKind(double AccessCode)
		{
			// If the value has no packed form, an ErrInvalidCellValue error is raised with the
			// value formatted in the current culture.
			if (!EndBreakLease(AccessCode, ref XmlSerializer))
				FlxMessages.ThrowException(FlxErr.ErrInvalidCellValue, AccessCode.ToString(CultureInfo.CurrentCulture));
		}
		internal override int InterfaceName => 638;
		internal override byte AddTab()
		{
			return 3;
		}
		internal override object VisitRuleSet(ShellService TargetFolder, ref BotServices MaxServerCount)
		{
			return ResolveTypeOf();
		}
		internal override double CheckExists(out TCellType DataTypeId, out TFlxFormulaErrorValue FooValueBar)
		{
			DataTypeId = TCellType.Number;
			// The error slot receives the raw value 255 cast to the enum, since a number carries
			// no error.
			FooValueBar = (TFlxFormulaErrorValue)255;
			return ResolveTypeOf();
		}
		internal double ResolveTypeOf()
		{
			double AllInfo = 0;
			// The arithmetic shift keeps the sign: 26 (bits 1 set, 0 clear) decodes to 6, and 27
			// decodes to 6 / 100 = 0.06.
			if ((XmlSerializer & 2) == 2)
				AllInfo = XmlSerializer >> 2;
			else
			{
				byte[] Bytes = new byte[8];
				// The two flag bits are cleared and the rest becomes the high 32 bits of the
				// double, with the low 32 bits left zero.
				uint Exp = (uint) (XmlSerializer & 0xfffffffc);
				FlexCel.Core.ByteArrayOps.SetUInt32(Bytes, 4, Exp);
				AllInfo = BitConverter.ToDouble(Bytes, 0);
			}
			if ((XmlSerializer & 1) == 1)
				return AllInfo / 100;
			return AllInfo;
		}
		internal static bool EndBreakLease(double BaseString, ref int WelcomeAboard)
		{
			// Negative zero equals 0, so this turns -0.0 into +0.0 and drops its sign bit before
			// encoding.
			if (BaseString == 0)
				BaseString = 0;

			// The first pass tries the value as it is and the second pass tries it times 100,
			// which is why the decoder divides by 100 when bit 0 is set.
			for (byte Shift100 = 0; Shift100 < 2; Shift100++)
			{
				double MulValue = BaseString * (1 + 99 * Shift100);
				// NaN, infinities and values that overflow once multiplied by 100 cannot be
				// packed.
				if (double.IsInfinity(MulValue) || double.IsNaN(MulValue))
				{
					return false;
				}

				byte[] Bytes64 = BitConverter.GetBytes(MulValue);
				int Exp = Bytes64[0] | (Bytes64[1] << 8) | (Bytes64[2] << 16) | (Bytes64[3] << 24);
				// The float form is tried first and applies when the low 32 bits are zero and the
				// two flag bits are free. For 1.23, the second pass gives 123.0, whose high word
				// 0x405EC000 qualifies and becomes 0x405EC001.
				if (unchecked((uint) Exp) == 0 && (Bytes64[4] & 3) == 0)
				{
					Bytes64[4] += Shift100;
					WelcomeAboard = BitConverter.ToInt32(Bytes64, 4);
					return true;
				}

				// maxVal is 2^29 - 1, so integers from -536870912 to 536870911 fit once shifted
				// left two bits.
				const long maxVal = (1L << (31 - 2)) - 1;
				if (Math.Floor(MulValue) == MulValue && MulValue <= maxVal && MulValue >= -(maxVal + 1))
				{
					// Adds the integer flag 2 and the scale flag; on a little-endian machine
					// 1234567 misses the float form because of its low mantissa bits, and encodes
					// as 1234567 * 4 + 2 = 4938270.
					WelcomeAboard = (Convert.ToInt32(MulValue) << 2) + Shift100 + 2;
					return true;
				}
			}

			return false;
		}
		internal static bool GetPoints3(double IsNumeric)
		{
			int Result = 0;
			// Runs the encoder only to learn whether the value fits; the packed result is
			// discarded.
			return EndBreakLease(IsNumeric, ref Result);
		}
		protected override ItemsSample SetPluralizer(CreateBug FindBy)
		{
			// The base result is cast to InputKind, so the cast throws if base returns another
			// type; the packed field is then copied onto it.
			InputKind Ptg = (InputKind)base.SetPluralizer(FindBy);
			Ptg.XmlSerializer = XmlSerializer;
			return Ptg;
		}
		internal override void GetProfile(MessageOpcode Subtotal, AMapEntry IntroSent, int Iterations)
		{
			Subtotal.ParseIndexer(XmlSerializer);
		}
		internal override void FindAssemblies(DailyCalendar MaxVersion, int MINUTES, AttributeBlock HasOverrides)
		{
			double R = ResolveTypeOf();
			// Writes the decoded value, not the packed one, as eight bytes.
			MaxVersion.GetUriString(BitConverter.GetBytes(R), 0, 8);
		}
		internal override int GetTsiToken()
		{
			// Four bytes more than the base reports, matching the packed Int32 written after it.
			return checked(base.GetTsiToken() + 4);
		}
		internal override void TestHue(MessageOpcode FauxHomePath, AMapEntry FileSummaries, int IsRetryable, int TopIntentScore, int ReadOutEvents, int NumberToTake)
		{
			BeginExecute(FauxHomePath, FileSummaries, IsRetryable, TopIntentScore, ReadOutEvents, NumberToTake, XmlSerializer);
		}
		internal static void BeginExecute(MessageOpcode FakeEvents, AMapEntry MethodCount, int IsElevated, int DefaultOffset, int RotateZoom,
			int NewToken, int UpdateMillis)
		{
			FakeEvents.CharTest1(189, unchecked((ushort)(NewToken - 4)));
			// Packs two 16-bit values into one: IsElevated 3 and DefaultOffset 5 give 0x00050003.
			FakeEvents.BeginInvoke((ushort)IsElevated + (((uint)(ushort)DefaultOffset) << 16));
			FakeEvents.OnValueChanged(MethodCount.OrOperator(RotateZoom));
			FakeEvents.ParseIndexer(UpdateMillis);
		}
		internal override void TestEnumFlags(MessageOpcode StatsPeriodSec, int SendEmails, AMapEntry JsonEncode)
		{
			CheckToken(StatsPeriodSec, SendEmails, JsonEncode, XmlSerializer);
		}
		internal static void CheckToken(MessageOpcode FastMod, int BuildNumber, AMapEntry Filepath, int NotOrdered)
		{
			FastMod.OnValueChanged(Filepath.OrOperator(BuildNumber));
			FastMod.ParseIndexer(NotOrdered);
		}
		internal override void SendHelpPage(MessageOpcode ILRange, int IsEmptyElement, int IsExplicit, AMapEntry SourceVersion)
		{
			GetDbCommand(ILRange, IsEmptyElement, IsExplicit, SourceVersion, XmlSerializer);
		}
		internal static void GetDbCommand(MessageOpcode NSDiag, int MsgTypeId, int OffsetLayer, AMapEntry Hotels, int Platform)
		{
			OcticonImage.GetFloatValue(MsgTypeId);
			NSDiag.OnValueChanged(Hotels.OrOperator(OffsetLayer));
			NSDiag.CleanUp(BitConverter.GetBytes(Platform), 4);
			// Throws OverflowException if MsgTypeId is outside 0..65535; this happens after the
			// earlier writes have already been made.
			NSDiag.OnValueChanged(checked((ushort)MsgTypeId));
		}
		internal override int ToStreamAsync()
		{
			return InitToolbar();
		}
		internal override int ApproxEquals()
		{
			return 6;
		}
		internal override int JsonOnly()
		{
			return 8;
		}
		internal override void FireIn(ViewRenderer AttemptedValue, int Latitude, XrdsPublisher OmitRootObject, BlobHeapBuffer NumberToLimit)
		{
			double Fl = ResolveTypeOf();
			// Only non-negative values below 2958466 are written as an ISO 8601 local date with
			// type "d", and only when StateChanges is set; all other values are written as a plain
			// number.
			if (NumberToLimit.StateChanges && Fl >= 0 && Fl < 2958466)
			{
				AttemptedValue.RewindStream("t", "d");
				AttemptedValue.GenTypedArg("v", FlxDateTime.ToISO8601Local(Fl, NumberToLimit.BuffPosition));
			}
			else
				AttemptedValue.TestEnumName("v", Fl);
		}
	}
	internal class StackPopper
		: ImageService
	{
		internal StackPopper(int ModeKind, byte[] ThrowError, CanvasRenderer OptionalInput, DebuggerObject Pooled): base(ModeKind, ThrowError, OptionalInput, Pooled)
		{
		}
		internal override bool EndPeekMessage()
		{
			// True once the 2-byte entry at index RawMap ends at or past the buffer end. With a
			// buffer of 8 bytes, RawMap 0 gives 6 (false) and RawMap 1 gives 8 (true).
			return 4 + (RawMap + 1) * 2 >= DirtyBaseText.Length;
		}
		internal override LongPair DiscoverAsync()
		{
			// Pairs the base value at offset 2 plus the current index with the converted entry at
			// 4 + 2 * RawMap, then advances the index, so each call consumes one entry.
			LongPair Result = new LongPair((GetThisValue(2) + RawMap), ShouldRecover.ConstructUri(GetThisValue(4 + RawMap*2)), OtherSource.UrlSegment);
			RawMap++;
			return Result;
		}
	}
}
