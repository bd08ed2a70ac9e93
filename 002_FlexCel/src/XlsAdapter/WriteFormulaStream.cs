/*
 * Reads a record stream whose five-byte header Create2 validates, and turns each record into
 * objects passed to Label6. RunElevated reads a one-byte token into UNSAFE.OtherSub, then
 * WithCookies and InvokeCallsNth turn UNSAFE.BuildNumber into a payload length (TabCount) and a
 * record code. GetCommitPoint reads that payload and TestAsGuid or LoadGuidStream convert it.
 * CheckExps then pre-reads the next token, or supplies record 10 with no payload once the stream
 * is exhausted. PropertyAccess, set from the header version in the first record, switches string
 * reading and several layouts between 8-bit and two-byte forms.
 */
using System;
using System.Text;
using System.IO;
using FlexCel.Core;
using System.Runtime.ConstrainedExecution;

namespace FlexCel.XlsAdapter
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	internal class ObjExpr: SqlCeColumn
	{
		#region Variables
		[FlexCel.Core.Borrower]
		private readonly Stream DirtyBaseText;
		/// <summary>
		/// Stays at its default until TestAsGuid sees record 2057. From then on, AssemblyTable
		/// means 8-bit strings and LiteralString means two-byte strings.
		/// </summary>
		private NotNullAdapter PropertyAccess;
		[FlexCel.Core.Borrower]
		private readonly CaptureAdal TheProperties;
		/// <summary>
		/// Sequential number handed to each record 1054, starting at 233 and incremented after
		/// every use.
		/// </summary>
		private int LengthTable;
		[FlexCel.Core.Borrower]
		private readonly ExcelFile ObjectStart;
		/// <summary>
		/// Holds the five header bytes read by Create2, so the first token and payload come from
		/// here instead of the stream. GetCommitPoint sets it back to null once they are consumed.
		/// </summary>
		private byte[] RequestMock;
		/// <summary>
		/// Stream length captured at construction. Following compares the tracked position against
		/// it.
		/// </summary>
		private readonly long EventPtr;
		/// <summary>
		/// Position tracked by FindSeatTypes and GetConversion rather than taken from the stream
		/// itself. Following relies on it staying in step with every read.
		/// </summary>
		private long MaxIterCnt;
		[FlexCel.Core.Borrower]
		private readonly ReplayProxy CharsUsed;
		[FlexCel.Core.Borrower]
		private readonly ValueTypes Denominator;
		/// <summary>
		/// Passed with every field that ClearSetting reads to XmlMockAdapter.AskToCancel.
		/// </summary>
		private readonly int FOREACH;
		#endregion

	    #region Ctor
		internal ObjExpr(Stream BoundType, CaptureAdal CanSplit, MyThing ZOrder, SeatsReserved PrivateData, FlexCel.Core.IFlexCelFontList OuterSelector, ReplayProxy StreetName, ValueTypes SpaceAsPlus, ExcelFile FullNames, XmlMockAdapter IsNestedPublic, int Values1, 
			AnnotationList Int16Property, RegRel32 IndexBounds, OpenIdLogin IsSerializable)
			: base(PrivateData, OuterSelector, ZOrder, FullNames.XlsBiffVersion, IsNestedPublic, Int16Property, IndexBounds, FullNames.PrivateGetter, IsSerializable)

		{
			DirtyBaseText = BoundType;
			TheProperties = CanSplit;
			LengthTable = 233;
			ObjectStart = FullNames;
			CharsUsed = StreetName;
			Denominator = SpaceAsPlus;
			EventPtr = DirtyBaseText.Length;
			MaxIterCnt = DirtyBaseText.Position;
			FOREACH = Values1;
		}
		#endregion

		#region Sharing

		internal override void GetConversion(int JumpOrigins, OpenIdLogin IsConstrained)
		{
			// Looks up the stored offset for the entry and moves both the stream and the tracked
			// position to it. Without updating MaxIterCnt, Following would report the wrong
			// end-of-stream state.
			long NewIdx = IsConstrained.IsPublic.BottomFrames[JumpOrigins].LogActivity();
			DirtyBaseText.Seek(NewIdx, System.IO.SeekOrigin.Begin);
			MaxIterCnt = NewIdx;
		}

		internal override bool Following
		{
			// True once reads reach the length seen at construction. CheckExps then stops reading
			// tokens.
			get { return MaxIterCnt >= EventPtr; }
		}


		public override ListLayoutAuto IndexSizes
		{
			get
			{
				return FlexCel.Core.ListLayoutAuto.DeviceStart;
			}
		}

		#endregion

		#region Private Methods
		private void FindSeatTypes(System.IO.Stream NewStartDate, byte[] EventTypes, int TestCollection, int ScrolledWindow)
		{
			// Every payload read goes through here, which keeps MaxIterCnt equal to the bytes
			// consumed.
			Sh.Read(NewStartDate, EventTypes, TestCollection, ScrolledWindow);
			MaxIterCnt += ScrolledWindow;
		}

		/// <summary>
		/// Validates the header. Byte 0 must be 9, the field at offset 1 must be 9, 271 or 270, and
		/// the field at offset 3 must be 5. It returns false, rather than throwing, when fewer than
		/// five bytes remain or any check fails. On success the bytes stay in RequestMock for
		/// RunElevated and GetCommitPoint.
		/// </summary>
		internal bool Create2()
		{
			RequestMock = new byte[5];
			if (DirtyBaseText.Length - DirtyBaseText.Position < RequestMock.Length) return false; //Can't read the header

			FindSeatTypes(DirtyBaseText, RequestMock, 0, RequestMock.Length);

			if (RequestMock[0] != 9) return false;
			int InvalidPassword = FlexCel.Core.Preferences.CreateField(RequestMock, 1);

			switch (InvalidPassword)
			{
				case 9:
				case 271:
				case 270:
					break;
				default:
					return false;
			}

			if (FlexCel.Core.Preferences.CreateField(RequestMock, 3) != 5) return false;
			return true;
		}

		internal override void RunElevated()
		{
			
			// After Create2 the first token is already in RequestMock[0], so no stream byte is
			// read for it.
			if (RequestMock != null)
			{
				UNSAFE.OtherSub[0] = RequestMock[0];
				UNSAFE.OtherSub[1] = 0;
			}
			else
			{
				this.FindSeatTypes(DirtyBaseText, UNSAFE.OtherSub, 0, 1);
				UNSAFE.OtherSub[1] = 0;
			}

			// The length depends on PropertyAccess, so some tokens get a longer payload in
			// LiteralString mode; for example, TimerDisabled gives 9 instead of 6. The length must
			// be computed before BuildNumber is overwritten with the record code on the next line.
			UNSAFE.TabCount = WithCookies((LeafCobol1)UNSAFE.BuildNumber, PropertyAccess);
			UNSAFE.BuildNumber = (int)InvokeCallsNth((LeafCobol1)UNSAFE.BuildNumber);
		}

		internal CaptureAdal EndDateTime
		{
			get { return TheProperties; }
		}

		#endregion

		#region Not in ExpCollection

		/// <summary>
		/// These record operations are not supported for this stream and always report an invalid
		/// file.
		/// </summary>
		internal override void PointToPalette(OrderStatus LuisServiceIds, ref int ProfileName)
		{
			XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
		}

		internal override void TestLightness()
		{
			XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
		}

		internal override WebApiConfig EmitAttribute()
		{
			XlsMessages.ThrowException(XlsErr.ErrInternal);
			return null;
		}
		#endregion

		#region Rule Getters

		/// <summary>
		/// Handles the first record. Only code 2057 produces a container, and only the first time
		/// it sets PropertyAccess, from the version in the payload's first field: 9 selects 8-bit
		/// strings, while 271 and 270 select two-byte strings. Any other version throws.
		/// </summary>
		internal override TShapeContainer TestAsGuid()
		{
			int NewCount; byte[] LoadInte;
			GetCommitPoint(null, out NewCount, out LoadInte);
			TShapeContainer RequestBooleanValue = null;
			switch (NewCount)
			{
				case 2057:
					RequestBooleanValue = new TShapeContainer(2057, AppendToMember(LoadInte), null);

					if (PropertyAccess == default(NotNullAdapter))
					{
						switch (FlexCel.Core.Preferences.CreateField(LoadInte, 0))
						{
							case 9:
								PropertyAccess = NotNullAdapter.AssemblyTable;
								break;
							case 271:
								PropertyAccess = NotNullAdapter.LiteralString;
								break;
							case 270:
								PropertyAccess = NotNullAdapter.LiteralString;
								break;
							default:
								XlsMessages.ThrowException(XlsErr.ErrPxlIsInvalid);
								break;
						}
					}
					break;
			}


			// Pre-reads the next token before BuildCommit, so UNSAFE always describes the upcoming
			// record when the next call starts.
			CheckExps();

			Label6.BuildCommit(NewCount);

			return RequestBooleanValue;
		}

		#endregion

		#region Load

		internal override LogOnModel AddSource()
		{
			XlsMessages.ThrowException(XlsErr.ErrInternal);
			return null;
		}

		/// <summary>
		/// Dispatches one record by its code. Several cases read extra string bytes from the stream
		/// after the fixed payload, so the order of reads here must match the file. For codes 10
		/// and 61, IsFaulted picks which Label6 method receives the object. Code 47 throws as
		/// password protected, and unknown codes throw as invalid.
		/// </summary>
		internal override void LoadGuidStream(JSONHelper Venues, bool IsFaulted)
		{
			int NewCount; byte[] LoadInte;

			GetCommitPoint(Venues, out NewCount, out LoadInte);

			switch (NewCount)
			{
				case 10:
					
					JobRunShell AddJobExp = new JobRunShell(10, RemoveChunks(LoadInte), null);
					if (IsFaulted) Label6.LogonUser(AddJobExp);
					else Label6.CreateTagSpans(AddJobExp);
					break;
				case 6:
					SetErrorAttributes(Venues, LoadInte);
					Label6.ClearDirtyFlag(Venues, ProcSymIa64.WrapIntoQuotes(CursorZoomOut, SpecTestSub(LoadInte), NElectrons));
					break;
				case 133:
					Label6.TaggedTrace(new JsonType(0, 0, EventsEmitted(LoadInte)));
					break;

				case 513:
					SetErrorAttributes(Venues, LoadInte);
					Label6.StaticMethod(Venues, GeneralItem.NoData);
					break;
				case 517:
					SetErrorAttributes(Venues, LoadInte);
					Label6.StaticMethod(Venues, new UpdateFlags(LoadInte[5], LoadInte[6]));
					break;
				case 515:
					SetErrorAttributes(Venues, LoadInte);
					Label6.StaticMethod(Venues, new QuitValue(BitConverter.ToDouble(LoadInte, 5)));
					break;
				case 519:
					{
						// The string length is one byte in 8-bit mode and a wider field otherwise.
						// The string characters follow in the stream.
						if (PropertyAccess == NotNullAdapter.AssemblyTable) Label6.AllText(Venues, new FindCommand(GetComplete(LoadInte[0])));
						else Label6.AllText(Venues, new FindCommand(GetComplete(FlexCel.Core.Preferences.CreateField(LoadInte, 0))));
					}
					break;
				case 224:
					Label6.FindMemberRef(new OpenIdProvider(224, HasBounds(LoadInte), CharsUsed, Denominator, null));
					// Counts record 224 objects in the inherited LiveQueue.
					LiveQueue++;
					break;
				case 49:
					Label6.Test1x1x0(new ModuleRefProps(49, PersistNull(LoadInte), null));
					break;
				case 1054:
					// The record's first byte gives the string length; the next sequential number
					// from LengthTable is passed along and then advanced.
					Label6.TakePicture(new IsValidValues(GetComplete(LoadInte[0]), LengthTable, ObjectStart.RecoveryMode, ObjectStart.ActiveFileName));
					LengthTable++;
					break;
				case 516:
					SetErrorAttributes(Venues, LoadInte);
					Label6.StaticMethod(Venues, SystemAssembly.ItemEqual1(GetComplete(FlexCel.Core.Preferences.CreateField(LoadInte, 5)), null));
					break;
				case 520:
					Label6.TestSetTwice(Venues, new Protocol(WhenOther(LoadInte), null));
					break;
				case 24:
					Label6.CheckMethod(RunningProcess.GetOptions(CursorZoomOut, 24, JTokenToString(LoadInte), NElectrons));
					break;
				case 61:
					TeamsSample TextObject = new TeamsSample(61, GetServer(LoadInte), null);
					if (IsFaulted) Label6.GetIcon(TextObject);
					else Label6.CheckModifiers(TextObject);
					break;
				case 574:
					Label6.RemoveMappings(new BranchesSample(574, MatchTags(LoadInte)));
					break;
				case 65:
					Label6.ToInts(new MvxTypeCache(65, GetOrSet(LoadInte)));
					break;
				case 29:
					Label6.GoToTab(new EmittedStream(29, Primitives1(LoadInte), null));
					break;
				case 125:
					Label6.KeySet(new EncodeMethod(125, GetStartLine(LoadInte), null, null));
					break;
				case 549:
					Label6.PostProcess(new LiteralExpr(549, CheckSetupPage(LoadInte), null));
					break;
				case 85:
					Label6.ImportInt(SignOutAsync(LoadInte));
					break;
				case 47:
					XlsMessages.ThrowException(XlsErr.ErrFileIsPasswordProtected);
					break;
				case 66:
					Label6.TimerElapsed(new FlexCel.Core.FindAllCommand(NewCount, LoadInte, null));
					break;


				case 140:
					Label6.OffsetToString(new FlexCel.Core.MetroBinder(NewCount, LoadInte, null));
					break;

				default:
					XlsMessages.ThrowException(XlsErr.ErrPxlIsInvalid);
					break;
			}

			CheckExps();

			Label6.BuildCommit(NewCount);

		}

		internal override LogOnModel TestOneSecond(JSONHelper EmittedEvents)
		{
			XlsMessages.ThrowException(XlsErr.ErrPxlIsInvalid);
			return null;
		}

		/// <summary>
		/// Reads the payload for the current token, taking it from the header buffer the first
		/// time. Payloads of code 9 skip the CheckpointByte.EndObject.PrintToken transformation;
		/// every other code goes through it when EndObject is set. PrintToken is given the
		/// payload's starting stream offset, computed as the position minus the payload length.
		/// </summary>
		private void GetCommitPoint(JSONHelper TildeToken, out int LoggedInUser, out byte[] NewSaltLength)
		{
			LoggedInUser = UNSAFE.BuildNumber;
			NewSaltLength = new byte[UNSAFE.TabCount];
			if (RequestMock != null)
			{
				// The header buffer holds four bytes after the token, so this path only works for
				// payloads of at most four bytes.
				Array.Copy(RequestMock, 1, NewSaltLength, 0, NewSaltLength.Length);
				RequestMock = null;
			}
			else
			{
				this.FindSeatTypes(DirtyBaseText, NewSaltLength, 0, NewSaltLength.Length);
			}

			if (this.CheckpointByte.EndObject != null && LoggedInUser != 9)
				NewSaltLength = CheckpointByte.EndObject.PrintToken(NewSaltLength, DirtyBaseText.Position - NewSaltLength.Length, 0, NewSaltLength.Length, NewSaltLength.Length);

			if (TildeToken != null)
			{
				// Payloads of two bytes or fewer leave Hostname at 0. The other two fields are
				// reset here, and SetErrorAttributes fills them for some record codes.
				if (NewSaltLength.Length > 2) TildeToken.Hostname = BitConverter.ToUInt16(NewSaltLength, 0);
				else TildeToken.Hostname = 0;

				TildeToken.Field0 = 0;
				TildeToken.SingletonOnly = 0;
			}
		}

		private void CheckExps()
		{
			if (Following)
			{
				// Supplies record 10 with an empty payload at the end of the stream, so
				// LoadGuidStream's case 10 runs last.
				UNSAFE.BuildNumber = 10;
				UNSAFE.TabCount = 0;
			}
			else RunElevated();
		}

		private void  SetErrorAttributes(JSONHelper AnyChar, byte[] ReplicaSetName)
		{
			// Returns without effect when no JSONHelper is supplied. Field0 takes payload byte 2,
			// and SingletonOnly takes the field at offset 3 converted by AskToCancel.
			if (AnyChar == null) return;
			AnyChar.Field0 = ReplicaSetName[2];
			AnyChar.SingletonOnly = CustomEvent(ReplicaSetName);
		}

		private int CustomEvent(byte[] CodeString)
		{
			return ClearSetting(CodeString, 3);
		}

		private int ClearSetting(byte[] PresetValues, int LeaseDuration)
		{
			return XmlMockAdapter.AskToCancel(FlexCel.Core.Preferences.CreateField(PresetValues, LeaseDuration), FOREACH);
		}

		/// <summary>
		/// Reads IsDefined characters straight from the stream. In 8-bit mode that is IsDefined
		/// ASCII bytes; otherwise it is IsDefined*2 bytes decoded as UTF-16, so a length of 3 reads
		/// 6 bytes.
		/// </summary>
		private string GetComplete(int IsDefined)
		{
			byte[] _array;
			if (PropertyAccess == NotNullAdapter.AssemblyTable)
			{
				//Regular string
				_array = new byte[IsDefined];
				FindSeatTypes(DirtyBaseText, _array, 0, _array.Length);

				return EncodingHelper.ASCII.GetString(_array, 0, _array.Length);
			}

			//unicode
			_array = new byte[IsDefined * 2];
			FindSeatTypes(DirtyBaseText, _array, 0, _array.Length);

			return Encoding.Unicode.GetString(_array, 0, _array.Length);
		}
		#endregion

		#region Translate
		/// <summary>
		/// Values up to 127 are shifted by 8 modulo 128, and larger values map to 64. For example,
		/// 0 becomes 8, 119 becomes 127, 120 becomes 0, and 200 becomes 64.
		/// </summary>
		private static byte BuildResults(byte RequestLimit)
		{
			if (RequestLimit > 127) return 64;
			return (byte)((RequestLimit + 8) & 127);
		}

		/// <summary>
		/// Fills HttpGone from AcceptUrl to its end with stream bytes, then lets UriIdentifier
		/// convert that tail using code page 1252. It returns a new array made of the first
		/// AcceptUrl bytes plus the converted data, with the converted length written at
		/// TotalIndexSize.
		/// </summary>
		private byte[] DetectNetFx(CaptureAdal CancelRoute, Stream INCREASING, byte[] HttpGone, int AcceptUrl, int TotalIndexSize)
		{
			FindSeatTypes(INCREASING, HttpGone, AcceptUrl, HttpGone.Length - AcceptUrl);

			UriIdentifier EgrSettings = new UriIdentifier();
			EgrSettings.TestServers(HttpGone, AcceptUrl, HttpGone.Length, CancelRoute, null, PropertyAccess, EncodingHelper.GetEncoding(1252), 5, false);

			int Capacity = EgrSettings.CultureNames;

			byte[] Scanner2 = new byte[AcceptUrl + Capacity];
			Array.Copy(HttpGone, 0, Scanner2, 0, AcceptUrl);

			EgrSettings.RenderBody(Scanner2, AcceptUrl);
			FlexCel.Core.Preferences.InsertAt(Scanner2, TotalIndexSize, Capacity);

			return Scanner2;
		}

		private static byte[] AppendToMember(byte[] ViewPath)
		{
			// Only bytes 2 and 3 come from the payload; the other fourteen bytes are fixed.
			return new byte[]{0x0, 0x06, ViewPath[2], ViewPath[3], 211, 24, 205, 7, 0x0, 0x0, 0x0, 0x0, 0x06, 0x03, 0, 0};
		}

		private static byte[] RemoveChunks(byte[] Regular)
		{
			// Returns the same array instance, not a copy.
			return Regular;
		}

		/// <summary>
		/// Builds a 22-byte fixed part, followed by data whose length is the field at offset 14.
		/// DetectNetFx reads exactly that many bytes from the stream, converts them, and stores the
		/// converted size at offset 20.
		/// </summary>
		private byte[] SpecTestSub(byte[] Ellipsis)
		{
			int DataLen = FlexCel.Core.Preferences.CreateField(Ellipsis, 14);
			byte[] Result = new byte[22 + DataLen];
			Array.Copy(Ellipsis, 0, Result, 0, 3);

			FlexCel.Core.Preferences.InsertAt(Result, 4, CustomEvent(Ellipsis));
			// Payload bytes 5-12 land at 6-13, and byte 14 keeps only the 0x5B bits of payload
			// byte 13.
			Array.Copy(Ellipsis, 5, Result, 6, 8);

			Result[14] = (byte)(Ellipsis[13] & 0x5B);
			Result = DetectNetFx(EndDateTime, DirtyBaseText, Result, 22, 20);
			return Result;
		}

		private string EventsEmitted(byte[] ShowRequestId)
		{
			return GetComplete(ShowRequestId[1]);
		}

		private byte[] PersistNull(byte[] ErrorStream)
		{
			// The string length is the payload's last byte, and its characters follow in the
			// stream.
			string Text = GetComplete(ErrorStream[ErrorStream.Length - 1]);
			TypeSearchMode Translator = new TypeSearchMode(ToolBoxPad.TheRights, Text, null, true);

			// The converted text is written by RequestAsync right after the copied payload, while
			// byte 4 is replaced by its BuildResults value.
			byte[] Translat = new byte[ErrorStream.Length + Translator.SiteNameStatic() - 1];
			Array.Copy(ErrorStream, 0, Translat, 0, ErrorStream.Length);

			FlexCel.Core.Preferences.InsertAt(Translat, 4, BuildResults(ErrorStream[4]));
			Translator.RequestAsync(Translat, ErrorStream.Length, false);
			return Translat;
		}

		/// <summary>
		/// Builds a 20-byte layout. Offset is 2 in 8-bit mode, which shifts where the fields at 2,
		/// 10 and 11 are read from, while bytes 14 and 16-19 are read at fixed positions.
		/// </summary>
		private byte[] HasBounds(byte[] AttemptedValue)
		{
			byte[] NewData = new byte[24 - 4];

			Array.Copy(AttemptedValue, 0, NewData, 0, 2);
			int Offset = PropertyAccess == NotNullAdapter.AssemblyTable ? 2 : 0;

			int HeaderLen = FlexCel.Core.Preferences.CreateField(AttemptedValue, 2 + Offset);
			FlexCel.Core.Preferences.InsertAt(NewData, 2, HeaderLen);

			NewData[4] = 1;

			NewData[9] = 0xfc;

			// Subtracts 1 from bits 4-5 modulo 4, because '-' binds tighter than '&'. A stored 0
			// becomes 3 and a stored 2 becomes 1; the result goes back into bits 4-5 with the low
			// nibble kept.
			byte NewLIndex = (byte)(((AttemptedValue[10 + Offset] >> 4) & 3) - 1 & 3);
			NewData[6] = (byte)((AttemptedValue[10 + Offset] & 0xf) | (NewLIndex << 4));

			// A byte 14 of 0xff yields 0xC0 with byte 17 left at 0. Any other value sets byte 17
			// to 4 and stores BuildResults of it with bit 7 set.
			if (AttemptedValue[14] != 0xff)
			{
				NewData[17] = 4;
				NewData[18] = (byte)(BuildResults(AttemptedValue[14]) | 0B10000000);
			}
			else
				NewData[18] = 0b11000000;
			NewData[19] = 32;

			if (PropertyAccess != NotNullAdapter.LiteralString)
			{
				// The constant equals (64 << 7) | 64, the same packing the other branch produces
				// when both BuildResults inputs exceed 127.
				FlexCel.Core.Preferences.InsertAt(NewData, 14, 0b10000001000000);
				FlexCel.Core.Preferences.InsertAt(NewData, 12, 0b10000001000000);
			}
			else
			{
				// Packs two 7-bit BuildResults values into one field. If bytes 18 and 16 are 0,
				// this gives (8 << 7) | 8 = 1032.
				FlexCel.Core.Preferences.InsertAt(NewData, 14, ((BuildResults(AttemptedValue[18]) << 7) | BuildResults(AttemptedValue[16])));
				FlexCel.Core.Preferences.InsertAt(NewData, 12, ((BuildResults(AttemptedValue[19]) << 7) | BuildResults(AttemptedValue[17])));
			}

			// Input bits 1 and 3 become bits 0 and 4 of byte 10; input bits 0 and 2 become bits 0
			// and 4 of byte 11.
			if ((AttemptedValue[11 + Offset] & 2) != 0) NewData[10] = 1;
			if ((AttemptedValue[11 + Offset] & 8) != 0) NewData[10] |= 16;

			if ((AttemptedValue[11 + Offset] & 1) != 0) NewData[11] |= 1;
			if ((AttemptedValue[11 + Offset] & 4) != 0) NewData[11] |= 16;

			return NewData;
		}

		private byte[] WhenOther(byte[] Streamable)
		{
			byte[] FormulaOut = new byte[20];

			Array.Copy(Streamable, 0, FormulaOut, 0, 2);

			// In 8-bit mode the field at offset 2 is scaled by 15 and truncated to an int;
			// otherwise its two bytes are copied unchanged.
			if (PropertyAccess == NotNullAdapter.AssemblyTable)
				FlexCel.Core.Preferences.InsertAt(FormulaOut, 6, (int)(FlexCel.Core.Preferences.CreateField(Streamable, 2) * 15d));
			else
				Array.Copy(Streamable, 2, FormulaOut, 6, 2);

			FormulaOut[12] = 0b1100_0000;

			// Byte 12 starts as 0xC0, which already has bit 6 set, so a set input bit 0 turns it
			// into 0xE0.
			if ((Streamable[4] & 1) != 0)
				FormulaOut[12] |= (1 << 6) + (1 << 5);

			FlexCel.Core.Preferences.InsertAt(FormulaOut, 14, ClearSetting(Streamable, 6));
			return FormulaOut;
		}

		private static byte[] GetServer(byte[] ControlWorkQ)
		{
			byte[] ControlWr = new byte[18];

			Array.Copy(ControlWorkQ, 2, ControlWr, 10, 2);
			// Sets bits 3-5 of byte 8 (0x38). Only bytes 10-11 come from the payload.
			ControlWr[8] |= (1 << 5) | (1 << 4) | (1 << 3);
			ControlWr[16] = 0x58;
			ControlWr[17] = 0x02;
			return ControlWr;

		}

		private static byte[] MatchTags(byte[] ShouldBeMapped)
		{
			byte[] ControlWr = new byte[18];

			Array.Copy(ShouldBeMapped, 0, ControlWr, 2, 3);

			// Bytes 3 and 4 are only read when the payload is longer than three bytes. Bit 3 of
			// byte 3 and bit 0 of byte 4 are carried over unchanged.
			if (ShouldBeMapped.Length > 3)
			{
				if ((ShouldBeMapped[3] & (1 << 3)) != 0) ControlWr[0] |= 1 << 3;
				if ((ShouldBeMapped[4] & (1 << 0)) != 0) ControlWr[1] |= 1 << 0;
			}

			// Always sets bits 7, 5, 4, 2 and 1 of byte 0 (0xB6), in addition to any bit carried
			// over above.
			ControlWr[0] |= ((1 << 7) | (1 << 5) | (1 << 4) | (1 << 2) | (1 << 1));

			ControlWr[6] = 0x40;
			return ControlWr;
		}

		private static byte[] GetOrSet(byte[] FindAppData)
		{
			byte[] ControlWr = new byte[10];
			// The payload needs at least nine bytes; the tenth output byte stays 0.
			Array.Copy(FindAppData, 0, ControlWr, 0, 9);
			return ControlWr;
		}

		private static byte[] Primitives1(byte[] Counter1)
		{
			// Reorders payload bytes into a 15-byte layout. Byte 0 is 3, byte 7 is 1, and bytes
			// 4-6 and 8 stay 0.
			byte[] ControlWr = new byte[15];

			ControlWr[0] = 3;
			Array.Copy(Counter1, 6, ControlWr, 1, 2);
			Array.Copy(Counter1, 8, ControlWr, 3, 1);
			ControlWr[7] = 1;
			Array.Copy(Counter1, 0, ControlWr, 9, 2);
			Array.Copy(Counter1, 3, ControlWr, 11, 2);
			Array.Copy(Counter1, 2, ControlWr, 13, 1);
			Array.Copy(Counter1, 5, ControlWr, 14, 1);


			return ControlWr;
		}

		private byte[] GetStartLine(byte[] ShowError)
		{
			byte[] ControlWr = new byte[15 - 3];

			// The 8-bit layout repeats bytes 0-1 at offsets 0 and 2. It passes the low 14 bits of
			// the field at offset 2 through AssertSingle and takes byte 8 from bit 6 of payload
			// byte 3. The other layout copies six bytes and takes byte 8 from bit 0 of payload
			// byte 8.
			if (PropertyAccess == NotNullAdapter.AssemblyTable)
			{
				Array.Copy(ShowError, 0, ControlWr, 0, 2);
				Array.Copy(ShowError, 0, ControlWr, 2, 2);

				Array.Copy(AssertSingle(FlexCel.Core.Preferences.CreateField(ShowError, 2) & 0x3fff), 0, ControlWr, 4, 2);
				FlexCel.Core.Preferences.InsertAt(ControlWr, 6, ClearSetting(ShowError, 4));
				ControlWr[8] = (byte)((ShowError[3] & 0b1000000) >> 6);
			}
			else
			{
				Array.Copy(ShowError, 0, ControlWr, 0, 6);
				FlexCel.Core.Preferences.InsertAt(ControlWr, 6, ClearSetting(ShowError, 6));
				ControlWr[8] = (byte)(ShowError[8] & 1);
			}

			return ControlWr;
		}

		private byte[] AssertSingle(int AssemblyId)
		{
			if (PropertyAccess == NotNullAdapter.AssemblyTable)
			{
				// The cast to ushort keeps only the low 16 bits of the scaled value.
				return BitConverter.GetBytes((ushort)(AssemblyId * ExcelMetrics.ColMult(ObjectStart)));
			}

			return BitConverter.GetBytes((ushort)AssemblyId);
		}

		private static byte[] SignOutAsync(byte[] FlushCount)
		{
			// Keeps only payload byte 3, followed by a zero byte.
			return new byte[] { FlushCount[3], 0 };
		}

		private static byte[] CheckSetupPage(byte[] WholeSalePrice)
		{
			byte[] ControlWr = new byte[4];
			Array.Copy(WholeSalePrice, 2, ControlWr, 2, 2);
			// Bytes 2-3 are copied, and byte 0 becomes 2 only when bit 0 of payload byte 0 is set.
			if ((WholeSalePrice[0] & 1) != 0) ControlWr[0] = 2;

			return ControlWr;

		}

		/// <summary>
		/// Reads a string whose character count is IsGetter[ImageSource]. Two-byte strings with
		/// every high byte zero are narrowed to one byte per character; for example, 41 00 42 00
		/// becomes 41 42 with UserQuestion false. Any non-zero high byte keeps the two-byte form
		/// and sets UserQuestion.
		/// </summary>
		private byte[] IsCheckIntent(byte[] IsGetter, int ImageSource, out bool UserQuestion)
		{
			UserQuestion = false;

			if (PropertyAccess == NotNullAdapter.AssemblyTable)
			{
				byte[] Input = new byte[IsGetter[ImageSource]];
				FindSeatTypes(DirtyBaseText, Input, 0, Input.Length);
				return Input;
			}

			//Unicode string
			byte[] Token = new byte[IsGetter[ImageSource] * 2];
			FindSeatTypes(DirtyBaseText, Token, 0, Token.Length);



			for (int i = 0; i < IsGetter[ImageSource]; i++)
				if (Token[i * 2 + 1] != 0)
				{
					UserQuestion = true;
					break;
				}

			if (UserQuestion) return Token;

			byte[] Child = new byte[IsGetter[ImageSource]];
			for (int i = 0; i < IsGetter[ImageSource]; i++)
				Child[i] = Token[i * 2];

			return Child;

		}

		/// <summary>
		/// Puts the string at offset 15 and flags two-byte characters in byte 14. The array is
		/// sized so that DetectNetFx reads exactly the field at PosA+1 more bytes. With n string
		/// bytes and field L, the length is 14 + n + L + 1, minus 15 + n already filled, which
		/// leaves L.
		/// </summary>
		private byte[] JTokenToString(byte[] HasFile)
		{
			bool NewContent;
			int PosA = PropertyAccess == NotNullAdapter.LiteralString ? 2 : 0;
			int Desc = 14;
			byte[] Input = IsCheckIntent(HasFile, PosA, out NewContent);
			byte[] Token = new byte[Desc + Input.Length + (FlexCel.Core.Preferences.CreateField(HasFile, PosA + 1) + 1)];
			if (PropertyAccess != NotNullAdapter.AssemblyTable) Token[0] = (byte)(HasFile[0] & 0x01);
			// Payload bytes PosA+3 and PosA+4 end up at both 6-7 and 8-9. When that field is
			// 0xFFFF, both copies are cleared.
			Array.Copy(HasFile, PosA, Token, 3, 5);
			Array.Copy(HasFile, PosA + 3, Token, 8, 2);
			if (FlexCel.Core.Preferences.CreateField(HasFile, PosA + 3) == ushort.MaxValue) Array.Clear(Token, 6, 4);

			if (NewContent) Token[14] = 1;


			Array.Copy(Input, 0, Token, 15, Input.Length);
			Token = DetectNetFx(EndDateTime, DirtyBaseText, Token, 15 + Input.Length, 4);

			return Token;
		}
		#endregion

		#region Static Parse Functions
		/// <summary>
		/// Returns the payload length for a token, with three tokens taking a longer payload in
		/// LiteralString mode. Unknown tokens go to ThrowException with their numeric value.
		/// </summary>
		internal static int WithCookies(LeafCobol1 RegexValidator, NotNullAdapter ForwardMessage)
		{
			switch (RegexValidator)
			{
				case LeafCobol1.CanonicalXri:
					return 5;
				case LeafCobol1.EventId1:
					return 4;
				case LeafCobol1.AllWarnings:
					return 7;
				case LeafCobol1.ChatManage:
					return 2;
				case LeafCobol1.TimerDisabled:
					if (ForwardMessage == NotNullAdapter.LiteralString)
						return 9;
					return 6;
				case LeafCobol1.EscalatePrompt:
					return 4;
				case LeafCobol1.Reconnecting:
					return 6;
				case LeafCobol1.RunOnce:
					return 0;
				case LeafCobol1.BoundElement:
					return 14;
				case LeafCobol1.ObjectToID:
					return 15;
				case LeafCobol1.CenterOffset:
					return 1;
				case LeafCobol1.FJobDetail:
					return 16;
				case LeafCobol1.DefaultMod:
					return 7;
				case LeafCobol1.CachedElements:
					if (ForwardMessage == NotNullAdapter.LiteralString)
						return 7;
					return 5;
				case LeafCobol1.Popref:
					return 13;
				case LeafCobol1.RootLocations:
					return 9;
				case LeafCobol1.VisualBuffer:
					return 8;
				case LeafCobol1.HASHMAP:
					return 9;
				case LeafCobol1.ColumnCalendar:
					return 2;
				case LeafCobol1.PascalCase:
					return 4;
				case LeafCobol1.IdProperties:
					if (ForwardMessage == NotNullAdapter.LiteralString)
						return 5;
					return 3;
				case LeafCobol1.FreeShipping:
					return 22;

				case LeafCobol1.DefaultContent:
					return 2;

				case LeafCobol1.OrderBys:
					return 4;

				default:
					XlsMessages.ThrowException(XlsErr.ErrPxlIsInvalidToken, (int)RegexValidator);
					return -1;
			}
		}

		/// <summary>
		/// Maps each token to its record code, covering the same token set as WithCookies; unknown
		/// tokens are reported the same way.
		/// </summary>
		internal static NameStyle InvokeCallsNth(LeafCobol1 Assets)
		{
			switch (Assets)
			{
				case LeafCobol1.CanonicalXri:
					return NameStyle.NumRoundsLeft;
				case LeafCobol1.EventId1:
					return NameStyle.ExpectedJson;
				case LeafCobol1.AllWarnings:
					return NameStyle.LowerBounds;
				case LeafCobol1.ChatManage:
					return NameStyle.Confirmed;
				case LeafCobol1.TimerDisabled:
					return NameStyle.Arguments;
				case LeafCobol1.EscalatePrompt:
					return NameStyle.DefaultVerSize;
				case LeafCobol1.Reconnecting:
					return NameStyle.NewBodyPos;
				case LeafCobol1.RunOnce:
					return NameStyle.FinishButton;
				case LeafCobol1.BoundElement:
					return NameStyle.AssyGen;
				case LeafCobol1.ObjectToID:
					return NameStyle.DocKey;
				case LeafCobol1.CenterOffset:
					return NameStyle.DoFlowAnalysis;
				case LeafCobol1.FJobDetail:
					return NameStyle.InlineBrTarget;
				case LeafCobol1.DefaultMod:
					return NameStyle.CurrentTotal;
				case LeafCobol1.CachedElements:
					return NameStyle.FIsParam;
				case LeafCobol1.Popref:
					return NameStyle.InlineSwitch;
				case LeafCobol1.RootLocations:
					return NameStyle.MarkerBrush;
				case LeafCobol1.VisualBuffer:
					return NameStyle.CallerFilePath;
				case LeafCobol1.HASHMAP:
					return NameStyle.TryAgain;
				case LeafCobol1.ColumnCalendar:
					return NameStyle.ColumnPriority;
				case LeafCobol1.PascalCase:
					return NameStyle.ConverterList;
				case LeafCobol1.IdProperties:
					return NameStyle.FakePosition;
				case LeafCobol1.FreeShipping:
					return NameStyle.AnimationTimer;

				case LeafCobol1.DefaultContent:
					return NameStyle.OriginalStart;
				case LeafCobol1.OrderBys:
					return NameStyle.Unmute;

				default:
					XlsMessages.ThrowException(XlsErr.ErrPxlIsInvalidToken, (int)Assets);
					return NameStyle.FinishButton;
			}
		}
		#endregion

	}

	/// <summary>
	/// Carries per-record values filled by GetCommitPoint and SetErrorAttributes when a caller
	/// supplies an instance.
	/// </summary>
	internal class JSONHelper
	{
		public int Hostname;

		public int Field0;
		public int SingletonOnly;

	}
}
