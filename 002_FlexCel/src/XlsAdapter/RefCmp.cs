/*
 * Reads binary records from a stream one at a time and feeds them to the workbook-building calls
 * on MemberContext, rewriting many older payload layouts into the forms those calls accept. Each
 * record has a 4-byte header held in OnSuccess.IsSparse, with the id in Friends and the payload
 * length in AgeSpecified. MinusTest reads a payload, optionally passes it through
 * OVERRIDE.Defined, links any following continuation records through DumpTree, and then reads the
 * next header ahead. ReplyNotFound peeks at the first record and keeps its bytes in LabelMap, so
 * SetRVA and MinusTest replay them instead of reading the stream again. TestLogicalNot must run
 * before parsing, because it sets the 8-bit text encoding and creates the lists that formula
 * conversion shares; notes gathered while parsing become comments only in WriteReloc.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

#pragma warning disable 162,429,649, 1591 //Unrearchable code, unused variables, dead code, unused variable to be assigned, fields or methods.

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Record reader: SetCursor is the main per-record entry point, while Tilde1 and ItemEqual1
	/// consume a record without dispatching its contents.
	/// </summary>
	internal class RefCmp: VaryByResource
   {
		#region Variables
		/// <summary>
		/// Source stream. LPTStr, not Authors.Position, is what the end-of-data checks compare
		/// against Coverage.
		/// </summary>
		[Borrower]
		readonly Stream Authors;
		/// <summary>
		/// Encoding for 8-bit strings. It stays null until TestLogicalNot, and Tilde1 or
		/// ReadTypeInfo may replace it for later records.
		/// </summary>
		private Encoding AppDomainName = null;
		/// <summary>
		/// Created by TestLogicalNot and handed to every VarReader in StopWatching. ValidateSecond
		/// later resolves each entry it collected.
		/// </summary>
		private SettingAmount NotResolved;
		/// <summary>
		/// Names added by 0x0017 records in ReadByName. It is passed to StopWatching, so formulas
		/// read after a name record can see it.
		/// </summary>
		private TNameUsageMap HeaderLength;
		/// <summary>
		/// True only when the caller supplied an encoding. It then stops ReadTypeInfo and Tilde1
		/// from replacing AppDomainName.
		/// </summary>
		private bool  ItemsKey = false;

		/// <summary>
		/// Last 0x005D object whose type is Picture, kept for a directly following 0x007F record.
		/// MinusTest clears it for every other record id.
		/// </summary>
		private Service2 PassedCount;
		/// <summary>
		/// Running index for 0x001E and 0x041E records: the first gets 0, the second 1, and so on.
		/// </summary>
		private int AndAlso = 0;

		/// <summary>
		/// Set by a 0x0031 record so that a following 0x0045 record can set its Endtime. MinusTest
		/// clears it unless the record just read is 0x0045 or 0x0032.
		/// </summary>
		[Borrower]
		private XshdElement StatsComputed;

		[Borrower]
		readonly ExcelFile JumpList;
		
		/// <summary>
		/// Header plus payload of the first record as read by ReplyNotFound. It is replayed once,
		/// by SetRVA for the header and by MinusTest for the payload, and then set to null.
		/// </summary>
		byte[] LabelMap;

		/// <summary>
		/// Value from the last 0x0044 record. WriteName uses it when a 6-bit index field holds
		/// 0x3F.
		/// </summary>
		private int Retval;

		/// <summary>
		/// Stream length captured at construction. This needs a stream that reports Length.
		/// </summary>
		private readonly long Coverage;
		/// <summary>
		/// Bytes consumed so far, starting at the stream position at construction. AddNode and
		/// CaptureOfThis advance it.
		/// </summary>
		private long LPTStr; 

		/// <summary>
		/// Set by ReplyNotFound from the first record and passed to StopWatching for 0x0218 and
		/// 0x0221 formulas.
		/// </summary>
		private int RedChannel = 0;

		/// <summary>
		/// Two records held back from the first 0x0043 record. The next SetCursor call sends them
		/// to MemberContext before it reads its own record.
		/// </summary>
		private AddFunction[] FdHasDefault;

		[Borrower]
		readonly BooleanExpr CoreOutput;

		[Borrower]
		readonly WindowActions InvalidClient;
		
		/// <summary>
		/// Filled by 0x001C records and drained into real comments by WriteReloc.
		/// </summary>
		private List<SingletonCache> IsEnumerable; //We store cell notes that might be later inside a textbox on TXO.
		#endregion

		/// <summary>
		/// Keeps the stream, workbook and the two helpers passed to each AddFunction, and captures
		/// the stream length and starting position used for end-of-data checks.
		/// </summary>
		internal RefCmp(Stream AllowEmpty, Magazine InMemory, ChunkType AppDomainID, ExcelFile RequiresAmount, BooleanExpr ResizePalette, WindowActions OpCounters, OrderStatusDto MessageCount, NodeHelper PropertyMaps, TextSourceView ResultType, NumberState ActiveText):
            base(AppDomainID, RequiresAmount, MessageCount, RequiresAmount.XlsBiffVersion, InMemory, PropertyMaps, ResultType, RequiresAmount.MethodGroup, ActiveText)
		{
			Authors = AllowEmpty;
			JumpList = RequiresAmount;
			CoreOutput = ResizePalette;
			InvalidClient = OpCounters;

			Coverage = Authors.Length;
			LPTStr = Authors.Position;

			// RedChannel stays 0 until ReplyNotFound inspects the first record.
			RedChannel = 0;
		}

		/// <summary>
		/// Must be called before any record is parsed. A null argument falls back to code page 1252
		/// and leaves ItemsKey false, so records may still change the encoding. Calling it again
		/// discards collected names, pending references and notes.
		/// </summary>
		public void TestLogicalNot(Encoding NoMatches)
		{
			if (NoMatches != null)
			{
				AppDomainName = NoMatches;
				ItemsKey = true;
			}
			else
			{
				AppDomainName = ArgModel.SetIsUsed(1252);
			}

			NotResolved = new SettingAmount();
			HeaderLength = new TNameUsageMap();
			IsEnumerable = new List<SingletonCache>();
		}

		/// <summary>
		/// Prepares OpenImpl with BuildResultEx and GetSaturation first, then resolves each entry
		/// that formula reading added to NotResolved against OpenImpl's MemberCache.
		/// </summary>
		internal override void ValidateSecond(NumberState OpenImpl)
		{
			OpenImpl.BuildResultEx(true);
			OpenImpl.GetSaturation();
			for (int i = 0; i < NotResolved.Count; i++)
			{
				NotResolved[i].GetForeignKeys(OpenImpl.MemberCache, OpenImpl.IsDefaultPort);
        }
      }

    /// <summary>
    /// Ignores its arguments and only reports XlsErr.ErrInternal.
    /// </summary>
    internal override void GetOptionParts(int InnerStream, NumberState WriteCallCount)
		{
				 InputArg.TransformUri(XlsErr.ErrInternal);		
		}
	
		/// <summary>
		/// True once consumed bytes reach the length captured at construction. For example, with
		/// Coverage 1000 and LPTStr 1000 it returns true.
		/// </summary>
		internal override bool ColorInHigh
		{
			get
			{
        return LPTStr >= Coverage;
      }
    }

    /// <summary>
    /// True when reading SeatInfoId more bytes would pass the end. With LPTStr 996 and Coverage
    /// 1000, a 4-byte header still fits (1000 &gt; 1000 is false), but 5 bytes would not.
    /// </summary>
    internal bool AddOperator(int SeatInfoId)
    {
      return LPTStr + SeatInfoId > Coverage;
    }

    public override StartReader FlushCount
    {
      get
      {
        return StartReader.AnyOperand;
      }
    }

    /// <summary>
    /// Every stream read goes through here, so LPTStr advances by the requested count. A direct
    /// seek must update LPTStr itself, as CaptureOfThis does.
    /// </summary>
    private void AddNode(Stream PersistIfNull, byte[] AccessorAdd, int BtmRightPoint, int MetricsLevel)
		{
			TypeDefinition.ReadOver(PersistIfNull, AccessorAdd, BtmRightPoint, MetricsLevel);
			LPTStr += MetricsLevel;
		}

		/// <summary>
		/// Peeks at the first record to choose RedChannel. It accepts only a 4- or 6-byte payload
		/// whose header starts with 0x09 and whose second payload word is 0x10. The bytes read are
		/// kept in LabelMap for replay.
		/// </summary>
		internal bool ReplyNotFound()
		{
			LabelMap = new byte[8];
			// Needs a full header plus at least 4 payload bytes before anything is read.
			if (Authors.Length - Authors.Position < 8) return false;
      AddNode(Authors, LabelMap, 0, 4);

			// Payload length is the word at offset 2. For example, header bytes 09 02 06 00 give
			// len 6, so the buffer grows to 10 bytes and 6 payload bytes are read at offset 4.
			int len = FakeRegistry.TestMapUInt16(LabelMap, 2);
			switch (len)
			{
				case 4: case 6:
					if (len > 4)
					{
						Array.Resize(ref LabelMap, len + 4);
					}
					AddNode(Authors, LabelMap, 4, len);
					
					// The header's first byte must be 0x09, whatever the second byte holds.
					if (LabelMap[0] != 0x0009) return false;
					// The second header byte picks RedChannel: 0x00 gives 2, 0x02 gives 3 and 0x04
					// gives 4. A byte of 0x08 enters directly with RedChannel still 0, so
					// RedChannel then takes the first payload word.
					switch(LabelMap[1])
					{
						case 0x00: RedChannel = 2; goto case 8;
						case 0x02: RedChannel = 3; goto case 8;
						case 0x04: RedChannel = 4; goto case 8;

            			case 8:
							int backupCodePage = FakeRegistry.TestMapUInt16(LabelMap, 4);
							if (RedChannel < 2) RedChannel = backupCodePage;
							// The word at offset 6 is the second payload word. It is still inside
							// the 8-byte buffer when len is 4.
							if (FakeRegistry.TestMapUInt16(LabelMap, 6) != 0x10) return false;

							return true;

						default: return false;
					}
			}
			return false;
		}

    /// <summary>
    /// Supplies the current record header. When the first record was already peeked, its bytes are
    /// replayed with the id forced to 0x0809; otherwise 4 header bytes are read from the stream.
    /// </summary>
    internal override void SetRVA()
    {
      if (LabelMap != null)
      {
        FakeRegistry.TestArgb(OnSuccess.IsSparse, 0, (ushort)0x0809); 
        Array.Copy(LabelMap, 2, OnSuccess.IsSparse, 2, OnSuccess.TypeInstance - 2);
      }
      else
      {
        AddNode(Authors, OnSuccess.IsSparse, 0, 4);
      }
    }

    /// <summary>
    /// Notes are turned into comments only after the base work has run. Each gets standard
    /// properties, an anchor autofitted to its text and then SetComment. The list is cleared so a
    /// repeated call adds nothing twice.
    /// </summary>
    internal override void WriteReloc()
		{
			base.WriteReloc();

			foreach (var note in IsEnumerable)
			{
				var pr = TCommentProperties.CreateStandard(note.TagKey, note.UserInitiated, JumpList);
				pr.Anchor = JumpList.AutofitComment(note.Months, 1.6, false, 1.2, 0, pr.Anchor);
				JumpList.SetComment(note.TagKey, note.UserInitiated, note.Months, "", pr);
			}
			IsEnumerable.Clear();
		}

    /// <summary>
    /// Nothing to do for this reader.
    /// </summary>
    internal override void WhatIWantToDo(DestinationFoo NumberOfYields, ref int Restarted)
    {
    }

    /// <summary>
    /// Skips the current payload without reading it, keeping LPTStr in step with the stream so the
    /// end checks stay right.
    /// </summary>
    internal override void CaptureOfThis()
    {
      Authors.Seek(OnSuccess.AgeSpecified, SeekOrigin.Current);
      LPTStr += OnSuccess.AgeSpecified;
    }

    internal override bool SetJSMode()
    {
      return false;
    }

    /// <summary>
    /// Only reports XlsErr.ErrInternal; null is returned only to satisfy the signature.
    /// </summary>
    internal override GuidController ModifyBy()
		{
			InputArg.TransformUri(XlsErr.ErrInternal);		
			return null;
		}

    /// <summary>
    /// Only reports XlsErr.ErrInternal, like ModifyBy.
    /// </summary>
    internal override OneRowTable BoundLerp()
    {
      InputArg.TransformUri(XlsErr.ErrInternal);
      return null;
    }

    /// <summary>
    /// Consumes one record without a cell target. Only id 0x0809 produces a result. When its first
    /// payload word is 0x600 and the caller gave no encoding, AppDomainName becomes null for the
    /// records that follow.
    /// </summary>
    internal override FormattingMode Tilde1()
		{
			int ID;
			byte[] Value;
			TContinueRecord SubRecord;
			MinusTest(null, out ID, out Value, out SubRecord);

			FormattingMode ret = null;

			if (ID == 0x0809)
			{
				ret = FormattingMode.GetTileBounds();
				if (FakeRegistry.TestMapUInt16(Value, 0) == 0x600 && !ItemsKey) AppDomainName = null;
			}

			// Reported for every record, whatever its id.
			MemberContext.SetDeleteRoles(ID);
			return ret;
		}

		/// <summary>
		/// Main dispatcher. It first flushes records held back by a first 0x0043, then reads one
		/// record and routes its payload by id, often rewritten by a helper below. DbMetadata
		/// chooses between two MemberContext targets for ids 0x000A, 0x0012, 0x0013, 0x003D, 0x005C
		/// and 0x0092. Ids with no case are only reported through SetDeleteRoles.
		/// </summary>
		internal override void SetCursor(GenClass Translation, bool DbMetadata)
		{
			if (FdHasDefault != null)
			{
				for (int i = 0; i < FdHasDefault.Length;i ++)
				{
					if (FdHasDefault[i] != null)
					{
						var r = FdHasDefault[i];
						// The slot is cleared before CopyValue, so each held record is sent at
						// most once.
						FdHasDefault[i] = null;
						MemberContext.CopyValue(r);
					}
				}
			}

			FdHasDefault = null;
			int ID;
			byte[] Value;
			TContinueRecord SubRecord;
			MinusTest(Translation, out ID, out Value, out SubRecord);

			switch(ID)
			{
				// WriteName fills Translation's row and column from the payload before the value
				// is passed on.
				case 0x0001	:	WriteName(Translation, Value);
								MemberContext.LookupPrefix(Translation, HtmlElement.GuidField);
								break;

				case 0x0002	:	WriteName(Translation, Value);
                                // The word at offset 7 becomes a double, and GetLineRange decides
                                // which of the two value types holds it.
                                double parseResult = FakeRegistry.TestMapUInt16(Value, 7);
                                if (SomeSettings.GetLineRange(parseResult))
                                {
                                    MemberContext.LookupPrefix(Translation, new SomeSettings(parseResult));
                                }
                                else
                                {
                                    MemberContext.LookupPrefix(Translation, new IntegralSet(parseResult));
                                }

								break;

				case 0x0003	:	WriteName(Translation,Value);

								// ReadValues removes byte 6; for example, a 15-byte payload
								// becomes 14 bytes.
								MemberContext.LookupPrefix(Translation, new IntegralSet(ReadValues(Value)));
								break;

				case 0x0004	:	WriteName(Translation, Value);

								MemberContext.TestPushAll(Translation, new OptionChanged(BsonCreatorMap.InvokeCallback(false, Value, 6, 7, AppDomainName)));
								break;

				case 0x0005	:	WriteName(Translation,Value);

								MemberContext.LookupPrefix(Translation,  new SelectionLayer(ReadValues(Value)));
								break;

				case 0x0006	:	WriteName(Translation, Value);
								// SessionStarted converts the formula, which starts with a length
								// byte at offset 16, into the 22-byte-header layout.
								MemberContext.GetCountBasic(Translation, UserInfo.ParseScopeSet(GoBack, SessionStarted(Value, 16, AppDomainName), TypeKW));
					 				break;

				case 0x0007	:	MemberContext.IsStartToken(Translation, new ESConsts(DoDecode(false, Value, 0, AppDomainName)));
								break;

				// GetScans cuts this payload to the 16-byte form that 0x0208 records use directly.
				case 0x0008	:	MemberContext.Reload(Translation, new CecilLoader(GetScans(Value), Identifiers));
								break;

				case 0x000A	:	FieldBase Field = new FieldBase(ID, Value, SubRecord);
								if (DbMetadata) MemberContext.TestAppend(Field);
								else
									MemberContext.TestPush(Field);
								break;

				case 0x000C	:	MemberContext.GetNewOffset(Value);
								break;

				case 0x000D	:	MemberContext.ParseFile(Value);
								break;

				case 0x000E	:	MemberContext.IntComplex(Value);
								break;

				case 0x000F	:	MemberContext.AddOverload(Value);
								break;

				case 0x0010	:	MemberContext.CloseScope(Value);
								break;

				case 0x0011	:	MemberContext.SendAsset(Value);
								break;

				case 0x0012	:	if (DbMetadata) MemberContext.MainTeardown(new OwinConstants(ID, Value, SubRecord));
					else
						MemberContext.AnchorPoint2(new OwinConstants(ID, Value, SubRecord));
					break;

				case 0x0013	:	if (DbMetadata) MemberContext.GetAllTypeMaps(new FileUtil(ID, Value, SubRecord));
								else
									MemberContext.MetastreamOf(new FileUtil(ID, Value, SubRecord));
								break;

				case 0x0014	:	MemberContext.AddMemberMap(BsonCreatorMap.UnboxIfNeeded(false, Value, 0, AppDomainName));
								break;

				case 0x0015	:	MemberContext.Blacken(BsonCreatorMap.UnboxIfNeeded(false, Value, 0, AppDomainName));
								break;

				// The name is kept for later formula reading, not sent to MemberContext.
				case 0x0017	:	ReadByName(Value);
								break;

				// Rewritten by SetFaulted; 0x0218 records take the ReadEntity path instead.
				case 0x0018	:	MemberContext.ProcessWrite(SetFaulted(24, Value));
								break;

				case 0x0019	:   MemberContext.Test1x2(new EventExpr(ID, Value, SubRecord));
								break;

				// DoRound widens each 2-byte entry to 6 bytes before the record is built.
				case 0x001A	:	MemberContext.DrawPolygonal(new Unsubscribe(ID, DoRound(Value), SubRecord));
								break;

				case 0x001B	:	MemberContext.ReadBinary(new SC_ACTION(ID, DoRound(Value), SubRecord));
								break;

				// Held until WriteReloc, when the notes become comments.
				case 0x001C	:	IsEnumerable.Add(new SingletonCache(Value, AppDomainName));
								break;

				case 0x001D	:   MemberContext.SignOut(new OuterDest(ID, Value, SubRecord));
								break;

				// Decoding starts at offset 0 here; 0x041E decodes from offset 2. Both take and
				// then increment AndAlso.
				case 0x001E	:	MemberContext.GitXdgConfig(new VdirInput(DoDecode(false, Value, 0, AppDomainName), AndAlso, JumpList.RecoveryMode, JumpList.ActiveFileName));
								AndAlso++;								
								break;

				// The first word is passed with the index array that SetFilePointer builds.
				case 0x0020	:	MemberContext.MyEquals(FakeRegistry.TestMapUInt16(Value, 0), SetFilePointer(Value));
								break;

				// Rewritten by AppDotNLogTest and handed on under id 0x0221.
				case 0x0021	:	MemberContext.ProcessAlpha(Applications.GenerateClass(GoBack, 0x0221, AppDotNLogTest(Value, 7, AppDomainName), TypeKW));
								break;

				case 0x0022	:	MemberContext.RunOpenQasm(Value);
								break;

				// The payload is rebuilt into the 12-byte layout, gets bit 0x2 at offset 8 and is
				// then sent as a 0x007D record.
				case 0x0024	:	byte[] Pairs = WriteText(Value);
								OnFinish(ref Pairs);
								MemberContext.SoftWait(new AadGroupMember(0x007D, Pairs, Identifiers, SubRecord));
								break;

				// GetFloatValue rewrites the payload and the record is passed on under id 0x0225.
				case 0x0025	:	MemberContext.ProcessPackage(new SimpleMessage(0x0225, GetFloatValue(Value), SubRecord));
								break;

				case 0x0026	:	MemberContext.FindFieldNode(Value);
								break;

				case 0x0027	:	MemberContext.AddedOverload(Value);
					  				break;

				case 0x0028	:	MemberContext.Prefers(Value);
					  				break;

				case 0x0029	:	MemberContext.MAsync(Value);
								break;

				case 0x002A	:	MemberContext.IsDuplicate(Value);
								break;

				case 0x002B	:	MemberContext.CreateFileW(Value);
								break;

				case 0x002F	:	InputArg.TransformUri(XlsErr.ErrNotSupportedEncryption);
								break;

				// Kept in StatsComputed so that a following 0x0045 record can complete it.
				case 0x0031	:	StatsComputed = new XshdElement(0x31, WriteSchema(Value,true), AppDomainName);
								MemberContext.Route7(StatsComputed);
								break;

				// FindSeatType rewrites the payload to the 16-byte 0x0236 form; 0x0037 uses
				// HasNoValue for the same target.
				case 0x0036	:   MemberContext.ExpandCapacity(AMB_Settings.CreateIsTrue(0x0236, FindSeatType(Value)));
								break;

				case 0x0037	:   MemberContext.ExpandCapacity(AMB_Settings.CreateIsTrue(0x0236, HasNoValue(Value)));
								break;

				// DumpTree normally links continuation records to the record before them, so one
				// read here as a record on its own is reported as ErrExcelInvalid.
				case 0x003C	:	InputArg.TransformUri(XlsErr.ErrExcelInvalid);
								break;

				// CreateCommand widens the 9-byte payload to 18 bytes for both targets.
				case 0x003D	:	if (DbMetadata) MemberContext.EnumValueName(new CV_special2(ID, CreateCommand(Value), SubRecord));
								else
									MemberContext.BinaryWrite(new CV_special2(ID, CreateCommand(Value), SubRecord));
								break;

				// ResolveAlias packs five flag bytes into the same ExistingArrays that BuildSchema
				// fills for 0x023E.
				case 0x003E	:	MemberContext.GetElementType(ResolveAlias(Value));
								break;

				case 0x0040	:	MemberContext.IsDefined(Value);
                    break;

				case 0x0041	:	MemberContext.IAmSomeMethod(new ProxyOptions(ID, Value));
									break;

				// May replace AppDomainName for every string read after this record.
				case 0x0042	:	ReadTypeInfo(Value);
								break;

				// The first such record (GacEntries 0) yields three derived records: the style
				// form is sent at once, and the abs and plain forms wait in FdHasDefault until the
				// next SetCursor call. Later records send only the plain form, and they also
				// update FirstLineStart through SetMaxSize.
				case 0x0043	:	byte[] NaughtyStuff = BeforeScenario(Value, false, false);
							
								if (GacEntries == 0)
								{
									byte[] StyleValue = BeforeScenario(Value, true, true); //style
									MemberContext.CopyValue(new AddFunction(0x00E0, StyleValue, this.CoreOutput, this.InvalidClient, Identifiers, this.AppDomainName));
									GacEntries++;
									FdHasDefault = new AddFunction[2];

									byte[] AbsValue = BeforeScenario(Value, false, true); //abs
									FdHasDefault[0] = new AddFunction(0x00E0, AbsValue, this.CoreOutput, this.InvalidClient, Identifiers, this.AppDomainName);
									GacEntries++;
									FdHasDefault[1] = new AddFunction(0x00E0, NaughtyStuff, CoreOutput, InvalidClient, Identifiers, AppDomainName);
									GacEntries++;
                  }
								else
								{
									MemberContext.CopyValue(new AddFunction(0x00E0, NaughtyStuff, CoreOutput, InvalidClient, Identifiers, AppDomainName));
									ReturnStrings.SetMaxSize(NaughtyStuff, ref FirstLineStart);
									GacEntries++;
								}
								break;

				// WriteName uses this value for later cells whose index field is 0x3F.
				case 0x0044	:	Retval = FakeRegistry.TestMapUInt16(Value, 0);
								break;

				// Applies only when the record directly after a 0x0031 arrives, because MinusTest
				// clears StatsComputed otherwise. AssertMany maps 0x18 and 0x19 before GetSchema.
				case 0x0045	:	if (StatsComputed != null) StatsComputed.Endtime = TExcelColor.GetSchema(AssertMany(FakeRegistry.TestMapUInt16(Value, 0)));
										StatsComputed = null;
										break;

				case 0x0055	:	MemberContext.ComputeHeader(Value);
								break;

				case 0x005B	:	MemberContext.TestSpecDivide(new DailyCalendar(ID, BsonCreatorMap.UnboxIfNeeded(false, Value, 4, AppDomainName), SubRecord));
								break;

				// Built on a zeroed 112-byte buffer, with only the decoded string set.
				case 0x005C	:	StatusForDto WriteAccess = new StatusForDto(ID, new byte[112], null)
									   				{
													   	NewPassword = DoDecode(false, Value, 0, AppDomainName)
													};
								if (DbMetadata) MemberContext.HashSettings(WriteAccess);
								else
									MemberContext.AddOrderBy(WriteAccess);
					  				break;

				// A picture is also remembered so that a directly following 0x007F record can
				// attach to it.
				case 0x005D	:	Service2 DrawingObj = new Service2(Value, JumpList, SubRecord);
								if (DrawingObj.ErrorInImport2() == TObjectType.Picture) PassedCount = DrawingObj;
								MemberContext.DoSerialize(DrawingObj);
								break;

				case 0x005F	:	MemberContext.HandleProvider(Value);
								break;

				case 0x0060	:	MemberContext.GetSpan();
								break;

				case 0x0063	:	MemberContext.DoAutoArchive(new GoToStatement(ID, Value, SubRecord));
								break;

				case 0x007D	:	OnFinish(ref Value);
								MemberContext.SoftWait(new AadGroupMember(ID, Value, Identifiers, SubRecord));
								break;

				// Consumes the remembered picture, which may be null, and clears it.
				case 0x007F	:	MemberContext.MissingColon(new XshdRegexType(Value, PassedCount, SubRecord));
								PassedCount = null;
								break;

				case 0x0080	:	MemberContext.CommitAsync(new SimpleJob2(ID, Value, SubRecord));
								break;

				case 0x0081	:	MemberContext.SetProcedures(Value);
					  				break;

				case 0x0082	:	MemberContext.BuildHelpCard(Value);
								break;

				case 0x0083	:	MemberContext.GenerateName(Value);
								break;

				case 0x0084	:	MemberContext.CreatePlugin(Value);
								break;

				case 0x0086	:	MemberContext.GetCredentials(new PolyFillType(ID, Value, SubRecord));
								break;

				case 0x008C	:	MemberContext.RemapStandard(new GradientType(ID, Value, SubRecord));
								break;

				case 0x008D	:	MemberContext.StartPlugins(Value);
								break;

				case 0x0092	:	if (DbMetadata) MemberContext.ConvertCatch(new CV_modifier(ID, Value, SubRecord));
								else
									MemberContext.OnProgramExit(new CV_modifier(ID, Value, SubRecord));
								break;

				case 0x0099	:	MemberContext.TriggersFired(Value);
					  				break;

				case 0x00A0	:	MemberContext.DualIdentifier(new TDefaultRowHeightRecord(ID, Value, SubRecord));
								break;

				case 0x00A1	:	MemberContext.RemovePair(new XshdSpan(ID, TagType(Value), SubRecord));
								break;

				case 0x00AB	:	MemberContext.SimpleNames(Value);
								break;

				case 0x00DD	:	MemberContext.LoadFileData(new Notification(ID, Value, SubRecord));
								break;

				// Each of these records is counted in GacEntries, and SetMaxSize may update
				// FirstLineStart from its bytes.
				case 0x00E0	:	MemberContext.CopyValue(new AddFunction(ID, Value, CoreOutput, InvalidClient, Identifiers, AppDomainName));
								ReturnStrings.SetMaxSize(Value, ref FirstLineStart);
                                GacEntries++;
								break;

				case 0x01AF	:	MemberContext.IsInputKey(new SecureData(ID, Value, SubRecord));
								break;

				case 0x01B7	:	MemberContext.ArrayUInt(Value);
								break;

				case 0x01BC	:	MemberContext.MetaWraps(new DestObject(ID, Value, SubRecord));
								break;

				// ReadFlyweight takes the row from offset 2 and the column from offset 4.
				case 0x0201	:	ReadFlyweight(Translation, Value);
								MemberContext.LookupPrefix(Translation, HtmlElement.GuidField);
								break;

				case 0x0203	:	ReadFlyweight(Translation, Value);
								MemberContext.LookupPrefix(Translation, new IntegralSet(Value));
								break;

				case 0x0204	:	ReadFlyweight(Translation, Value);
								MemberContext.TestPushAll(Translation, new OptionChanged(BsonCreatorMap.UnboxIfNeeded(true, Value, 6, AppDomainName)));
								break;

				case 0x0205	:	ReadFlyweight(Translation, Value);
								MemberContext.LookupPrefix(Translation, new SelectionLayer(Value));
								break;

				case 0x0206	:	ReadFlyweight(Translation, Value);
								// TestAndInNotIn passes 3 to the formula reader here; 0x0406
								// passes 4 in the same slot.
								MemberContext.GetCountBasic(Translation, UserInfo.ParseScopeSet(GoBack, TestAndInNotIn(Value, 16, AppDomainName, 3), TypeKW));
					 				break;

				case 0x0207	:	MemberContext.IsStartToken(Translation, new ESConsts(DoDecode(true, Value, 0, AppDomainName)));
								break;

				case 0x0208	:	MemberContext.Reload(Translation, new CecilLoader(Value, Identifiers));
								break;

				case 0x0218	:	MemberContext.ProcessWrite(ReadEntity(24, Value));
            break;

				case 0x0221	:	MemberContext.ProcessAlpha(Applications.GenerateClass(GoBack, 0x0221, StartNewTask(Value, 8, AppDomainName, RedChannel), TypeKW));
								break;

                case 0x0225	:	MemberContext.ProcessPackage(new SimpleMessage(ID, Value, SubRecord));
                break;

				case 0x0231	:	MemberContext.Route7(new XshdElement(0x31, WriteSchema(Value, false), AppDomainName));
                    break;

				case 0x0236	:   MemberContext.ExpandCapacity(AMB_Settings.CreateIsTrue(ID, Value));
								break;

				case 0x023E	:	MemberContext.GetElementType(BuildSchema(Value));
								break;

				// WriteLongFixed rewrites the payload into the 16-byte 0x00E0 layout.
				case 0x0243	:	byte[] FixedValue = WriteLongFixed(Value);
								MemberContext.CopyValue(new AddFunction(0x00E0, FixedValue, CoreOutput, InvalidClient, Identifiers, AppDomainName));
								ReturnStrings.SetMaxSize(FixedValue, ref FirstLineStart);
								GacEntries++;
								break;

				case 0x027E	:	ReadFlyweight(Translation, Value);
								MemberContext.LookupPrefix(Translation, new SomeSettings(Value));
								break;

				case 0x0293	:	MemberContext.TestMapIdField(new OptionContext(ID, Value, Identifiers, AppDomainName));
								break;

				case 0x0406	:	ReadFlyweight(Translation, Value);
								MemberContext.GetCountBasic(Translation, UserInfo.ParseScopeSet(GoBack, TestAndInNotIn(Value, 16, AppDomainName, 4), TypeKW));
								break;

				case 0x041E	:	MemberContext.GitXdgConfig(new VdirInput(DoDecode(false, Value, 2, AppDomainName), AndAlso, JumpList.RecoveryMode, JumpList.ActiveFileName));
								AndAlso++;
								break;

				// GetStartLine rewrites the payload into the 16-byte 0x00E0 layout.
				case 0x0443	:	byte[] NewValue = GetStartLine(Value);
								MemberContext.CopyValue(new AddFunction(0x00E0, NewValue, CoreOutput, InvalidClient, Identifiers, AppDomainName));
								ReturnStrings.SetMaxSize(NewValue, ref FirstLineStart);
								GacEntries++;
								break;
			}
			// Reported after every dispatch, including ids that have no case.
			MemberContext.SetDeleteRoles(ID);
		}

		/// <summary>
		/// Consumes one record and reports its id without using the payload.
		/// </summary>
		internal override OneRowTable ItemEqual1(GenClass OffsetLayer)
		{
			int ID;
			byte[] Value;
			TContinueRecord SubRecord;
			MinusTest(OffsetLayer, out ID, out Value, out SubRecord);

			MemberContext.SetDeleteRoles(ID);

			return null;
		}

		/// <summary>
		/// Reads the current record's payload and prepares the next header. It resets the target's
		/// position fields, links following continuation records and clears the cross-record state
		/// that the id just read does not keep.
		/// </summary>
		private void MinusTest(GenClass NewStartTime, out int TextForeground, out byte[] FloatProperty, out TContinueRecord Resource)
		{
			TextForeground = OnSuccess.Friends;
			FloatProperty = new byte[OnSuccess.AgeSpecified];

			if (LabelMap != null)
			{
				// Replays the first record's payload from LabelMap. AgeSpecified equals the peeked
				// length because SetRVA copied the header from the same bytes.
				Array.Copy(LabelMap, 4, FloatProperty, 0, FloatProperty.Length);
				LabelMap = null;
			}
			else
			{
				AddNode(Authors, FloatProperty, 0, FloatProperty.Length);
			}
		
			Resource = null;
			// Ids 0x0809 and 0x00E1 bypass OVERRIDE.Defined. The payload's stream offset is
			// computed as the current position minus its length.
			if (OVERRIDE.Defined != null && TextForeground != 0x0809 && TextForeground != 0x00E1)
			{
				FloatProperty = OVERRIDE.Defined.ReadInt32(FloatProperty, Authors.Position - FloatProperty.Length, 0, FloatProperty.Length, FloatProperty.Length);
			}

			if (NewStartTime != null)
			{
				// Needs more than 2 bytes. A 2-byte payload gives 0, and a 3-byte payload with
				// bytes 05 00 gives 5.
				if (FloatProperty.Length > 2)
					NewStartTime.Stencil = BitConverter.ToUInt16(FloatProperty, 0);
				else
					NewStartTime.Stencil = 0;

				// Cleared so that cases which never call WriteName or ReadFlyweight leave zero row
				// and column.
				NewStartTime.ImplicitRole = 0;
				NewStartTime.Nanosecond = 0;
			}

			// Reads the next header only when it fits before Coverage. A 0x003C next header starts
			// the continuation chain.
			if (!AddOperator(OnSuccess.TypeInstance))
			{
				AddNode(Authors, OnSuccess.IsSparse, 0, OnSuccess.TypeInstance);
				if (OnSuccess.Friends == 0x003C)
				{
					Resource = DumpTree();
				}
			}
			else
			{
				//Set to avoid infinite loop.
				OnSuccess.Friends = 0x000A;
				// With length 0, the next read gets an empty payload and touches no bytes.
				OnSuccess.AgeSpecified = 0;
			}

			// These tests use the id of the record just read, not the next header: a 0x005D
			// picture survives only into a directly following 0x007F.
			if (TextForeground != 0x007F) PassedCount = null;
			if (TextForeground != 0x0045 && TextForeground != 0x0032) StatsComputed = null;
		}

		/// <summary>
		/// Decodes a name starting at offset 0 and appends it to HeaderLength.
		/// </summary>
		private void ReadByName(byte[] XapFile)
		{
			string xlabel = BsonCreatorMap.TestOutInline(false, XapFile, 0, AppDomainName);
			HeaderLength.Add(new InputModel2(xlabel));
		}

		/// <summary>
		/// Builds an index array from two words, first and last, followed by 3-byte entries from
		/// offset 4. The loop fills slots for i from first up to last-1, taking the low 6 bits of
		/// each entry's first byte. Nonzero values get 2 added and are mapped through Identifiers.
		/// For example, first 2 and last 4 give 3 slots, and entries are read at bytes 4 and 7.
		/// </summary>
		private int[] SetFilePointer(byte[] WindowTitle)
		{
			int first = FakeRegistry.TestMapUInt16(WindowTitle, 0);
			int last = FakeRegistry.TestMapUInt16(WindowTitle, 2);
			int [] ret = new int[last - first + 1];
			for (int i = first; i < last; i++)
			{
				int Index = (WindowTitle[4 + (i-first) * 3] & 0x3F);
				if (Index > 0) 
				{
					Index += 2;
					if (Identifiers != null) Index = Identifiers.EnableReadAll(Index);
					ret[i - first] = Index;
				}
			}
			return ret;
		}

		/// <summary>
		/// Replaces 0x18 with 0x40 and 0x19 with 0x41; other values pass unchanged.
		/// </summary>
		private int AssertMany(int AppliesTo)
		{
			switch(AppliesTo)
			{
				case 0x18: return 0x40;
				case 0x19: return 0x41;
				default: return AppliesTo;
			}
		}

		/// <summary>
		/// Widens a 9-byte payload to 18 bytes. Byte 8 keeps only bit 0 and gains 0x38 (for
		/// example, 0x03 becomes 0x39), byte 14 is 1 and the word at 16 is 600.
		/// </summary>
		private byte[] CreateCommand(byte[] StatusBarText)
		{
			byte[] newData = new byte[18];
			Array.Copy(StatusBarText, newData, 8);
			newData[8] = unchecked((byte)((StatusBarText[8] & 0x01)| 0x38));
			newData[14] = 0x01;
			FakeRegistry.TestArgb(newData, 16, 600);
			return newData;
		}

		/// <summary>
		/// Copies 10 bytes into a 34-byte buffer and keeps only the low 4 bits of the word at 10;
		/// for example, 0x1235 becomes 0x0005.
		/// </summary>
		private byte[] TagType(byte[] AuthorSummary)
		{
			byte[] newData = new byte[34];
			Array.Copy(AuthorSummary, newData, 10);
			FakeRegistry.TestArgb(newData, 10, (ushort)(FakeRegistry.TestMapUInt16(AuthorSummary,10) & 0x0F));
			return newData;
		}

		/// <summary>
		/// The payload must have at least 11 bytes, because byte 10 is read before the length test.
		/// The word at 16 goes to offset 14 with its top 4 bits cleared.
		/// </summary>
		private byte[] GetScans(byte[] AdoUtil)
		{
			byte[] newData = new byte[16];
			Array.Copy(AdoUtil, 0, newData, 0, 8);
			if (AdoUtil[10] == 1 && AdoUtil.Length >= 18)
				FakeRegistry.TestArgb(newData, 14, (ushort)(FakeRegistry.TestMapUInt16(AdoUtil, 16) & 0x0FFF));

			return newData;
		}

		/// <summary>
		/// Spreads bytes 0 and 1 to offsets 0 and 2 and moves the word at 2 to offset 4 of a
		/// 12-byte buffer.
		/// </summary>
		private byte[] WriteText(byte[] CommitCalled)
		{
			byte[] newData = new byte[]{CommitCalled[0], 0x00, CommitCalled[1], 0x00 ,0,0,0,0,0,0,0,0};
			FakeRegistry.TestArgb(newData, 4, (ushort)FakeRegistry.TestMapUInt16(CommitCalled, 2));
			return newData;
		}

		/// <summary>
		/// Builds a 16-byte record from a 4-byte payload. DisplayTime adds 0xFFF0 and flag position
		/// 2 to the word at 4. Combine drops the copy of byte 2 and all alignment, wrap and border
		/// bits taken from byte 3.
		/// </summary>
		private byte[] BeforeScenario(byte[] RoleName, bool DisplayTime, bool Combine)
		{
			byte[] newData = new byte[16];
      newData[0] = RoleName[0];
			if (!Combine)
			{
				// Only the low 6 bits are kept; for example, 0x45 becomes 0x05, and its 0x40 bit
				// also sets Strikethrough below.
				newData[2] = (byte) (RoleName[2] & 0x3F);
			}
			

			int valuesProperties = DisplayTime? 0xFFF0: 0;

			bool Strikethrough = ((RoleName[2] & 0x40) != 0);
			bool Superscript = ((RoleName[2] & 0x80) != 0);

			FakeRegistry.TestArgb(newData, 4, (FakeRegistry.GenerateSecret(Strikethrough, 0) + FakeRegistry.GenerateSecret(Superscript, 1) + FakeRegistry.GenerateSecret(DisplayTime, 2)) + valuesProperties);

			// The low 3 bits of byte 3 always reach byte 6, even when Combine is set.
			newData[6] = (byte)((RoleName[3] & 0x07) | 0x20);
			newData[7] = (byte)180; //standard height.
			newData[8] = (byte)192; //lock+cell
			newData[9] = 0x20; //halign=Right.
			if (!Combine && (RoleName[3] & 0x80) != 0)
			{
				newData[10] = 0x11; //indented and middle
			}
			else
			{
				newData[10] = 0; 
			}

			// Byte 3 bits: 0x08 left, 0x10 right, 0x20 bottom, 0x40 wrap and 0x80 indent. Each is
			// used only when Combine is false.
			bool LeftBorder = (!Combine && (RoleName[3] & 0x08) != 0);
			bool RightBorder = (!Combine && (RoleName[3] & 0x10) != 0);
		
			bool BottomBorder = (!Combine && (RoleName[3] & 0x20) != 0);
			
			if (!Combine && ((RoleName[3] & 0x40)) != 0)
			{
				FakeRegistry.TestArgb(newData, 10, FakeRegistry.TestMapUInt16(newData, 10) | 0x40); //wrap text
				newData[11] = 0x80;	//justified
			}

			// Each border sets one bit in byte 12 and one in byte 13 or 14.
			if (BottomBorder)
			{
				newData[12] |= 0x01;
				newData[13] |= 0x80;
			}

			if (LeftBorder)
			{
				newData[12] |= 0x08;
				newData[14] |= 0x40;
			}

			if (RightBorder)
			{
				newData[12] |= 0x40;
				newData[14] |= 0x20;
			}

			return newData;
		}

		/// <summary>
		/// Rewrites a payload into the 16-byte layout. The word at 4 joins the low 3 bits of byte 2
		/// with the top 12 bits of the word at 4; for example, 0x05 and 0x1234 give 0x1235. TestNaN
		/// must run before SameValue.
		/// </summary>
		private byte[] WriteLongFixed(byte[] NextActionTime)
		{
			byte[] newData = new byte[16];
			newData[0] = NextActionTime[0];
			newData[2] = NextActionTime[1];
			FakeRegistry.TestArgb(newData, 4, (ushort)((NextActionTime[2] & 0x07) | (FakeRegistry.TestMapUInt16(NextActionTime, 4) & 0xFFF0)));

			newData[6] = (byte)((NextActionTime[4] & 0x0F) |0x20);
			newData[7] = (byte)((NextActionTime[3] & 0xFC));
			
			TestNaN(NextActionTime, 6, newData);
			SameValue(NextActionTime, 8, newData);

			return newData;
		}

		/// <summary>
		/// Reads two bytes at Suspended. The low 6 bits of the first byte are OR-ed into byte 10,
		/// bits 6 to 10 of the word and the top 5 bits of the second byte go through AssertMany,
		/// and the word at 8 becomes Messages | Markers &lt;&lt; 7.
		/// </summary>
		private void TestNaN(byte[] ComboBox, int Suspended, byte[] PaddingBottom)
		{
			int NewVirtualPath = (ComboBox[Suspended] & 0x3F);
			int Messages = AssertMany((FakeRegistry.TestMapUInt16(ComboBox, Suspended) >> 6) & 0x1F);
			int Markers = AssertMany((ComboBox[Suspended + 1] >> 3));

			FakeRegistry.TestArgb(PaddingBottom, 8, Messages | (Markers << 7));
			PaddingBottom[10] |= (byte) NewVirtualPath; 
		}

		/// <summary>
		/// Splits four bytes each into low 3 bits and upper 5 bits (the upper part through
		/// AssertMany) and packs them into the words at 10, 12 and 14. The word at 10 is OR-ed, so
		/// the bits TestNaN put in byte 10 survive.
		/// </summary>
		private void SameValue(byte[] IsSharedKey, int IsPartialPart, byte[] ExtraParsers)
		{
			int Number0 = (IsSharedKey[IsPartialPart] & 0x07);
			int Number1 = AssertMany((IsSharedKey[IsPartialPart] >> 3));

			int Number2 = (IsSharedKey[IsPartialPart + 1] & 0x07);
			int Number3 = AssertMany((IsSharedKey[IsPartialPart + 1] >> 3));

			int M01 = (IsSharedKey[IsPartialPart + 2] & 0x07);
			int M11 = AssertMany((IsSharedKey[IsPartialPart + 2] >> 3));

			int M02 = (IsSharedKey[IsPartialPart + 3] & 0x07);
			int M12 = AssertMany((IsSharedKey[IsPartialPart + 3] >> 3));


			FakeRegistry.TestArgb(ExtraParsers, 10, (ushort)(FakeRegistry.TestMapUInt16(ExtraParsers, 10) | (M01 << 6) | (M11 << 9)));
			FakeRegistry.TestArgb(ExtraParsers, 12, (ushort)(Number0 | (Number2 << 3)| (M02 << 6) | (Number1 << 9)));
			FakeRegistry.TestArgb(ExtraParsers, 14, (ushort)(Number3 | (M12 << 7)));
		}

		/// <summary>
		/// Like WriteLongFixed, except that the word at 2 is copied whole, byte 6 takes the low 6
		/// bits of byte 4, and byte 7 joins the top 6 bits of byte 5 with the top 2 bits of byte 4.
		/// </summary>
		private byte[] GetStartLine(byte[] ResultPath)
		{
			byte[] newData = new byte[16];
			newData[0] = ResultPath[0];
			newData[2] = ResultPath[1];
			FakeRegistry.TestArgb(newData, 4, FakeRegistry.TestMapUInt16(ResultPath, 2));

			newData[6] = (byte)((ResultPath[4] & 0x3F));
			newData[7] = (byte)((ResultPath[5] & 0xFC) | (ResultPath[4] >> 6));

			TestNaN(ResultPath, 6, newData);
			SameValue(ResultPath, 8, newData);

			return newData;
		}

    /// <summary>
    /// With ToolWindow, 4 bytes are copied and 8 is written at 4; otherwise 6 bytes are copied. The
    /// rest lands at 14. A 20-byte input gives 30 bytes (bytes 4..19 to 14..29) or 28 bytes (bytes
    /// 6..19 to 14..27).
    /// </summary>
    private byte[] WriteSchema(byte[] IsReadonly, bool ToolWindow)
    {
			int delta = ToolWindow? 0: 2;
			byte[] newData = new byte[IsReadonly.Length + 10 - delta];
			Array.Copy(IsReadonly, 0, newData, 0, 4 + delta);
			if (ToolWindow) FakeRegistry.TestArgb(newData, 4, 8); //normal text.
			Array.Copy(IsReadonly, 4 + delta, newData, 14, IsReadonly.Length - (4 + delta));

			int fl = FakeRegistry.TestMapUInt16(IsReadonly, 2);
			if ((fl & 0x0001) != 0) FakeRegistry.TestArgb(newData, 6, 700); //Bold
			else FakeRegistry.TestArgb(newData, 6, 400);

			if ((fl & 0x0004) != 0) newData[10] = 1; //Italic
			return newData;
		}

		/// <summary>
		/// Keeps only the first word with its top bit cleared, placed at offset 2; for example,
		/// 0x8123 becomes 0x0123.
		/// </summary>
		private byte[] GetFloatValue(byte[] IsWrapper)
		{
			byte[] newData = new byte[4];
			FakeRegistry.TestArgb(newData, 2, (ushort)(FakeRegistry.TestMapUInt16(IsWrapper, 0) & 0x7FFF));

			return newData;
		}

		/// <summary>
		/// count is (length - 2) / 2, and each word at 2 + 2i moves to 2 + 6i with 255 written at 6
		/// + 6i. An 8-byte payload gives count 3 and a 20-byte result.
		/// </summary>
		private byte[] DoRound(byte[] UnderlyingName)
		{
			int count = (UnderlyingName.Length - 2)/2;
			byte[] newData = new byte[2 + 6 * count];
			FakeRegistry.TestArgb(newData, 0, count);
			for (int i = 0; i < count; i++)
			{
				FakeRegistry.TestArgb(newData, 2 + i * 6, FakeRegistry.TestMapUInt16(UnderlyingName, 2 + i * 2));
				FakeRegistry.TestArgb(newData, 6 + i * 6, 255);
			}

			return newData;
		}

		/// <summary>
		/// Sets bit 0x2 of the word at offset 8, so the buffer needs at least 10 bytes.
		/// </summary>
		private void OnFinish(ref byte[] Nonces)
		{
			FakeRegistry.TestArgb(Nonces, 8, (ushort)(FakeRegistry.TestMapUInt16(Nonces, 8) | 2));
		}

		/// <summary>
		/// Reads the chain of continuation records that follows a record while the next header's id
		/// is in the loop's list. Each payload is linked after the previous one, and the head is
		/// returned. At end of stream the id becomes 0x000A, which ends the loop.
		/// </summary>
		internal TContinueRecord DumpTree()
		{
			TContinueRecord root = null;
			TContinueRecord current = null;
			int issue;
			do
			{
				issue = OnSuccess.Friends;
				byte[] IntVal = new byte[OnSuccess.AgeSpecified];
				AddNode(Authors, IntVal, 0, IntVal.Length);
				if (OVERRIDE.Defined != null && issue != 0x0809 && issue != 0x00E1)
				{
					IntVal = OVERRIDE.Defined.ReadInt32(IntVal, Authors.Position - IntVal.Length, 0, IntVal.Length, IntVal.Length);
				}
				TContinueRecord SubRecord = new TContinueRecord(issue, IntVal, null);
				if (root == null)
				{
					root = SubRecord;
					current = SubRecord;
				}
				else
				{
					current.MinusEq(SubRecord);
					current = SubRecord;
				}

				if (!AddOperator(OnSuccess.TypeInstance))
				{
					AddNode(Authors, OnSuccess.IsSparse, 0, OnSuccess.TypeInstance);
				}
				else
				{
					OnSuccess.Friends = 0x000A;
					OnSuccess.AgeSpecified = 0;
				}
			} while (OnSuccess.Friends == 0x003C || OnSuccess.Friends == 0x0812 || OnSuccess.Friends == 0x0875 || OnSuccess.Friends == 0x087F || OnSuccess.Friends == 0x043C || OnSuccess.Friends == 0x089F);
			return root;
		}

		/// <summary>
		/// Thin wrapper over BsonCreatorMap.TestOutInline with the same arguments.
		/// </summary>
		private string DoDecode(bool IsCompleted, byte[] HasEquals, int OptionFlags, Encoding CursorPosition)
		{
			return BsonCreatorMap.TestOutInline(IsCompleted, HasEquals, OptionFlags, CursorPosition);
		}

		/// <summary>
		/// Fills the three fields straight from the words at 0, 2 and 4.
		/// </summary>
		private ExistingArrays BuildSchema(byte[] CONFUSED)
		{
			return new ExistingArrays(false)
			{
				Member3 = FakeRegistry.TestMapUInt16(CONFUSED, 0),
				Negative = FakeRegistry.TestMapUInt16(CONFUSED, 2),
				DateOfBirthRow = FakeRegistry.TestMapUInt16(CONFUSED, 4)
			};
		}

		/// <summary>
		/// Five one-byte flags at 0 to 4 are combined by FakeRegistry.Extract, and the two words
		/// follow at offsets 5 and 7.
		/// </summary>
		private ExistingArrays ResolveAlias(byte [] RBraceToken)
		{
			ExistingArrays newData = new ExistingArrays(false);
			newData.Member3 = FakeRegistry.Extract(RBraceToken[0] != 0x00, RBraceToken[1] != 0x00, RBraceToken[2] != 0x00, RBraceToken[3] != 0x00, RBraceToken[4] != 0x00);
			newData.Negative = FakeRegistry.TestMapUInt16(RBraceToken, 5);
			newData.DateOfBirthRow = FakeRegistry.TestMapUInt16(RBraceToken, 7);
			return newData;
		}

		/// <summary>
		/// Copies bytes 0..6 and 8..15 with indent bit 8 added to byte 6, so byte 7 stays zero; the
		/// input needs 16 bytes.
		/// </summary>
		private byte[] HasNoValue(byte[] EventTimestamp)
		{
			byte[] newData = new byte[16];
			Array.Copy(EventTimestamp, newData, 7);
			newData[6] |= 8; //indent
			Array.Copy(EventTimestamp, 8, newData, 8, 8);
			return newData;
		}

		/// <summary>
		/// A nonzero byte 7 becomes bit 4 of byte 6. Only bytes 8..11 follow, so bytes 12..15 stay
		/// zero.
		/// </summary>
		private byte[] FindSeatType(byte[] TextSnapshot)
		{
			byte[] newData = new byte[16];
			Array.Copy(TextSnapshot, newData, 7);
			if (TextSnapshot[7] != 0)
				newData[6] |= 4; //strikeout
			Array.Copy(TextSnapshot, 8, newData, 8, 4);
			return newData;
		}

    /// <summary>
    /// Converts a payload into a QueryLetClause. Byte 0 bit 0x02 sets flag 0x08 (plus 0x02 when
    /// byte 1 is 1), and bit 0x04 sets 0x10. Byte 3 is the name length, with the name at 5; byte 4
    /// is the formula length, with the formula after the name. For example, byte 0 of 0x02 and byte
    /// 1 of 0 give flags 0x08.
    /// </summary>
    private QueryLetClause SetFaulted(int EmptySubject, byte[] PublicProperty)
    {

      int flags = 0;
      bool hasGrbit = (PublicProperty[0] & 0x02) != 0;
      bool isDBCS = PublicProperty[1] == 0x01;
      if (hasGrbit)
      {
        flags |= 0x08;
        if (isDBCS) flags |= 0x02;
      }

      if ((PublicProperty[0] & 0x04) != 0)
      {
        flags |= 0x10;
      }

      string lang0 = null;
      if (PublicProperty[2] != 0x00 && hasGrbit && !isDBCS) lang0 = Convert.ToString((char)PublicProperty[2], CultureInfo.InvariantCulture);

      int offset = 0;
      string extStr = null;
      if (PublicProperty[3] > 0)
      {
        extStr = BsonCreatorMap.ItemQuestion2(false, PublicProperty, 5, PublicProperty[3], AppDomainName);
      }
      offset += PublicProperty[3];
      // A listed name is replaced by its single-character code and adds flag 32, which later makes
      // chKey 0.
      if (InspectPackage(ref extStr))
      {
        flags |= 32;
      }

      BlueFunction ParsedFormula;
      // When no bytes remain after the name, the clause gets an empty formula.
      if (5 + offset >= PublicProperty.Length)
      {
        ParsedFormula = new BlueFunction(null);
      }
      else
      {
        bool hasExternRefs;
        bool useRelativeAddress;
        // Header size 2 with the size written at offset 0, so the word at 0 of fmla is the length
        // GetNewEnum reads.
        byte[] fmla = StopWatching(PublicProperty, 5 + offset, PublicProperty[4], 2, 0, AppDomainName, 2, true);
        ParsedFormula = Source1.GetNewEnum(GoBack, -1, -1, fmla, 2, FakeRegistry.TestMapUInt16(fmla, 0), true, TypeKW,
          out hasExternRefs, out useRelativeAddress);
      }

      int chKey = TraceException(flags) ? 0 : -1;
      string helpFile = null;
      string helpKeyword = null;
      string macroKeyword = null;
      string statusBarText = null;
      string description = null;

      return new QueryLetClause(EmptySubject, ParsedFormula, flags, extStr, lang0, chKey, helpFile, helpKeyword, macroKeyword, statusBarText, description);
    }

		/// <summary>
		/// Maps ten fixed names to single characters 0 to 9 and returns true; for example,
		/// "Print_Area" becomes char 6. Matching is case-sensitive, and null or any other text
		/// returns false unchanged.
		/// </summary>
		private bool InspectPackage(ref string CreatedDate)
		{
			switch (CreatedDate)
			{
				case "Consolidate_Area":
					CreatedDate = ((char)0).ToString();
					return true;
				case "Auto_Open":
					CreatedDate = ((char)1).ToString();
					return true;
				case "Auto_Close":
					CreatedDate = ((char)2).ToString();
					return true;
				case "Extract":
					CreatedDate = ((char)3).ToString();
					return true;
				case "Database":
					CreatedDate = ((char)4).ToString();
					return true;
				case "Criteria":
					CreatedDate = ((char)5).ToString();
					return true;
				case "Print_Area":
					CreatedDate = ((char)6).ToString();
					return true;
				case "Print_Titles":
					CreatedDate = ((char)7).ToString();
					return true;
				case "Recorder":
					CreatedDate = ((char)8).ToString();
					return true;
				case "Data_Form":
					CreatedDate = ((char)9).ToString();
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Like SetFaulted, except that byte 0 is taken as the flags unchanged. The name starts at
		/// 6, the formula length is the word at 4, and the formula reader receives RedChannel.
		/// </summary>
		private QueryLetClause ReadEntity(int Favorited, byte[] OutlineWidth)
		{

			int flags =  OutlineWidth[0];

			string lang0 = null;
			if (OutlineWidth[2] != 0x00)	lang0 = Convert.ToString((char)OutlineWidth[2], CultureInfo.InvariantCulture);
		
			
			int offset = 0;
			string extStr = null;			
			if (OutlineWidth[3] > 0)
			{
				extStr = BsonCreatorMap.ItemQuestion2(false, OutlineWidth, 6, OutlineWidth[3], AppDomainName);
			}
			offset += OutlineWidth[3];


			BlueFunction ParsedFormula;
			if (6 + offset >= OutlineWidth.Length)
			{
				ParsedFormula = new BlueFunction(null);
			}
			else
			{
				bool hasExternRefs;
				bool useRelativeAddress;
				byte[] fmla = StopWatching(OutlineWidth, 6 + offset, FakeRegistry.TestMapUInt16(OutlineWidth, 4), 2, 0, AppDomainName, RedChannel, true);
				ParsedFormula = Source1.GetNewEnum(GoBack, -1, -1, fmla, 2, FakeRegistry.TestMapUInt16(fmla, 0), true, TypeKW, 
					out hasExternRefs, out useRelativeAddress);
			}

			int chKey = TraceException(flags)? 0:-1;
			string helpFile = null;
			string helpKeyword = null;
			string macroKeyword = null;
			string statusBarText = null;
			string description = null;

			return new QueryLetClause(Favorited, ParsedFormula, flags, extStr, lang0, chKey,  helpFile, helpKeyword, macroKeyword, statusBarText, description);
		}

		/// <summary>
		/// Bit 32 marks a name that InspectPackage recognised, or a 0x0218 record with that flag
		/// bit set.
		/// </summary>
		private bool TraceException(int CanSet)
		{
			return (CanSet & 32) != 0;
		}

		/// <summary>
		/// Reads a formula of RemoteTrim[EndpointFilter] bytes into a 22-byte header with the size
		/// at 20. It then copies bytes 0..5 and 7..15 over the header, dropping byte 6.
		/// </summary>
		private byte[] SessionStarted(byte[]RemoteTrim, int EndpointFilter, Encoding MsDateLocal)
		{
			byte[] newData = StopWatching(RemoteTrim, EndpointFilter + 1, RemoteTrim[EndpointFilter], 22, 20, MsDateLocal, 2, false);
			Array.Copy(RemoteTrim, newData, 6);
			Array.Copy(RemoteTrim, 7, newData, 6, 9);
			return newData;
		}

		/// <summary>
		/// The formula length is a word at PrimitiveValue with data from +2, and the first 16 bytes
		/// are copied unchanged. CanEvaluate fills the reader's mode slot.
		/// </summary>
		private byte[] TestAndInNotIn(byte[] TopMessage, int PrimitiveValue, Encoding FirstSegment, int CanEvaluate)
		{
			byte[] newData = StopWatching(TopMessage, PrimitiveValue + 2, FakeRegistry.TestMapUInt16(TopMessage, PrimitiveValue), 22, 20, FirstSegment, CanEvaluate, false);
			Array.Copy(TopMessage, newData, 16);
			return newData;
		}

		/// <summary>
		/// Length byte at CustomErrors; 14-byte header with the size word at 12; the first 7 bytes
		/// are copied.
		/// </summary>
		private byte[] AppDotNLogTest(byte[] IsOverridable, int CustomErrors, Encoding LayoutName)
		{
			byte[] newData = StopWatching(IsOverridable, CustomErrors + 1, IsOverridable[CustomErrors], 14, 12, LayoutName, 2, false);
			Array.Copy(IsOverridable, newData, 7);
			return newData;
		}

		/// <summary>
		/// Length word at AskForAttendee; 14-byte header; the first 8 bytes are copied.
		/// PaintBrushes fills the reader's mode slot.
		/// </summary>
		private byte[] StartNewTask(byte[] Compilation, int AskForAttendee, Encoding Greeting, int PaintBrushes)
		{
			byte[] newData = StopWatching(Compilation, AskForAttendee + 2, FakeRegistry.TestMapUInt16(Compilation, AskForAttendee), 14, 12, Greeting, PaintBrushes, false);
			Array.Copy(Compilation, newData, 8);
			return newData;
		}

		/// <summary>
		/// Reads bytes [SenderFactory, SenderFactory + ExitKind) through VarReader, sharing
		/// NotResolved and HeaderLength. It then writes the result after PropertyName reserved
		/// bytes and stores byteCount - BodyEnd at SpaceAsPlus. For example, PropertyName 22,
		/// byteCount 30 and BodyEnd 5 give a 52-byte array with 25 at 20.
		/// </summary>
		private byte[] StopWatching(byte[] ReorderEvents, int SenderFactory, int ExitKind, int PropertyName, int SpaceAsPlus, Encoding SpaRoom13, int BindingMode, bool NewRangeStop)
		{
			VarReader newExtendedWordFormatter = new VarReader();
			newExtendedWordFormatter.ReadTextFrom(ReorderEvents, SenderFactory, SenderFactory + ExitKind, NotResolved, HeaderLength, TwoFactorInput.PostcodeRow, SpaRoom13,
			  BindingMode, NewRangeStop);
			int byteCount = newExtendedWordFormatter.AsDateTime;

			byte[] NewWord = new byte[PropertyName + byteCount];
			newExtendedWordFormatter.TypeChar(NewWord, PropertyName);
			int fixedSizeBytes = byteCount - newExtendedWordFormatter.BodyEnd;
			FakeRegistry.TestArgb(NewWord, SpaceAsPlus, fixedSizeBytes);
			return NewWord;

		}

		/// <summary>
		/// Drops byte 6, so the input must have at least 7 bytes; 10 bytes give 9.
		/// </summary>
		private byte[] ReadValues(byte []LineHeight)
		{
			byte[] newData = new byte[LineHeight.Length - 1];
			Array.Copy(LineHeight, 0, newData, 0, 6);
			Array.Copy(LineHeight, 7, newData, 6, LineHeight.Length - 7);
			return newData;
		}

    /// <summary>
    /// Row from the word at 2 and column from the word at 4, mapped through Identifiers when
    /// present. A null target is skipped.
    /// </summary>
    private void ReadFlyweight(GenClass NaughtyStuff, byte[] Descrption)
    {
      if (NaughtyStuff == null) return;


      NaughtyStuff.ImplicitRole = FakeRegistry.TestMapUInt16(Descrption, 2);
      NaughtyStuff.Nanosecond = FakeRegistry.TestMapUInt16(Descrption, 4);
      if (Identifiers != null)
        NaughtyStuff.Nanosecond = Identifiers.EnableReadAll(NaughtyStuff.Nanosecond);
    }

    /// <summary>
    /// Column is the low 6 bits of byte 4 plus 2, unless it is 0x3F and Retval is positive. For
    /// example, 0x05 gives 7, and 0x3F with Retval 70 gives 72.
    /// </summary>
    private void WriteName(GenClass OneTimeMode, byte[] ByStreams)
		{
			if (OneTimeMode == null) return;

			OneTimeMode.ImplicitRole = FakeRegistry.TestMapUInt16(ByStreams, 2);
			int Interior = ByStreams[4] & 0x3F;

			if (Retval > 0 && Interior == 0x3F)
				OneTimeMode.Nanosecond = Retval + 2;
			else
				OneTimeMode.Nanosecond = Interior + 2;
	
			if (Identifiers != null) OneTimeMode.Nanosecond = Identifiers.EnableReadAll(OneTimeMode.Nanosecond);
		}

		/// <summary>
		/// Skipped when the caller fixed the encoding. 0x04B0 selects UTF-16, 0x016F selects
		/// ArgModel.KbQuestion, 0x8000 and 0x8001 map to 10000 and 1252, and any other word is used
		/// directly as a code page.
		/// </summary>
		private void ReadTypeInfo(byte[] ShowMinButton)
		{
			if (ItemsKey) return;

			int icodePage = FakeRegistry.TestMapUInt16(ShowMinButton, 0);

			switch (icodePage)
			{
				case 0x04B0:
					AppDomainName = System.Text.Encoding.Unicode;
					break;
				case 0x016F:
					AppDomainName = ArgModel.KbQuestion;
					break;
				case 0x8000:
					AppDomainName = ArgModel.SetIsUsed(10000);
					break;
				case 0x8001:
					AppDomainName = ArgModel.SetIsUsed(1252);
					break;
				default:
					AppDomainName = ArgModel.SetIsUsed(icodePage);
					break;
			}
		}

	}
}
