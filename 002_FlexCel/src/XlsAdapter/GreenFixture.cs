/*
 * Reads a stream of length-prefixed binary records and hands each record body, often rebuilt into
 * a different byte layout first, to the PageBlobSize handlers. AddKey checks the first record and
 * keeps it in Strategy. TrickyCast4 then replays that record's header, and TestLength9 hands out
 * its body once before it reads further bodies from the stream. TestLength9 also reads the next
 * header into InsertLock ahead of time and gathers runs of follow-on ids through EatWhitespace.
 * TestRollback must run before any record is dispatched, because it creates the encoding, the name
 * lists and the comment queue that the dispatch uses without null checks. Queued comments reach
 * RidOfField only in SumAggregate.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using System.IO;
using System.Globalization;
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	internal class GreenFixture: InvalidLogger
	{
		/// <summary>
		/// Source stream for every header and body read. Its length and position at construction
		/// seed File1Contents and EndColor.
		/// </summary>
		[Borrower]
		readonly Stream MergedMap;
		/// <summary>
		/// Text encoding passed to every string and expression decoder below. TestRollback sets it,
		/// and it can later be replaced by TestAsDouble or cleared by BoolBasic.
		/// </summary>
		Encoding Chain1;
		/// <summary>
		/// Collection created by TestRollback. It is passed to TranslateAny and EndResize, and
		/// EnableShutdown binds each of its entries.
		/// </summary>
		CodeValueDto FermionTerms;
		/// <summary>
		/// Collection created by TestRollback and filled by ReadIntAsync (record 0x17). It is
		/// passed to TranslateAny and EndResize.
		/// </summary>
		ScrollUtils StateField;
		/// <summary>
		/// True only when the caller gave TestRollback an explicit encoding. It stops TestAsDouble
		/// and BoolBasic from changing Chain1.
		/// </summary>
		bool SqlInsertLock;
		/// <summary>
		/// Picture object kept from a 0x5D record for the 0x7F record that must come right after
		/// it. TestLength9 clears it for any other id.
		/// </summary>
		CompatMixins InvalidAmount;

		[Borrower]
		TXlsxStringCachePoint APIKEY;
		/// <summary>
		/// Sequence number handed to each 0x1E/0x41E record, then incremented, so those entries get
		/// indexes 0, 1, 2 and so on.
		/// </summary>
		int PencilTipSize;
		/// <summary>
		/// Value from the last 0x44 record. SaveStreamHead uses it in place of a 6-bit field of 63.
		/// </summary>
		int CFileName;
		/// <summary>
		/// Set by AddKey from the first record: 2, 3 or 4. It stays 0 when AddKey is not called or
		/// fails before the switch. It is passed to GetPart, UpdateAll and EndResize.
		/// </summary>
		int ColumnBlob;
		/// <summary>
		/// Two entries deferred by the first 0x43 record. They are flushed to
		/// PageBlobSize.Geographic at the start of the next ClusterCheckIn.
		/// </summary>
		FubuMode[] IsProcessing;

		[Borrower]
		readonly FlexCel.Core.ExcelFile RidOfField;
		/// <summary>
		/// Bytes of the first record (4-byte header plus body) buffered by AddKey. TrickyCast4 and
		/// TestLength9 consume it, and TestLength9 sets it back to null after use.
		/// </summary>
		byte[] Strategy;
		/// <summary>
		/// Stream length at construction. NewItems and CreateOne compare the running position
		/// EndColor against it.
		/// </summary>
		readonly long File1Contents;
		/// <summary>
		/// Running read position. GetStreamQueue and the Seek in RetrieveImpl both advance it.
		/// </summary>
		long EndColor;

		[Borrower]
		readonly TextAnchorNode PreviousCount;

		[Borrower]
		readonly CredentialType SpaceAdmin;
		/// <summary>
		/// Comments from 0x1C records, held until SumAggregate writes them.
		/// </summary>
		List<CaptureStorage> DivAssign;


		internal GreenFixture(Stream TrueExpression, ConsoleTarget NotIncluded, TextAnalysis TextLength, FlexCel.Core.ExcelFile JobHasFired, TextAnchorNode SignUpCommand, CredentialType CopiedFiles, EscalateDialog LogDate, NodeWrapper FontHeight, AstBuilder DBProvider, DockedPane UndoPrimitives):
			base(TextLength, JobHasFired, LogDate, JobHasFired.XlsBiffVersion, NotIncluded, FontHeight, DBProvider, JobHasFired.Resize, UndoPrimitives)
		{
			MergedMap = TrueExpression;
			RidOfField = JobHasFired;
			PreviousCount = SignUpCommand;
			SpaceAdmin = CopiedFiles;
			File1Contents = MergedMap.Length;
			EndColor = MergedMap.Position;

			ColumnBlob = 0;
		}

		/// <summary>
		/// Must be called before records are read. A null encoding selects
		/// ScopedCulture.WriteElements(1252) and leaves SqlInsertLock false, so a later 0x42 record
		/// may still change the encoding.
		/// </summary>
		public void TestRollback(Encoding CalendarBase)
		{
			if (CalendarBase != null)
			{
				Chain1 = CalendarBase;
				SqlInsertLock = true;
			}
			else
			{
				Chain1 = ScopedCulture.WriteElements(1252);
			}

			FermionTerms = new CodeValueDto();
			StateField = new ScrollUtils();

			DivAssign = new List<CaptureStorage>();
		}

		internal override void EnableShutdown(GuidSerializer SomeMethod)
		{
			// NodeValue is prepared by MatchEvaluator and ForwardChar4 first. Then each
			// FermionTerms entry is bound to its MaxVersion and TimeLocked values, and only after
			// that does AddCalendar receive SomeMethod.
			SomeMethod.NodeValue.MatchEvaluator(true);
			SomeMethod.NodeValue.ForwardChar4();
			for (int i = 0; i < FermionTerms.Count; i++) FermionTerms[i].BindTo(SomeMethod.NodeValue.MaxVersion, SomeMethod.NodeValue.TimeLocked);
			SomeMethod.NodeValue.AddCalendar(SomeMethod);
		}


		internal override void LoggerNameTest(int Topics, DockedPane DECREASING)
		{
			// This reader supports no such operation and reports ErrInternal through
			// MongoUrl.BuildResult.
			MongoUrl.BuildResult(XlsErr.ErrInternal);
		}

		/// <summary>
		/// End of data is judged from the tracked position, not from the stream, so every read must
		/// go through GetStreamQueue or RetrieveImpl to keep EndColor correct.
		/// </summary>
		internal override bool NewItems => EndColor >= File1Contents;

		internal bool CreateOne(int PageRanges)
		{
			// True when fewer than PageRanges bytes remain. For example, with a length of 100, a
			// position of 98 and a 4-byte header, 98 + 4 > 100 gives true.
			return EndColor + PageRanges > File1Contents;
		}

		public override AttachedEvent Guilty => AttachedEvent.IsRunningDebug;


		void GetStreamQueue(Stream GuidId, byte[] OptionValue, int DateTime3, int OpenMethods)
		{
			// EndColor is advanced by the requested count OpenMethods, whatever
			// HostControl.GetLCID actually reads.
			HostControl.GetLCID(GuidId, OptionValue, DateTime3, OpenMethods);
			EndColor += OpenMethods;
		}

		internal bool AddKey()
		{
			// Sized for a 4-byte header plus a 4-byte body. It is grown below when the declared
			// length is larger.
			Strategy = new byte[8];

			if (MergedMap.Length - MergedMap.Position < 8) return false; //no more data to read

			//Read Byte Count
			GetStreamQueue(MergedMap, Strategy, 0, 4);
			int RgceLength = AXmlContainer.EndOfLine4(Strategy, 2);
			// The declared body length must be 4 or 6 to 15. Otherwise the stream is rejected,
			// which also keeps the later read at offset 6 inside the buffer.
			if (RgceLength < 4 || RgceLength == 5 || RgceLength >= 16)
			{
				return false;
			}
			if (RgceLength > 4)
			{
				// For example, a length of 10 gives a 14-byte buffer that holds the header and the
				// body together.
				Array.Resize<byte>(ref Strategy, RgceLength + 4);
			}

			GetStreamQueue(MergedMap, Strategy, 4, RgceLength);
			
			// The body's first byte must be 0x09, and byte 1 selects ColumnBlob: 0 gives 2, 2
			// gives 3 and 4 gives 4. Any other value rejects the stream.
			if (Strategy[0] != 0x09) return false;
			switch (Strategy[1])
			{
				case 0:
					ColumnBlob = 2;
					break;
					
				case 2:
					ColumnBlob = 3;
					break;
				
				case 4:
					ColumnBlob = 4;
					break;
				
				default:
					return false;
			}
			
			int Characteristic = AXmlContainer.EndOfLine4(Strategy, 4);
			
			if (ColumnBlob < 2) ColumnBlob = Characteristic;
			
			// The value at body offset 2 (buffer offset 6) must equal 16 for the first record to
			// be accepted.
			if (AXmlContainer.EndOfLine4(Strategy, 6) != 16) return false;

			return true;
		}

		internal override void TrickyCast4()
		{
			// When AddKey buffered a first record, its header is rebuilt in place of a stream
			// read: id 0x0809 at offset 0 and the buffered length bytes after it. The bytes are
			// not read a second time.
			if (Strategy != null)
			{
				AXmlContainer.SimpleFieldGet(InsertLock.UseRegex, 0, 0x0809); //Bof
				Array.Copy(Strategy, 2, InsertLock.UseRegex, 2, InsertLock.PropertyA - 2);
				return;
			}
			else
			{
				GetStreamQueue(MergedMap, InsertLock.UseRegex, 0, 4);
			}
		}


		internal override void SumAggregate()
		{
			// Comments are applied only after the base processing. Each one gets standard
			// properties and an anchor resized by AutofitComment before SetComment. The list is
			// cleared so that a repeated call adds nothing twice.
			base.SumAggregate();

			foreach (CaptureStorage Cmt in DivAssign)
			{
				TCommentProperties CProp = TCommentProperties.CreateStandard(Cmt.BlobData, Cmt.Markdown, RidOfField);

				CProp.Anchor = RidOfField.AutofitComment(Cmt.DesiredLength, 1.6, false, 1.2, 0, CProp.Anchor);
				RidOfField.SetComment(Cmt.BlobData, Cmt.Markdown, Cmt.DesiredLength, string.Empty, CProp);
			}
			DivAssign.Clear();
		}

		internal override void OnTextEntered(FileFormat DatetimeV2, ref int SelectedFolder)
		{
		}

		/// <summary>
		/// Skips the current record body without reading it. EndColor is advanced by the skipped length.
		/// </summary>
		internal override void RetrieveImpl()
		{
			MergedMap.Seek(InsertLock.FamilyName, SeekOrigin.Current);
			EndColor += InsertLock.FamilyName;
		}

		/// <summary>
		/// Always returns false.
		/// </summary>
		internal override bool EnsureValid()
		{
			return false;
		}

		internal override ActionJackson StopTimer()
		{
			// This reader supports no such operation and reports ErrInternal. The null return is
			// reached only if BuildResult returns.
			MongoUrl.BuildResult(XlsErr.ErrInternal);
			return null;
		}

		internal override StartReader TestEqual()
		{
			MongoUrl.BuildResult(XlsErr.ErrInternal);
			return null;
		}

		internal override CircularList BoolBasic()
		{
			int Id;
			byte[] Login;
			ValueConverter CurrPassword;

			// Reads the current body without a TFChunkManager, so only the id and the bytes matter
			// here.
			TestLength9(null, out Id, out Login, out CurrPassword);

            CircularList Return = null;
            // Only a 0x0809 record produces a result; any other id returns null after ResolveUrl.
            if (Id == 0x0809)
            {
                Return = CircularList.HwndHook();
                // When the body's first value is 1536 and no encoding was fixed by the caller,
                // Chain1 is cleared.
                if (AXmlContainer.EndOfLine4(Login, 0) == 1536 && !SqlInsertLock) Chain1 = null;
            }

			PageBlobSize.ResolveUrl(Id);
		    return Return;
		}

		internal override void ClusterCheckIn(TFChunkManager NextInChain, bool EnumBraceStyle)
		{
			int Id;
			byte[] UseRegexText;
			ValueConverter FAILED;

			// Deferred entries from the first 0x43 record are emitted here, before the current
			// record is read. Each slot is nulled before Geographic is called, so each entry is
			// sent only once.
			if (IsProcessing != null)
			{
				for (int F = 0; F < IsProcessing.Length; F++ )
				{
					if (IsProcessing[F] != null)
					{
						FubuMode Fmt = IsProcessing[F];
						IsProcessing[F] = null;
						PageBlobSize.Geographic(Fmt);
					}
				}
			}
			IsProcessing = null;

			// After this call, Id, the body bytes and any chained follow-on records (FAILED) refer
			// to the current record, and InsertLock already holds the next header.
			TestLength9(NextInChain, out Id, out UseRegexText, out FAILED);

			switch (Id)
			{
				// Ids that differ only by 0x200 are paired. The low id fills TFChunkManager
				// through SaveStreamHead, and the 0x2xx id does it through GetSingleton.
				case 0x00000001:
					SaveStreamHead(NextInChain, UseRegexText);
					PageBlobSize.DoesNotMatch(NextInChain, TVerticalPageBreakList.CompileContext);
					break;

				case 0x00000201:
					GetSingleton(NextInChain, UseRegexText);
					PageBlobSize.DoesNotMatch(NextInChain, TVerticalPageBreakList.CompileContext);
					break;

				case 0x00000005:
					SaveStreamHead(NextInChain, UseRegexText);
					// StartCRAWorker removes body byte 6 before the value is wrapped. The 0x205
					// form is passed on unchanged.
					PageBlobSize.DoesNotMatch(NextInChain, new ActivityEx(StartCRAWorker(UseRegexText)));
					break;

				case 0x00000205:
					GetSingleton(NextInChain, UseRegexText);
					PageBlobSize.DoesNotMatch(NextInChain, new ActivityEx(UseRegexText));
					break;

				case 0x00000003:
					SaveStreamHead(NextInChain, UseRegexText);
					PageBlobSize.DoesNotMatch(NextInChain, new GetCommand(StartCRAWorker(UseRegexText)));
					break;

				case 0x00000203:
					GetSingleton(NextInChain, UseRegexText);
					PageBlobSize.DoesNotMatch(NextInChain, new GetCommand(UseRegexText));
					break;

				case 0x00000002:
					SaveStreamHead(NextInChain, UseRegexText);
					// The value at body offset 7 is widened to double. TypeDefProps.TestHashed
					// decides whether it becomes a TypeDefProps or a GetCommand.
					double Value = AXmlContainer.EndOfLine4(UseRegexText, 7);
					if (TypeDefProps.TestHashed(Value))
					PageBlobSize.DoesNotMatch(NextInChain, new TypeDefProps(Value));
					else PageBlobSize.DoesNotMatch(NextInChain, new GetCommand(Value));
					break;

				case 0x0000027E:
					GetSingleton(NextInChain, UseRegexText);
					PageBlobSize.DoesNotMatch(NextInChain, new TypeDefProps(UseRegexText));
					break;

				case 0x00000004:
					SaveStreamHead(NextInChain, UseRegexText);
					PageBlobSize.CreateSection(NextInChain, new Shopper(ScreenFunction.GetInterceptor(false, UseRegexText, 6, 7, Chain1)));
					break;

				case 0x00000204:
					GetSingleton(NextInChain, UseRegexText);
					PageBlobSize.CreateSection(NextInChain, new Shopper(ScreenFunction.DoInit(true, UseRegexText, 6, Chain1)));
					break;

				case 0x00000006:
					SaveStreamHead(NextInChain, UseRegexText);
					// ScanAssembly rebuilds the body into a 22-byte header followed by the
					// converted expression.
					PageBlobSize.SetMaxScan(NextInChain, SymbolicValue.BluePng(RetReg, ScanAssembly(UseRegexText, 16, Chain1), LineOffset));
					break;

				case 0x00000206:
					GetSingleton(NextInChain, UseRegexText);
					// The 0x206 and 0x406 forms differ only in the value 3 or 4 that ReadMethod
					// passes to RemoveHead.
					PageBlobSize.SetMaxScan(NextInChain, SymbolicValue.BluePng(RetReg, ReadMethod(UseRegexText, 16, Chain1, 3), LineOffset));
					break;

				case 0x00000406:
					GetSingleton(NextInChain, UseRegexText);
					PageBlobSize.SetMaxScan(NextInChain, SymbolicValue.BluePng(RetReg, ReadMethod(UseRegexText, 16, Chain1, 4), LineOffset));
					break;

				case 0x00000007:
					PageBlobSize.DecodeHex(NextInChain, new QiskitDriver(LoadFullName(false, UseRegexText, 0, Chain1)));
					break;

				case 0x00000207:
					PageBlobSize.DecodeHex(NextInChain, new QiskitDriver(LoadFullName(true, UseRegexText, 0, Chain1)));
					break;

				case 0x00000008:
					// CanAccess reduces the body to a 16-byte layout before it is wrapped. The
					// 0x208 form is passed through unchanged.
					PageBlobSize.CheckNode(NextInChain, new StageEntry(CanAccess(UseRegexText), DateTimeRange));
					break;

				case 0x00000208:
					PageBlobSize.CheckNode(NextInChain, new StageEntry(UseRegexText, DateTimeRange));
					break;

				case 0x0000000A:
					ElementAccess Element = new ElementAccess(Id, UseRegexText, FAILED);
					// EnumBraceStyle chooses which of two PageBlobSize methods receives the same
					// object. The 0x12, 0x13, 0x3D, 0x5C and 0x92 cases use the same switch.
					if (EnumBraceStyle) PageBlobSize.GenerateNewId(Element);
					else PageBlobSize.AddWidget(Element);
					break;

				case 0x0000000C:
					PageBlobSize.FindContainer(UseRegexText);
					break;
				case 0x0000000D:
					PageBlobSize.ForValue(UseRegexText);
					break;
				case 0x0000000E:
					PageBlobSize.Enqueue(UseRegexText);
					break;
				case 0x0000000F:
					PageBlobSize.TestSetByName(UseRegexText);
					break;
				case 0x00000010:
					PageBlobSize.GetIdAsync(UseRegexText);
					break;
				case 0x00000011:
					PageBlobSize.AppendVDir(UseRegexText);
					break;

				case 0x00000012:
					if (EnumBraceStyle) PageBlobSize.BlendColorsWFP(new DataReportBase(Id, UseRegexText, FAILED));
					else PageBlobSize.TestInt32(new DataReportBase(Id, UseRegexText, FAILED));
					break;

				case 0x00000013:
					if (EnumBraceStyle) PageBlobSize.RemoveSuffix(new Wrapping(Id, UseRegexText, FAILED));
					else PageBlobSize.TrimEnd(new Wrapping(Id, UseRegexText, FAILED));
					break;

				case 0x00000014:
					PageBlobSize.IntValueBasic(ScreenFunction.DoInit(false, UseRegexText, 0, Chain1));
					break;

				case 0x00000015:
					PageBlobSize.OraclePaging(ScreenFunction.DoInit(false, UseRegexText, 0, Chain1));
					break;

				case 0x00000017:
					ReadIntAsync(UseRegexText);
					break;

				case 0x00000018:
					PageBlobSize.FetchChildren(ToGdkPoint(0x18, UseRegexText));
					break;
					
				case 0x00000218:
					PageBlobSize.FetchChildren(UpdateAll(0x18, UseRegexText));
					break;

				case 0x00000019:
					PageBlobSize.EnsureActivity(new FileInfoHelper(Id, UseRegexText, FAILED));
					break;

				case 0x0000001A:
					PageBlobSize.Present(new XrdsDocument(Id, CanReadOptions(UseRegexText), FAILED));
					break;

				case 0x0000001B:
					PageBlobSize.Member(new PropertySpec(Id, CanReadOptions(UseRegexText), FAILED));
					break;

				case 0x0000001C:
					// Comments are not applied here. They are queued with the current encoding and
					// written by SumAggregate.
					DivAssign.Add(new CaptureStorage(UseRegexText, Chain1));
					break;

				case 0x0000001D:
					PageBlobSize.ArrayBoolean(new XrdsNode(Id, UseRegexText, FAILED));
					break;

				case 0x0000001E:
					// The 0x41E form reads its string from body offset 2 instead of 0. Both forms
					// use up one sequence number.
					PageBlobSize.CreateMe(new UInt64Enum(LoadFullName(false, UseRegexText, 0, Chain1), PencilTipSize, RidOfField.RecoveryMode, RidOfField.ActiveFileName));
					PencilTipSize++;
					break;

				case 0x0000041E:
					PageBlobSize.CreateMe(new UInt64Enum(LoadFullName(false, UseRegexText, 2, Chain1), PencilTipSize, RidOfField.RecoveryMode, RidOfField.ActiveFileName));
					PencilTipSize++;
					break;

				case 0x00000020:
					// The value at body offset 0 is the first index of the range that AddFields
					// expands.
					PageBlobSize.GetChangesTo(AXmlContainer.EndOfLine4(UseRegexText, 0), AddFields(UseRegexText));
					break;

				case 0x00000021:
					PageBlobSize.FileOpen(HttpMangler.AppendText(RetReg, 0x221, OnResumed(UseRegexText, 7, Chain1), LineOffset));
					break;

				case 0x00000221:
					PageBlobSize.FileOpen(HttpMangler.AppendText(RetReg, 0x221, GetPart(UseRegexText, 8, Chain1, ColumnBlob), LineOffset));
					break;

				case 0x00000022:
					PageBlobSize.TriggerInvoke(UseRegexText);
					break;

				case 0x00000024:
					byte[] CloneDna = DeleteNode(UseRegexText);
					GetAllModules(ref CloneDna);
					// The 0x24 body is rebuilt by DeleteNode and GetAllModules into the layout of
					// a 0x7D record and sent with id 0x7D.
					PageBlobSize.TestEqOperator(new TabGlyphRun(0x7D, CloneDna, DateTimeRange, FAILED));
					break;

				case 0x00000025:
					// AsImage keeps only the first value, masked to 15 bits, and the object is
					// labelled 0x225.
					PageBlobSize.VarArgs(new BsonHelper(0x225, AsImage(UseRegexText), FAILED));
					break;

				case 0x00000225:
					PageBlobSize.VarArgs(new BsonHelper(Id, UseRegexText, FAILED));
					break;

				case 0x00000026:
					PageBlobSize.Compensate(UseRegexText);
					break;

				case 0x00000027:
					PageBlobSize.IsSimpleWord(UseRegexText);
					break;

				case 0x00000028:
					PageBlobSize.EndInit(UseRegexText);
					break;

				case 0x00000029:
					PageBlobSize.GetLastEpochs(UseRegexText);
					break;

				case 0x0000002A:
					PageBlobSize.TryAddArity(UseRegexText);
					break;

				case 0x0000002B:
					PageBlobSize.EvalOrExpr(UseRegexText);
					break;

				case 0x0000002F:
					// Record 0x2F stops reading with an unsupported-encryption error.
					MongoUrl.BuildResult(XlsErr.ErrNotSupportedEncryption);
					break;

				case 0x00000031:
					// Kept in APIKEY so that a 0x45 record immediately after it can set its
					// colour.
					APIKEY = new TXlsxStringCachePoint(0x31, PrintMagnitude(UseRegexText, true), Chain1);
					PageBlobSize.ProcessValue(APIKEY);
					break;

				case 0x00000231:
					PageBlobSize.ProcessValue(new TXlsxStringCachePoint(0x31, PrintMagnitude(UseRegexText, false), Chain1));
					break;

				case 0x00000036:
					// Both 0x36 and 0x37 are rebuilt into the 16-byte 0x236 layout, with different
					// flag bits set in byte 6.
					PageBlobSize.UriToName(LeafVBClass.SafelyDispose(0x236, AddAfterStart(UseRegexText)));
					break;

				case 0x00000037:
					PageBlobSize.UriToName(LeafVBClass.SafelyDispose(0x236, TestLinqWhere(UseRegexText)));
					break;

				case 0x00000236:
					PageBlobSize.UriToName(LeafVBClass.SafelyDispose(Id, UseRegexText));
					break;

				case 0x0000003C:
					// A 0x3C id normally comes after another record and is gathered by
					// EatWhitespace inside TestLength9. One that reaches this switch is reported
					// as invalid.
					MongoUrl.BuildResult(XlsErr.ErrExcelInvalid);
					break;

				case 0x0000003D:
					if (EnumBraceStyle) PageBlobSize.GetRgssOffsets(new CustomCodec(Id, WaitForCopy(UseRegexText), FAILED));
					else PageBlobSize.Always(new CustomCodec(Id, WaitForCopy(UseRegexText), FAILED));
					break;

				case 0x0000003E:
					PageBlobSize.WhenEqualTest(DoExecuteAsGet(UseRegexText));
					break;

				case 0x0000023E:
					PageBlobSize.WhenEqualTest(BuildDatabase(UseRegexText));
					break;

				case 0x00000040:
					PageBlobSize.CanInsert(UseRegexText);
					break;

				case 0x00000041:
					PageBlobSize.Substitute13(new ValueGetter(Id, UseRegexText));
					break;

				case 0x00000042:
					// Changes Chain1 for every later string in the stream, unless the caller fixed
					// the encoding.
					TestAsDouble(UseRegexText);
					break;

				case 0x00000043:
					// The first 0x43 record (WithSource still 0) produces three entries. The
					// (true, true) form is sent now, while the (false, true) form and the normal
					// form are deferred to IsProcessing. Only later 0x43 records call Unnormalize.
					byte[] NewText = GetExactType(UseRegexText, false, false);
					
					if (WithSource == 0)
					{
						byte[] NewText2 = GetExactType(UseRegexText, true, true);
						PageBlobSize.Geographic(new FubuMode(0xE0, NewText2, PreviousCount, SpaceAdmin, DateTimeRange, Chain1));
						WithSource++;
						
						IsProcessing = new FubuMode[2];
						byte[] NewText3 = GetExactType(UseRegexText, false, true);
						IsProcessing[0] = new FubuMode(0xE0, NewText3, PreviousCount, SpaceAdmin, DateTimeRange, Chain1);
						WithSource++;
						
						IsProcessing[1] = new FubuMode(0xE0, NewText, PreviousCount, SpaceAdmin, DateTimeRange, Chain1);
						WithSource++;
						break;
					}

					PageBlobSize.Geographic(new FubuMode(0xE0, NewText, PreviousCount, SpaceAdmin, DateTimeRange, Chain1));
					EFCollections.Unnormalize(NewText, ref IpDefault);
					WithSource++;
					break;

				case 0x00000243:
					byte[] FlagText = OnNewRequest(UseRegexText);
					PageBlobSize.Geographic(new FubuMode(0xE0, FlagText, PreviousCount, SpaceAdmin, DateTimeRange, Chain1));
					EFCollections.Unnormalize(FlagText, ref IpDefault);
					WithSource++;
					break;

				case 0x00000443:
					byte[] FlagText2 = CanHandleType(UseRegexText);
					PageBlobSize.Geographic(new FubuMode(0xE0, FlagText2, PreviousCount, SpaceAdmin, DateTimeRange, Chain1));
					EFCollections.Unnormalize(FlagText2, ref IpDefault);
					WithSource++;
					break;

				case 0x000000E0:
					PageBlobSize.Geographic(new FubuMode(Id, UseRegexText, PreviousCount, SpaceAdmin, DateTimeRange, Chain1));
					EFCollections.Unnormalize(UseRegexText, ref IpDefault);
					WithSource++;
					break;

				case 0x00000044:
					// Kept so that SaveStreamHead can use it in place of an index field of 63.
					CFileName = AXmlContainer.EndOfLine4(UseRegexText, 0);
					break;

				case 0x00000045:
					// OddPow maps 24 to 64 and 25 to 65 before the colour lookup. APIKEY is then
					// cleared, so only the first 0x45 record after a 0x31 applies.
					if (APIKEY != null) APIKEY.AsToken = TExcelColor.FindWith(OddPow(AXmlContainer.EndOfLine4(UseRegexText, 0)));
					APIKEY = null;
					break;

				case 0x00000055:
					PageBlobSize.AreNotEqual(UseRegexText);
					break;

				case 0x0000005B:
					PageBlobSize.GetMethodName(new TableRequest(Id, ScreenFunction.DoInit(false, UseRegexText, 4, Chain1), FAILED));
					break;

				case 0x0000005C:
					// The object starts with a zeroed 112-byte buffer. Only the string read at
					// body offset 0 is filled in.
					PossibleMatch CF = new PossibleMatch(Id, new byte[112], null);
					CF.IsHoisted = LoadFullName(false, UseRegexText, 0, Chain1);
					if (EnumBraceStyle) PageBlobSize.TestDecimal(CF);
					else PageBlobSize.OnShown(CF);
					break;

				case 0x0000005D:
					CompatMixins NewObject = new CompatMixins(UseRegexText, RidOfField, FAILED, Chain1);
					// Only a picture object is kept for the following 0x7F record. Every object is
					// still passed to RemoveInstance.
					if (NewObject.GetStringValue() == FlexCel.Core.TObjectType.Picture) InvalidAmount = NewObject;
					PageBlobSize.RemoveInstance(NewObject);
					break;

				case 0x0000005F:
					PageBlobSize.GetReader(UseRegexText);
					break;

				case 0x00000060:
					PageBlobSize.GetClassMap();
					break;

				case 0x00000063:
					PageBlobSize.TimerTick(new ClassCast(Id, UseRegexText, FAILED));
					break;

				case 0x0000007D:
					GetAllModules(ref UseRegexText);
					PageBlobSize.TestEqOperator(new TabGlyphRun(Id, UseRegexText, DateTimeRange, FAILED));
					break;

				case 0x0000007F:
					// InvalidAmount is non-null only if the previous record was a picture 0x5D. It
					// is cleared so that it is used once.
					PageBlobSize.EndResize(new RestFn(UseRegexText, InvalidAmount, FAILED), Chain1, ColumnBlob, FermionTerms, StateField);
					InvalidAmount = null;
					break;

				case 0x00000080:
					PageBlobSize.DoBigTest(new ObjChain2(Id, UseRegexText, FAILED));
					break;

				case 0x00000081:
					PageBlobSize.ShiftByte(UseRegexText);
					break;

				case 0x00000082:
					PageBlobSize.AddQueryInputs(UseRegexText);
					break;

				case 0x00000083:
					PageBlobSize.ReferenceLocal(UseRegexText);
					break;

				case 0x00000084:
					PageBlobSize.SetTextLength(UseRegexText);
					break;

				case 0x00000086:
					PageBlobSize.EndOfWord3(new ColdObservable(Id, UseRegexText, FAILED));
					break;

				case 0x0000008C:
					PageBlobSize.ReadFromStream(new DumpingHandler(Id, UseRegexText, FAILED));
					break;

				case 0x0000008D:
					PageBlobSize.OnDisconnected(UseRegexText);
					break;

				case 0x00000092:
					if (EnumBraceStyle) PageBlobSize.GetStartOfDay(new InsightWindow(Id, UseRegexText, FAILED));
					else PageBlobSize.VerifyTypes(new InsightWindow(Id, UseRegexText, FAILED));
					break;

				case 0x00000099:
					PageBlobSize.FillRegion(UseRegexText);
					break;

				case 0x000000A0:
					PageBlobSize.IsRelativeUrl(new ElementAuto(Id, UseRegexText, FAILED));
					break;

				case 0x000000A1:
					PageBlobSize.AddAnnotation(new Model7(Id, UpdateTitle(UseRegexText), FAILED));
					break;

				case 0x000000AB:
					PageBlobSize.FreeCachedData(UseRegexText);
					break;

				case 0x000000DD:
					PageBlobSize.IListCopyTo(new MongoDatabase(Id, UseRegexText, FAILED));
					break;

				case 0x000001AF:
					PageBlobSize.OpenAppend(new Richstatus(Id, UseRegexText, FAILED));
					break;

				case 0x000001B7:
					PageBlobSize.FindOneByIdAs(UseRegexText);
					break;

				case 0x000001BC:
					PageBlobSize.GetSetPublic(new Outline(Id, UseRegexText, FAILED));
					break;

				case 0x00000293:
					PageBlobSize.BuildAttribute(new SomeViewModel(Id, UseRegexText, DateTimeRange, Chain1));
					break;

				default:
					break;
			}

			// Every record, including ids with no case, is reported to ResolveUrl after dispatch.
			PageBlobSize.ResolveUrl(Id);
		}

		internal override StartReader ReceiveAsync(TFChunkManager EnumProperty)
		{
			int Id;
			byte[] UseRegexText;
			ValueConverter FAILED;

			// The body and any chained records are read only to move the stream forward. Nothing
			// is built, and null is returned.
			TestLength9(EnumProperty, out Id, out UseRegexText, out FAILED);

			PageBlobSize.ResolveUrl(Id);
		    return null;
		}





		private void  TestLength9(TFChunkManager MainWindowBusy, out int ShouldRefresh, out byte[] CompleteCalled, out ValueConverter FAILED)
		{
			ShouldRefresh = InsertLock.PostComments;

			// The body length comes from the header that InsertLock already holds, read by
			// TrickyCast4 or by the previous lookahead.
			CompleteCalled = new byte[InsertLock.FamilyName];
			if (Strategy != null)
			{
				Array.Copy(Strategy, 4, CompleteCalled, 0, CompleteCalled.Length);
				// Clearing Strategy makes the buffered first record feed exactly one body. Later
				// calls read from the stream.
				Strategy = null;
			}
			else
			{
				GetStreamQueue(MergedMap, CompleteCalled, 0, CompleteCalled.Length);
			}

			FAILED = null;
			// Bodies other than ids 0x0809 and 0xE1 are passed through
			// Logout.LastCheckin.GetKeyMapping when it is set, together with the body's starting
			// offset in the stream.
			if (Logout.LastCheckin != null && ShouldRefresh != 0x0809 && ShouldRefresh != 0xE1) CompleteCalled = Logout.LastCheckin.GetKeyMapping(CompleteCalled, MergedMap.Position - CompleteCalled.Length, 0, CompleteCalled.Length, CompleteCalled.Length);

			if (MainWindowBusy != null)
			{
				if (CompleteCalled.Length > 2)
				{
					// A body of exactly 2 bytes or fewer gives ClassMap 0. Longer bodies supply
					// their first two bytes.
					MainWindowBusy.ClassMap = BitConverter.ToUInt16(CompleteCalled, 0);
				}
				else
				{
					MainWindowBusy.ClassMap = 0;
				}

				MainWindowBusy.IconMargin = 0; 
				MainWindowBusy.CommitCountEnv = 0; 
			}

			// Look-ahead: the next header is read now so that follow-on ids can be detected. When
			// too few bytes remain, a header with id 0x0A and length 0 is used instead, so the
			// next read has an empty body.
			if (!CreateOne(InsertLock.PropertyA))
			{
				GetStreamQueue(MergedMap, InsertLock.UseRegex, 0, InsertLock.PropertyA);

				if (InsertLock.PostComments == 0x3C)
				{
					FAILED = EatWhitespace();
				}
			}
			else
			{
				InsertLock.PostComments = 0x0A;
				InsertLock.FamilyName = 0;
			}
			// Objects kept for the next record live for exactly one record. For example, 0x5D then
			// 0x7F keeps InvalidAmount, but 0x5D then any other id clears it.
			if (ShouldRefresh != 0x7F) InvalidAmount = null;

			if (ShouldRefresh != 0x45 && ShouldRefresh != 0x32) APIKEY = null;

		}


		private void ReadIntAsync(byte[] SomeField2)
		{
			string Key = ScreenFunction.BindProperty(false, SomeField2, 0, Chain1);
			StateField.Add(new BinderFlags(Key));
		}


		private int[] AddFields(byte[] AsOfUtc)
		{
			// Reads the first and last indexes. Each index from First up to Last−1 takes 3 bytes
			// starting at offset 4.
			int First = AXmlContainer.EndOfLine4(AsOfUtc, 0);
			int Last = AXmlContainer.EndOfLine4(AsOfUtc, 2);

			// For example, First 0 and Last 3 need at least 4 + 2×3 + 1 = 11 bytes. Last equal to
			// First skips the length check and returns one zero.
			if (Last < First || (Last > First && AsOfUtc.Length < 4 + (Last - First - 1) * 3 + 1))
			{
				MongoUrl.BuildResult(XlsErr.ErrExcelInvalid);
				return new int[0];
			}

			int[] Eos = new int[Last - First + 1];
			for (int i = First; i < Last; i++)
			{
				// The low 6 bits of each 3-byte entry give the value. Non-zero values are shifted
				// by 2 and remapped through DateTimeRange. For example, 0x05 becomes 7. Eos[Last −
				// First] is never written and stays 0.
				int Iblank = AsOfUtc[4 + (i - First) * 3] & 0x3F;
				if (Iblank > 0)
				{
					Iblank += 2;
					if (DateTimeRange != null) Iblank = DateTimeRange.OnValueChanged(Iblank);
				}
				Eos[i - First] = Iblank;
			}

			return Eos;
		}

		/// <summary>
		/// Maps 24 to 64 and 25 to 65 and returns every other value unchanged. It is used on colour
		/// and index fields.
		/// </summary>
		int OddPow(int MisfireTime)
		{
			switch (MisfireTime)
			{
				case 24:
					return 64;
					
				case 25:
					return 65;
					
				default:
					return MisfireTime;
			}
		}


		byte[] WaitForCopy(byte[] UseRegexText)
		{
			// Builds an 18-byte layout. The first 8 bytes are copied, byte 8 keeps only bit 0 of
			// the source and gets bits 0x38 added, byte 14 is set to 1, and the value 600 is
			// written at offset 16.
			byte[] Result = new byte[18];
			Array.Copy(UseRegexText, Result, 8);
			Result[8] = (byte)(UseRegexText[8] & 1 | 0x38);
			Result[14] = 0x01;
			AXmlContainer.SimpleFieldGet(Result, 16, 600);

			return Result;
		}

		byte[] UpdateTitle(byte[] IsCompiling)
		{
			// Builds a 34-byte layout from the first 10 source bytes. The value at offset 10 is
			// reduced to its low 4 bits, and the rest stays zero.
			byte[] Result =new byte[34] ;

			Array.Copy (IsCompiling, Result, 10);
			AXmlContainer.SimpleFieldGet(Result, 10, AXmlContainer.EndOfLine4(IsCompiling, 10) & 15);

			return Result;
		}

		byte[] CanAccess (byte[] Jobgroup)
		{
			byte[] Result = new byte[16];
			Array.Copy(Jobgroup, 0, Result, 0, 8);

			// The value at offset 16, masked to 12 bits, is copied to offset 14 only when byte 10
			// is 1 and the body has at least 18 bytes.
			if (Jobgroup [10] == 1 && Jobgroup.Length >= 18)
				AXmlContainer.SimpleFieldGet(Result, 14, AXmlContainer.EndOfLine4(Jobgroup, 16) & 0x0FFF);

			return Result;
		}

		byte[] DeleteNode(byte[] Trashcan)
		{
			// Builds a 12-byte layout with source bytes 0 and 1 placed at 0 and 2 and the value
			// from offset 2 written at offset 4. The caller then sets the flag at offset 8.
			byte[] NewRef = new byte[]
				{
					Trashcan[0],
					0,
					Trashcan[1],
					0,
					0,
					0,
					0,0,0,0,0,0
				};
			AXmlContainer.SimpleFieldGet(NewRef, 4, AXmlContainer.EndOfLine4(Trashcan, 2));

			return NewRef;
		}

		byte[] GetExactType(byte[] Patterns, bool ResponseStatus, bool SmartInterior)
		{
			// Builds a 16-byte layout from source bytes 0, 2 and 3. With SmartInterior set, only
			// byte 0 and the low 3 bits of byte 3 are carried over, and the flag bits from bytes 2
			// and 3 are dropped.
			byte[] Result = new byte[16];
			Result[0] = Patterns[0];
			
			if (!SmartInterior)
			{
				Result[2] = (byte)(Patterns[2] & 63);
			}


			// ResponseStatus adds 0xFFF0 to the combined flag value written at offset 4, on top of
			// the three IsBaseProperty terms.
			int ArrayFlagVal = ResponseStatus ? 0xFFF0 : 0;
			bool Q1 = (Patterns[2] & 64) != 0;
			bool ByVal = (Patterns[2] & 128) != 0;
			AXmlContainer.SimpleFieldGet(Result, 4, (AXmlContainer.IsBaseProperty(Q1, 0) + AXmlContainer.IsBaseProperty(ByVal, 1) + AXmlContainer.IsBaseProperty(ResponseStatus, 2)) + ArrayFlagVal);

			Result[6] = (byte)((Patterns[3] & 7) | 32);
			Result[7] = 180;
			Result[8] = 192;
			Result[9] = 32;
			
			if (!SmartInterior && (Patterns[3] & 128) != 0) Result[10] = 0x11;
			else Result[10] = 0;
			
			bool Compl = !SmartInterior && ((Patterns[3] & 8) != 0);
			bool Ocl = !SmartInterior && ((Patterns[3] & 16) != 0);
			bool SomeCalc2 = !SmartInterior && ((Patterns[3] & 32) != 0);

			// Bit 0x40 of source byte 3 sets 0x40 in the value at offset 10 and forces byte 11 to
			// 0x80. It runs after byte 10 has been chosen, so both settings survive.
			if (!SmartInterior && ((Patterns[3] & 64) != 0))
			{
				AXmlContainer.SimpleFieldGet(Result, 10, AXmlContainer.EndOfLine4(Result, 10) | 0x40);
				Result[11] = 0x80;
			}

			if (SomeCalc2)
			{
				Result[12] |= 0x01;
				Result[13] |= 0x80;
			}

			if (Compl)
			{
				Result[12] |= 0x08;
				Result[14] |= 0x40;
			}

			if (Ocl)
			{
				Result[12] |= 0x40;
				Result[14] |= 0x20;
			}

			return Result;
		}
		byte[] OnNewRequest(byte[] WhenEmpty)
		{
			// Same 16-byte target layout as GetExactType. Byte 0 and byte 2 are copied from source
			// bytes 0 and 1, and the rest is built from packed fields further on.
			byte[] Result = new byte[16];
			Result[0] = WhenEmpty[0];
			Result[2] = WhenEmpty[1];

			// Keeps the low 3 bits of source byte 2 and the top 12 bits of the value at offset 4,
			// then combines them.
			AXmlContainer.SimpleFieldGet(Result, 4, ((WhenEmpty[2] & 7) | (AXmlContainer.EndOfLine4(WhenEmpty, 4) & 0xFFF0)));
			Result[6] = (byte)((WhenEmpty[4] & 15) | 32);
			Result[7] = (byte)(WhenEmpty[3] & ~0x03);

			// The bytes from source offset 6 fill offsets 8 to 10, and the four bytes from offset
			// 8 fill offsets 10 to 15.
			FindBaseMember(WhenEmpty, 6, Result);
			GetShortName(WhenEmpty, 8, Result);

			return Result;
		}

		void FindBaseMember(byte[] IsOrganizer, int IsLast, byte[] Comparison)
		{
			// Splits the packed source: 6 bits go to byte 10 of the target, and two 5-bit fields,
			// after OddPow, go to offset 8 with the second shifted by 7. For example, a second
			// byte of 0xC0 gives 0xC0 >> 3 = 24, which OddPow turns into 64.
			int Prw = IsOrganizer[IsLast] & 0x3F;
			int Rw = OddPow(AXmlContainer.EndOfLine4(IsOrganizer, IsLast) >> 6 & 0x1F);
			int Col = OddPow(IsOrganizer[IsLast + 1] >> 0x03); 
			AXmlContainer.SimpleFieldGet(Comparison, 8, Rw | (Col << 0x07));
			Comparison[0x0A] |= (byte)Prw;
		}

		void GetShortName(byte[] OneTimeMode, int WriteLineImpl, byte[] SourceFooValue)
		{
			// Each of the four source bytes splits into a low 3-bit field and a high 5-bit field
			// run through OddPow. The fields are repacked into the values at offsets 10, 12 and
			// 14. The existing value at offset 10 is read and ORed, so bits set there earlier are
			// kept.
			int Fw = OneTimeMode[WriteLineImpl] & 0x07;
			int Fr = OddPow(OneTimeMode[WriteLineImpl] >> 0x03);
			int Lw = OneTimeMode[WriteLineImpl + 1] & 0x07; 
			int Lr = OddPow(OneTimeMode[WriteLineImpl + 1] >> 0x03); 
			int Fc = OneTimeMode[WriteLineImpl + 2] & 0x07; 
			int Pc = OddPow(OneTimeMode[WriteLineImpl + 2] >> 0x03); 
			int Lc = OneTimeMode[WriteLineImpl + 3] & 0x07; 
			int Rc = OddPow(OneTimeMode[WriteLineImpl + 3] >> 0x03); 
			AXmlContainer.SimpleFieldGet(SourceFooValue, 10, AXmlContainer.EndOfLine4(SourceFooValue, 10) | (Fc << 6) | (Pc << 9)); 
			AXmlContainer.SimpleFieldGet(SourceFooValue, 12, (Fw | (Lw << 3) | (Lc << 6) | (Fr << 9))); 
			AXmlContainer.SimpleFieldGet(SourceFooValue, 14, Lr | (Rc << 7)); 
		}

		byte[] CanHandleType(byte[] ResponseFlag)
		{
			byte[] Result = new byte[16];
			Result[0] = ResponseFlag[0];
			Result[2] = ResponseFlag[1];

			// Unlike OnNewRequest, the value at offset 4 is copied whole from source offset 2.
			AXmlContainer.SimpleFieldGet(Result, 4, AXmlContainer.EndOfLine4(ResponseFlag, 2));
			Result[6] = (byte)(ResponseFlag[4] & 63);
			// Byte 7 takes source byte 5 without its low 2 bits, and the top 2 bits of source byte
			// 4 fill those 2 bits.
			Result[7] = (byte)((ResponseFlag[5] & ~0x03) | (ResponseFlag[4] >> 6));

			FindBaseMember(ResponseFlag, 6, Result);
			GetShortName(ResponseFlag, 8, Result);

			return Result;
		}

		byte[] PrintMagnitude(byte[] MyselfConst, bool RefundAmount)
		{
			// With RefundAmount (the 0x31 form), 4 header bytes are copied and the value 8 is
			// written at offset 4. Otherwise 6 bytes are copied. The remaining source bytes land
			// at offset 14 in both cases. For example, a 10-byte 0x31 body gives 20 bytes, with
			// source bytes 4 to 9 at offsets 14 to 19.
			int Extra = RefundAmount ? 0 : 2;
			byte[] Result = new byte[MyselfConst.Length + 10 - Extra];
			Array.Copy(MyselfConst, 0, Result, 0, 4 + Extra);

			if (RefundAmount) AXmlContainer.SimpleFieldGet(Result, 4, 8);
			Array.Copy(MyselfConst, 4 + Extra, Result, 14, MyselfConst.Length - (4 + Extra));

			// Bit 0 of the value at offset 2 chooses 700 or 400 for offset 6, and bit 2 sets byte
			// 10 to 1.
			int Flag = AXmlContainer.EndOfLine4(MyselfConst, 2);
			if ((Flag & 1) != 0) AXmlContainer.SimpleFieldGet(Result, 6, 700);
			else AXmlContainer.SimpleFieldGet(Result, 6, 400);

			if ((Flag & (1 << 2)) != 0) Result[10] = (byte)1;

			return Result;
		}

		byte[] AsImage(byte[] CommandRunner)
		{
			byte[] Result = new byte[4];
			AXmlContainer.SimpleFieldGet(Result, 2, AXmlContainer.EndOfLine4(CommandRunner, 0) & 32767);
			return Result;
		}

		byte[] CanReadOptions(byte[] ByExpressions)
		{
			// Each 2-byte source entry after the first 2 bytes becomes a 6-byte entry, followed by
			// the value 255. For example, a 6-byte body gives Count 2 and a 14-byte result.
			int Count = (ByExpressions.Length - 2) / 2;
			byte[] Result = new byte[2 + 6 * Count];

			AXmlContainer.SimpleFieldGet(Result, 0, Count);
			for (int i = 0; i < Count; i++)
			{
				AXmlContainer.SimpleFieldGet(Result, 2 + i * 6, AXmlContainer.EndOfLine4(ByExpressions, 2 + i * 2));
				AXmlContainer.SimpleFieldGet(Result, 6 + i * 6, 255);
			}

			return Result;
		}

		void GetAllModules(ref byte[] CompletionText)
		{
			// Sets bit 0x02 of the value at offset 8 and leaves its other bits as they were.
			AXmlContainer.SimpleFieldGet(CompletionText, 8, AXmlContainer.EndOfLine4(CompletionText, 8) | 0x02);
		}

		internal ValueConverter EatWhitespace()
		{
			ValueConverter First = null;
			ValueConverter ThisRec = null;

			do
			{
				int Id = InsertLock.PostComments;

				byte[] UseRegexText = new byte[InsertLock.FamilyName];
				GetStreamQueue(MergedMap, UseRegexText, 0, UseRegexText.Length);

				if (Logout.LastCheckin != null && Id != 0x0809 && Id != 0xE1) UseRegexText = Logout.LastCheckin.GetKeyMapping(UseRegexText, MergedMap.Position - UseRegexText.Length, 0, UseRegexText.Length, UseRegexText.Length);

				ValueConverter Record = new ValueConverter(Id, UseRegexText, null);
				if (First == null)
				{
					First =Record;
					ThisRec = Record;
				}
				else
				{
					ThisRec.LanguageParse(Record);
					ThisRec = Record;
				}

				if (!CreateOne(InsertLock.PropertyA))
				{
					GetStreamQueue(MergedMap, InsertLock.UseRegex, 0, InsertLock.PropertyA);
				}
				else
				{
					InsertLock.PostComments = 0x0A;
					InsertLock.FamilyName = 0;
				}
			} while (InsertLock.PostComments == 0x3C || InsertLock.PostComments == 0x812 || InsertLock.PostComments == 0x875 || InsertLock.PostComments == 0x87F || InsertLock.PostComments == 0x43C || InsertLock.PostComments == 0x89F);

			return First;
		}

		string LoadFullName (bool Models, byte[] ErrorMessages, int EditMode, Encoding EndPointIndex)
		{
			return ScreenFunction.BindProperty(Models, ErrorMessages, EditMode, EndPointIndex);
		}

		QueriesSample BuildDatabase(byte[] InlineCssFiles)
		{
			// Reads three consecutive values at offsets 0, 2 and 4.
			return new QueriesSample(false){LocalVarToken = AXmlContainer.EndOfLine4(InlineCssFiles, 0), LogWriteError = AXmlContainer.EndOfLine4(InlineCssFiles, sizeof(ushort)), TargetNames = AXmlContainer.EndOfLine4(InlineCssFiles, 2 * sizeof(ushort))};
		}
		
		QueriesSample DoExecuteAsGet(byte[] OpenCount)
		{
			QueriesSample Result = new QueriesSample(false);
			// The first five body bytes are treated as flags and combined by AuthCodePrompt. Two
			// values follow at offsets 5 and 7.
			Result.LocalVarToken = AXmlContainer.AuthCodePrompt(OpenCount[0] != 0, OpenCount[1] != 0, OpenCount[2] != 0, OpenCount[3] != 0, OpenCount[4] != 0);
			Result.LogWriteError = AXmlContainer.EndOfLine4(OpenCount, 5);
			Result.TargetNames = AXmlContainer.EndOfLine4(OpenCount, 7);
			return Result;
		}

		byte[] TestLinqWhere(byte[] Venues)
		{
			byte[] Result = new byte[16];

			// Copies bytes 0 to 6, sets bit 0x08 in byte 6, then copies bytes 8 to 15. Byte 7 of
			// the result stays 0.
			Array.Copy(Venues, Result, 7);
			Result[6] |= 0x08;
			Array.Copy(Venues, 8, Result, 8, 8);

			return Result;
		}

		byte[] AddAfterStart(byte[] ClosingBracket)
		{
			byte[] Result = new byte[16];

			// Copies bytes 0 to 6. A non-zero source byte 7 becomes bit 0x04 of byte 6, and 4
			// bytes from offset 8 follow. Bytes 12 to 15 stay 0.
			Array.Copy(ClosingBracket, Result, 7);

			if (ClosingBracket[7] != 0) Result[6] |= 0x04;

			Array.Copy(ClosingBracket, 8, Result, 8, sizeof(ushort) * 2);

			return Result;
		}

		StateMachine ToGdkPoint(int EolMarker, byte[] MaxLines)
		{
			int Opts = 0;
			// Source bit 0x02 sets option 0x08, and also option 0x02 when byte 1 is 1. Source bit
			// 0x04 sets option 0x10. The shortcut character from byte 2 is kept only in the
			// 0x02-without-byte-1 case.
			bool IsFunc = (MaxLines[0] & 0x02) != 0;
			bool IsCE = MaxLines[1] == 1;
			if (IsFunc)
			{
				Opts |= 0x08;
				if (IsCE) Opts |= 0x02;
			}

			if ((MaxLines[0] & 0x04) != 0) Opts |= 0x10;

			string ShortcutKey = null;
			if (MaxLines[2] != 0 & IsFunc && !IsCE) ShortcutKey = Convert.ToString((char)MaxLines[2], CultureInfo.InvariantCulture);

			int ChLen = 0;
			string Menu = null;
			// Byte 3 is the name length in characters, and the name starts at offset 5. ChLen then
			// locates the expression, whose length is byte 4.
			if (MaxLines[3] > 0) Menu = ScreenFunction.ConvertInvoke(false, MaxLines, 5, MaxLines[3], Chain1);
			ChLen += MaxLines[3];

			// A listed name is replaced by a single control character and adds option 0x20. For
			// example, "Print_Area" becomes char 6, and StartAt becomes 0.
			if (GetChar(ref Menu)) Opts |= 0x20;

			BookSearchItem Token;
			// A body that ends at the name gives an empty token instead of a converted expression.
			if (5 + ChLen >= MaxLines.Length) Token = new BookSearchItem(null);
			else
			{
				bool Try;
				bool IsSingleNumber;
				// The expression is rebuilt with a 2-byte header holding its converted length,
				// which ValidateIndex reads back from offset 0.
				byte[] NewWhere = RemoveHead(MaxLines, 5 + ChLen, MaxLines[4], 2, 0, Chain1, 2, true);
				Token = VNodeInfo.ValidateIndex(RetReg, -1, -1, NewWhere, 2, AXmlContainer.EndOfLine4(NewWhere, 0), true, LineOffset, out Try, out IsSingleNumber);
			}

			int StartAt = WhatIWantToDo(Opts) ? 0 : -1;

			string Label = null;
			string OffText = null;
			string ResourceScope = null;
			string SignatureCheck = null;

			return new StateMachine(EolMarker, Token, Opts, Menu, ShortcutKey, StartAt, Label, OffText, ResourceScope, SignatureCheck, null);
		}

		/// <summary>
		/// Maps each listed name to the one-character string for its position, 0 to 9, and returns
		/// true. Any other name, including null, is left unchanged and returns false.
		/// </summary>
		bool GetChar(ref string NavigateUri)
		{
			switch (NavigateUri)
			{
				case "Consolidate_Area":
					NavigateUri = ((char)0).ToString();
					return true;
				case "Auto_Open":
					NavigateUri = ((char)1).ToString();
					return true;
				case "Auto_Close":
					NavigateUri = ((char)2).ToString();
					return true;
				case "Extract":
					NavigateUri = ((char)3).ToString();
					return true;
				case "Database":
					NavigateUri = ((char)4).ToString();
					return true;
				case "Criteria":
					NavigateUri = ((char)5).ToString();
					return true;
				case "Print_Area":
					NavigateUri = ((char)6).ToString();
					return true;
				case "Print_Titles":
					NavigateUri = ((char)7).ToString();
					return true;
				case "Recorder":
					NavigateUri = ((char)8).ToString();
					return true;
				case "Data_Form":
					NavigateUri = ((char)9).ToString();
					return true;
				default:
					return false;
			}
		}

		StateMachine UpdateAll(int HasAutoIncPK, byte[] ParamTypes)
		{
			// Unlike ToGdkPoint, options come straight from byte 0 and names are not mapped
			// through GetChar. Option 0x20 therefore comes only from the source flags.
			int Opts = ParamTypes[0];

			string ShortcutKey = null;
			if (ParamTypes[2] != 0) ShortcutKey = Convert.ToString((char)ParamTypes[2], CultureInfo.InvariantCulture);

			int ChLen = 0;
			string Menu = null;
			// The name starts at offset 6, and the expression length is the value at offset 4.
			if (ParamTypes[3] > 0) Menu = ScreenFunction.ConvertInvoke(false, ParamTypes, 6, ParamTypes[3], Chain1);
			ChLen += ParamTypes[3];

			BookSearchItem Token;
			if (6 + ChLen >= ParamTypes.Length) Token = new BookSearchItem(null);
			else
			{
				bool Try;
				bool IsSingleNumber;
				byte[] NewWhere = RemoveHead(ParamTypes, 6 + ChLen, AXmlContainer.EndOfLine4(ParamTypes, 4), 2, 0, Chain1, ColumnBlob, true);
				Token = VNodeInfo.ValidateIndex(RetReg, -1, -1, NewWhere, 2, AXmlContainer.EndOfLine4(NewWhere, 0), true, LineOffset, out Try, out IsSingleNumber);
			}

			int StartAt = WhatIWantToDo(Opts) ? 0 : -1;

			string Label = null;
			string OffText = null;
			string ResourceScope = null;
			string SignatureCheck = null;

			return new StateMachine(HasAutoIncPK, Token, Opts, Menu, ShortcutKey, StartAt, Label, OffText, ResourceScope, SignatureCheck, null);
		}

		bool WhatIWantToDo(int ShowEmailIndex)
		{
			// Option bit 0x20 decides whether StartAt is 0 or -1.
			return (ShowEmailIndex & 0x20) != 0;
		}

		byte[] ScanAssembly(byte[] AtTime, int AddressLine1, Encoding MultipleEntry)
		{
			// The expression length is byte AddressLine1 and the expression follows it. The first
			// 6 source bytes and bytes 7 to 15 fill the 15-byte prefix, which leaves out source
			// byte 6.
			byte[] Rgce = RemoveHead(AtTime, AddressLine1 + 1, AtTime[AddressLine1], 22, 20, MultipleEntry, 2, false);

			Array.Copy(AtTime, Rgce, 6);
			Array.Copy(AtTime, 7, Rgce, 6, 9);

			return Rgce;
		}

		byte[] ReadMethod (byte[] RequiresSSL, int Sensors, Encoding ReadWriteProp, int AllDay)
		{
			// The expression length is the value at offset Sensors, and the expression starts 2
			// bytes later. The first 16 source bytes are copied unchanged over the prefix.
			byte[] Rgce = RemoveHead(RequiresSSL, Sensors + 2, AXmlContainer.EndOfLine4(RequiresSSL, Sensors), 22, 20, ReadWriteProp, AllDay, false);

			Array.Copy(RequiresSSL , Rgce, 16);

			return Rgce;
		}

		byte[] OnResumed(byte[] CacheKey, int ShowSelection, Encoding PositionMode)
		{
			// The expression length is byte ShowSelection. Only the first 7 bytes of the 14-byte
			// prefix are copied, and the rest stays zero apart from the length at offset 12.
			byte[] Rgce = RemoveHead(CacheKey, ShowSelection + 1, CacheKey[ShowSelection], 14, 12, PositionMode, 2, false);

			Array.Copy(CacheKey, Rgce, 7); 

			return Rgce;
		}

		byte[] GetPart(byte[] Protection, int IsBsonSymbol, Encoding InitialCatalog, int VimBufferData)
		{
			// The expression length is the value at offset IsBsonSymbol. The first 8 bytes of the
			// 14-byte prefix are copied.
			byte[] Rgce = RemoveHead(Protection, IsBsonSymbol + 2, AXmlContainer.EndOfLine4(Protection, IsBsonSymbol), 14, 12, InitialCatalog, VimBufferData, false);

			Array.Copy(Protection, Rgce, 8);
			
			return Rgce;
		}

		byte[] RemoveHead(byte[] IsAtSafePoint, int DummyProp, int SelectColumns, int ByStream, int EncodedName, Encoding CurrentPage, int IListProperty, bool AssemblyId)
		{
			LeafVFuncTab Rgce = new LeafVFuncTab();


			// Converts source bytes [DummyProp, DummyProp + SelectColumns) with the current
			// encoding and name lists.
			Rgce.TranslateAny(IsAtSafePoint, DummyProp, DummyProp + SelectColumns, FermionTerms, StateField, UIConstants.FakeDnsIpsEnv, CurrentPage, IListProperty, AssemblyId);

			int extraByteCount = Rgce.PlaParent;
			// Leaves ByStream zero bytes at the front for the caller's fixed fields. The converted
			// bytes follow, and their count minus WriteCount2 is written at offset EncodedName.
			byte[] Result = new byte[ByStream + extraByteCount];
			Rgce.MemberLookup(Result, ByStream);

			int cce = extraByteCount - Rgce.WriteCount2;

			AXmlContainer.SimpleFieldGet(Result, EncodedName, cce);
			return Result;
		}


		byte[] StartCRAWorker(byte[] ImageLoader)
		{
			// Removes byte 6. For example, a 9-byte body becomes bytes 0 to 5 followed by bytes 7
			// and 8.
			byte[] Result = new byte[ImageLoader.Length - 1];
			Array.Copy(ImageLoader, 0, Result, 0, 6);
			Array.Copy(ImageLoader, 7, Result, 6, ImageLoader.Length - 7);
			return Result;
		}

		void GetSingleton(TFChunkManager DoubleN, byte[] Probability)
		{
			// Does nothing without a TFChunkManager, as when BoolBasic reads a record.
			if (DoubleN == null) return;
			DoubleN.IconMargin = AXmlContainer.EndOfLine4(Probability, 2); 
			DoubleN.CommitCountEnv = AXmlContainer.EndOfLine4(Probability, 4) ; 
			if (DateTimeRange != null) DoubleN.CommitCountEnv = DateTimeRange.OnValueChanged(DoubleN.CommitCountEnv);
		}

		void SaveStreamHead(TFChunkManager EffectData, byte[] Concierge)
		{
			if (EffectData == null) return;

			EffectData.IconMargin = AXmlContainer.EndOfLine4(Concierge, 2); 

			// The low 6 bits give the value, offset by 2. When the field is 63 and a 0x44 record
			// supplied CFileName, CFileName + 2 is used instead. For example, 0x45 gives 5 + 2 =
			// 7.
			int Ishared = Concierge[4] & 0x3F;
			if (CFileName > 0 && Ishared == 63)
			{
				EffectData.CommitCountEnv = CFileName + 2; 
			} 
			else 
			{
				EffectData.CommitCountEnv = Ishared + 2; 
			}

			if (DateTimeRange != null) EffectData.CommitCountEnv = DateTimeRange.OnValueChanged(EffectData.CommitCountEnv);

		}

		void TestAsDouble(byte[] BlogDate)
		{
			if (SqlInsertLock) return; //Use Default whatever codepage the operator tell us. 
			// Maps the code page value to an encoding. 1200 selects Encoding.Unicode, 32768 and
			// 32769 are sent as 10000 and 1252, and 367 selects ScopedCulture.TableName. Any other
			// value goes to ScopedCulture.WriteElements as it is.
			int Enum = AXmlContainer.EndOfLine4(BlogDate, 0);
			switch (Enum)
			{
				case 1200:
					Chain1 = Encoding.Unicode;
					break;

				case 367:
					Chain1 = ScopedCulture.TableName;
					break;

				case 32768:
					Chain1 = ScopedCulture.WriteElements(10000);
					break;

				case 32769:
					Chain1 = ScopedCulture.WriteElements(1252);
					break;

				default:
					Chain1 = ScopedCulture.WriteElements(Enum);
					break;
			}
		}
		
	}
}
