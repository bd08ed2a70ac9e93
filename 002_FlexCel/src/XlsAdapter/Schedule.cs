/*
 * Reads and writes one binary conditional-format rule record. On the read side, CountInCommon
 * decodes the fixed bytes 20 to 25 of the inherited CommentRegEx array into a HeartbeatInfo rule.
 * It then hands a shared tokenPos cursor to PopBack, which reads the optional extension into the
 * googleGraph style picked by StatCount, and to AssertType, which decodes the 16-byte parameter
 * block. On the write side, FormatLocation sizes and fills a new array in the same layout.
 * GetDefaultWeb, GetArgument and WriteValue build the extension, while CreateInstance and NewAlpha
 * produce the type byte and parameters that AssertType reads back.
 */
using System;
using FlexCel.Core;
using System.Drawing;

#pragma warning disable 1591 // XML Documentation

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The header properties read fixed offsets through the base helpers ToEntry and ProcessType.
	/// CountInCommon indexes the inherited CommentRegEx bytes directly.
	/// </summary>
	internal class Schedule: BsonException
	{
		/// <summary>
		/// Forwards all three arguments to the base constructor and keeps no state of its own.
		/// </summary>
		public Schedule(int int32, byte[] abyte, MongoGridFS mongoGridFS):base(int32, abyte, mongoGridFS)
		{
		}

		public int LearnMoreLink
		{
			get
			{
				return ToEntry(16);
			}
		}

		public bool Orderings
		{
			get
			{
				return ProcessType(12)!=0;
			}
		}

		/// <summary>
		/// Returns -1 whenever the flag read at offset 12 is nonzero, so the value at offset 18 is
		/// only read while that flag is zero. Callers see -1 as a distinct result, not a stored
		/// value.
		/// </summary>
		public int NumberOfYields
		{
			get
			{
				if (Orderings) return -1;
				return ToEntry(18);
			}
		}

		#region BOF
		/// <summary>
		/// Fills isoBMediaHandler in place from the layout that FormatLocation writes: the
		/// comparison byte at 20, the type byte at 21, a 2-byte value at 22, flags at 24 and the
		/// extension marker at 25. googleGraph and obj are only used when the extension is present.
		/// </summary>
		internal void CountInCommon(HeartbeatInfo isoBMediaHandler, GoogleGraph googleGraph, AcmeResponse obj)
		{
			isoBMediaHandler.InvalidAmount=(TConditionType)CommentRegEx[20];
			ArraySeq_int CondFormatType=(ArraySeq_int)CommentRegEx[21];
			isoBMediaHandler.KeyStore=ToEntry(22);
			// Bit 0x2 is the same flag bit that FormatLocation sets from FoundIssues, so the value
			// survives a write and read.
			isoBMediaHandler.FoundIssues=(CommentRegEx[24] & 0x2)!=0;
			bool hasFormulaOrkey=CommentRegEx[25]==1;
			// Offset 26 is the first byte after the fixed fields. PopBack moves the cursor past
			// the extension block when one is present.
			int tokenPos=26;
			if (hasFormulaOrkey)
			{
			    PopBack(obj, CommentRegEx, isoBMediaHandler, ref tokenPos, googleGraph); 
			}
			// The byte at the cursor holds the parameter block size. Only a size of 16, which
			// FormatLocation always writes, gets decoded, starting one byte later; any other size
			// leaves MapSize and the parameter fields as they were.
			if (CommentRegEx[tokenPos]==16) AssertType(CommentRegEx, isoBMediaHandler, CondFormatType, tokenPos+1);
			tokenPos+=CommentRegEx[tokenPos];
		}

		/// <summary>
		/// The extension starts with a 4-byte length and is followed by that many body bytes. A
		/// zero length consumes 6 bytes in total, which matches the 6-byte placeholder GetArgument
		/// leaves. Example: tokenPos 26 with length 40 gives body bytes 30 to 69, and the cursor
		/// ends at 70.
		/// </summary>
		public static void PopBack(AcmeResponse obj, byte[] record, HeartbeatInfo isoBMediaHandler, ref int tokenPos, GoogleGraph googleGraph)
		{
			int length=TableHeap.ResponseRead(record, tokenPos);
			tokenPos+=4;
			if (length==0)
			{
				tokenPos+=2;
				return; 
			}

			int limit=tokenPos+length;

			// The body is only parsed when StatCount indexes an existing googleGraph entry.
			// Otherwise it is skipped unread.
			if (isoBMediaHandler.StatCount>=0 && isoBMediaHandler.StatCount< googleGraph.InvalidScheme)
			{
				DefaultModel df=googleGraph[isoBMediaHandler.StatCount];
				IndentType.IsFromAssembly(obj, record, ref tokenPos, df);

				if (tokenPos<limit)
				{
					ReadSColorScaleRule(record, ref tokenPos, df);
				}
			}
			// The cursor always jumps to limit, whatever the readers consumed, so unread or
			// unknown bytes cannot shift the parameter block that follows.
			tokenPos=limit;
		}

		private static void ReadSColorScaleRule(byte[] record, ref int tokenPos, DefaultModel defaultModel)
		{
			tokenPos+=6; //skip instruction and colorscalerule header.
			// A 2-byte instruction count follows the skipped header, and each instruction is read
			// in turn by ReadInstruction.
			int count=TableHeap.ResponseRead(record, tokenPos);
			tokenPos+=2;

			for (int i=0; i<count; i++)
			{
				ReadInstruction(record, ref tokenPos, defaultModel);
			}
		}

		/// <summary>
		/// Each instruction has a 2-byte id and a 2-byte length, and the length counts those 4
		/// header bytes. Example: length 12 means 8 payload bytes, so the cursor ends 12 bytes
		/// after where it started.
		/// </summary>
		private static void ReadInstruction(byte[] record, ref int tokenPos, DefaultModel defaultModel)
		{
			int instruction=TableHeap.ResponseRead(record, tokenPos);
			tokenPos+=2;
			int length=TableHeap.ResponseRead(record, tokenPos);
			tokenPos+=2;

			// Ids not listed here change nothing, and the final advance still skips their payload.
			switch (instruction)
			{
				// Instructions 4 and 5 always write into ResponseBytes. Instructions 7 to 11 and
				// 13 to 14 only take effect when Picture or LoggingName exists; otherwise their
				// payload is just skipped.
				case 4:
					defaultModel.ResponseBytes.FgColor=TExcelColor.GetDecimal(record, 
						tokenPos, //Type
						tokenPos+2, //Index
						tokenPos+4, //RItem.Rgb
						tokenPos+4, //Tint
						true, -1);
					break;

				case 5:
					defaultModel.ResponseBytes.BgColor=TExcelColor.GetDecimal(record, 
						tokenPos, //Type
						tokenPos+2, //Index
						tokenPos+4, //RItem.Rgb
						tokenPos+4, //Tint
						true, -1);
					break;

				case 6:
					defaultModel.ResponseBytes.Gradient=RgbColor.CheckNotNull(record, tokenPos);
					break;

				case 7:
					if (defaultModel.Picture!=null)
					{
						defaultModel.Picture.Top.Color=TExcelColor.GetDecimal(record,
							tokenPos, //Type
							tokenPos+2, //Index
							tokenPos+4, //RItem.Rgb
							tokenPos+4, //Tint
							true, -1);
					}
					break;

				case 8:
					if (defaultModel.Picture!=null)
					{
						defaultModel.Picture.Bottom.Color=TExcelColor.GetDecimal(record,
							tokenPos, //Type
							tokenPos+2, //Index
							tokenPos+4, //RItem.Rgb
							tokenPos+4, //Tint
							true, -1);
					}
					break;

				case 9:
					if (defaultModel.Picture!=null)
					{
						defaultModel.Picture.Left.Color=TExcelColor.GetDecimal(record, 
							tokenPos, //Type
							tokenPos+2, //Index
							tokenPos+4, //RItem.Rgb
							tokenPos+4, //Tint
							true, -1);
					}
					break;

				case 10:
					if (defaultModel.Picture!=null)
					{
						defaultModel.Picture.Right.Color=TExcelColor.GetDecimal(record,
							tokenPos, //Type
							tokenPos+2, //Index
							tokenPos+4, //RItem.Rgb
							tokenPos+4, //Tint
							true, -1);
					}
					break;

				case 11:
					if (defaultModel.Picture!=null)
					{
						defaultModel.Picture.Diagonal.Color=TExcelColor.GetDecimal(record,
							tokenPos, //Type
							tokenPos+2, //Index
							tokenPos+4, //RItem.Rgb
							tokenPos+4, //Tint
							true, -1);
					}
					break;

				case 13:
					if (defaultModel.LoggingName!=null)
					{
						defaultModel.LoggingName.Color=TExcelColor.GetDecimal(record, 
							tokenPos, //Type
							tokenPos+2, //Index
							tokenPos+4, //RItem.Rgb
							tokenPos+4, //tint
							true, -1);
					}
					break;

				case 14:
					if (defaultModel.LoggingName!=null)
					{
						defaultModel.LoggingName.Scheme=(TFontScheme)TableHeap.ResponseRead(record, tokenPos);
					}
					break;
				case 15:
					// Values outside 0 to 250 are ignored, so RouteInvoker keeps its previous
					// value.
					int alpha=TableHeap.ResponseRead(record, tokenPos);
					if (alpha>=0 && alpha <=250) 
					{
						defaultModel.AbStreams.RouteInvoker= (byte)alpha;
					}
					break;
			}
			// The 4 header bytes were already consumed above, so only the rest of the declared
			// length is added here.
			tokenPos+=length-4;
		}

		/// <summary>
		/// Sets MapSize from the type byte. tokenPos points to the first byte of the 16-byte
		/// parameter block. This switch is the inverse of CreateInstance. Types not listed, such as
		/// Query or SawLeadingZero, leave MapSize unchanged.
		/// </summary>
		public static void AssertType(byte[] data, HeartbeatInfo isoBMediaHandler, ArraySeq_int CondFormatType, int  tokenPos)
		{
			switch (CondFormatType)
			{
				case ArraySeq_int.RetReg ://Need to convert them to global colorScales, then to local formats
					isoBMediaHandler.MapSize=TConditionalFormatKind.ColorScale;
					break;
				case ArraySeq_int.Sublocation:
					isoBMediaHandler.MapSize=TConditionalFormatKind.DataBar;
					break;
				case ArraySeq_int.TimeRemaining:
					isoBMediaHandler.MapSize=TConditionalFormatKind.IconSet;
					break;
				case ArraySeq_int.ToTime:
					isoBMediaHandler.MapSize=TConditionalFormatKind.TopN;
					// InXmlMode is true when bit 0 is clear, and NewAlpha sets bit 0 only when
					// InXmlMode is false, so the flag round-trips. A 2-byte value follows at the
					// next offset.
					isoBMediaHandler.InXmlMode=(data[tokenPos] & 0x1)==0;
					isoBMediaHandler.NewIdentity=(data[tokenPos] & 0x2)!=0;
					isoBMediaHandler.FtCreationTime=TableHeap.ResponseRead(data, tokenPos+1);
					break;
				case ArraySeq_int.PluginType:
					isoBMediaHandler.MapSize=TConditionalFormatKind.UniqueValues;
					// UniqueValues, the blank, error and time-period kinds drop Fileid and Payload
					// through ClearStdFormat. Any formula decoded earlier is therefore not kept on
					// the rule.
					ClearStdFormat(isoBMediaHandler);
					break;
				case ArraySeq_int.ModelParent:
					// For this type the kind is inferred from the shape of the formula by
					// AssertAlignment. When the shape does not match, MapSize is not set here.
					AssertAlignment(data, isoBMediaHandler, tokenPos);
					break;

				case ArraySeq_int.CodeSettings:
					isoBMediaHandler.MapSize=TConditionalFormatKind.ContainsBlanks; 
					ClearStdFormat(isoBMediaHandler);
					break;
				case ArraySeq_int.CursorId:
					ClearStdFormat(isoBMediaHandler);
					isoBMediaHandler.MapSize=TConditionalFormatKind.NotContainsBlanks; 
					break;

				case ArraySeq_int.TfPos:
					isoBMediaHandler.MapSize=TConditionalFormatKind.ContainsErrors;
					ClearStdFormat(isoBMediaHandler);
					break;
				case ArraySeq_int.RootProperty:
					isoBMediaHandler.MapSize=TConditionalFormatKind.NotContainsErrors;
					ClearStdFormat(isoBMediaHandler);
					break;

				// All ten time-period types become TimePeriod with a matching Parents value. The
				// pairing is the reverse of GetTEEFW, so each period written reads back as itself.
				case ArraySeq_int.BinaryNull:
					isoBMediaHandler.MapSize=TConditionalFormatKind.TimePeriod;
					isoBMediaHandler.Parents=TTimePeriod.Today;
					ClearStdFormat(isoBMediaHandler);
					break;
				case ArraySeq_int.PartialCopy:
					isoBMediaHandler.MapSize=TConditionalFormatKind.TimePeriod;
					isoBMediaHandler.Parents=TTimePeriod.Tomorrow;
					ClearStdFormat(isoBMediaHandler);
					break;
				case ArraySeq_int.EntitiesLock:
					isoBMediaHandler.MapSize=TConditionalFormatKind.TimePeriod;
					isoBMediaHandler.Parents=TTimePeriod.Yesterday;
					ClearStdFormat(isoBMediaHandler);
					break;
				case ArraySeq_int.OutputEncoding://this is confusing. Last7Days=Last 7 calendar days, not working days.
					isoBMediaHandler.MapSize=TConditionalFormatKind.TimePeriod;
					isoBMediaHandler.Parents=TTimePeriod.Last7Days;
					ClearStdFormat(isoBMediaHandler);
					break;
				case ArraySeq_int.NextItems:
					isoBMediaHandler.MapSize=TConditionalFormatKind.TimePeriod;
					isoBMediaHandler.Parents=TTimePeriod.LastMonth;
					ClearStdFormat(isoBMediaHandler);
					break;
				case ArraySeq_int.DotSym:
					isoBMediaHandler.MapSize=TConditionalFormatKind.TimePeriod;
					isoBMediaHandler.Parents=TTimePeriod.NextMonth;
					ClearStdFormat(isoBMediaHandler);
					break;
				case ArraySeq_int.AllValidators:
					isoBMediaHandler.MapSize=TConditionalFormatKind.TimePeriod;
					isoBMediaHandler.Parents=TTimePeriod.ThisWeek;
					ClearStdFormat(isoBMediaHandler);
					break;
				case ArraySeq_int.CurToken:
					isoBMediaHandler.MapSize=TConditionalFormatKind.TimePeriod;
					isoBMediaHandler.Parents=TTimePeriod.NextWeek;
					ClearStdFormat(isoBMediaHandler);
					break;
				case ArraySeq_int.TopHeight:
					isoBMediaHandler.MapSize=TConditionalFormatKind.TimePeriod;
					isoBMediaHandler.Parents=TTimePeriod.LastWeek;
					ClearStdFormat(isoBMediaHandler);
					break;
				case ArraySeq_int.Octoface:
					isoBMediaHandler.MapSize=TConditionalFormatKind.TimePeriod;
					isoBMediaHandler.Parents=TTimePeriod.ThisMonth;
					ClearStdFormat(isoBMediaHandler);
					break;


				// The four AboveAverage types are the four combinations of OldPosition and
				// BlobClient. CreateInstance picks the same type back from those two flags, and
				// Column is the 2-byte value at the start of the block.
				case ArraySeq_int.BeginButton:
					isoBMediaHandler.MapSize=TConditionalFormatKind.AboveAverage;
					isoBMediaHandler.OldPosition=false;
					isoBMediaHandler.BlobClient=false;
					isoBMediaHandler.Column=AppendSelector(data, tokenPos);
					break;

				case ArraySeq_int.Details:
					isoBMediaHandler.MapSize=TConditionalFormatKind.AboveAverage;
					isoBMediaHandler.OldPosition=false;
					isoBMediaHandler.BlobClient=true;
					isoBMediaHandler.Column=AppendSelector(data, tokenPos);
					break;

				// Unlike UniqueValues, this case keeps Fileid and Payload.
				case ArraySeq_int.Chain1:
					isoBMediaHandler.MapSize=TConditionalFormatKind.DuplicateValues;
					break;

				case ArraySeq_int.StateNoItems:
					isoBMediaHandler.MapSize=TConditionalFormatKind.AboveAverage;
					isoBMediaHandler.OldPosition=true;
					isoBMediaHandler.BlobClient=false;
					isoBMediaHandler.Column=AppendSelector(data, tokenPos);
					break;

				case ArraySeq_int.AvailablePorts:
					isoBMediaHandler.MapSize=TConditionalFormatKind.AboveAverage;
					isoBMediaHandler.OldPosition=true;
					isoBMediaHandler.BlobClient=true;
					isoBMediaHandler.Column=AppendSelector(data, tokenPos);
					break;
			}
		}

		/// <summary>
		/// Reads the 2-byte value at tokenPos through TableHeap.ResponseRead.
		/// </summary>
		private static int AppendSelector(byte[] data, int tokenPos)
		{
			return TableHeap.ResponseRead(data, tokenPos); 
		}


		private static void ClearStdFormat(HeartbeatInfo isoBMediaHandler)
		{
			isoBMediaHandler.Fileid=null;
			isoBMediaHandler.Payload=null;
		}

		/// <summary>
		/// Recognises four fixed shapes of the Fileid token list. The code byte at data[tokenPos]
		/// is 0 to 3, matching what NewAlpha writes. On a match it sets MapSize and replaces Fileid
		/// with a single-entry ReadAllEvents, which is the exact shape CreateInstance tests for. It
		/// returns false without changes on a null Fileid, an unknown code or a shape mismatch.
		/// </summary>
		private static bool AssertAlignment(byte[] data, HeartbeatInfo isoBMediaHandler, int tokenPos)
		{
			if (isoBMediaHandler.Fileid==null) return false;

			switch (data[tokenPos])
			{
				case 0://Text (average - 1) as "dxfId=9 priority=1 type=containsText text=average"
					// Weight must equal the number of entries checked, and each entry's type or
					// StrictMode must appear in this exact order.
					if (isoBMediaHandler.Fileid.Weight!=5) return false;
					if (isoBMediaHandler.Fileid.ValidateIndex(0).StrictMode  != OperationType.ResponseCache) return false;
					if (!(isoBMediaHandler.Fileid.ValidateIndex(1) is LoggingRule)) return false;
					if (!(isoBMediaHandler.Fileid.ValidateIndex(2) is TagReader)) return false;
					if (!(isoBMediaHandler.Fileid.ValidateIndex(3) is FooValidator)) return false;
					if (!(isoBMediaHandler.Fileid.ValidateIndex(4) is Enable)) return false;

					isoBMediaHandler.MapSize=TConditionalFormatKind.ContainsText;
					isoBMediaHandler.Fileid=new ReadAllEvents(new Matcher[]{isoBMediaHandler.Fileid.ValidateIndex(0).ValidateBytes()});
					return true; //Here, we do not reset the Text of the original pattern, as Excel has no 'text' attribute in cfRule tag. 

				case 1://Text (average - 1) as "dxfId=3 priority=2 type=notContainsText text=Ave"
					if (isoBMediaHandler.Fileid.Weight!=4) return false;
					if (isoBMediaHandler.Fileid.ValidateIndex(0).StrictMode  != OperationType.ResponseCache) return false;
					if (!(isoBMediaHandler.Fileid.ValidateIndex(1) is LoggingRule)) return false;
					if (!(isoBMediaHandler.Fileid.ValidateIndex(2) is TagReader)) return false;
					if (!(isoBMediaHandler.Fileid.ValidateIndex(3) is FooValidator)) return false;

					isoBMediaHandler.MapSize=TConditionalFormatKind.NotContainsText;
					isoBMediaHandler.Fileid=new ReadAllEvents(new Matcher[]{isoBMediaHandler.Fileid.ValidateIndex(0).ValidateBytes()});
					return true; //Here, we do not reset the Text of the original pattern, as Excel has no 'text' attribute in cfRule tag. 

				case 2://Text (average - 1) as "dxfId=4 priority=2 type=beginsWith text=Ave"
					// BeginsWith and EndsWith differ only in the type of entry 3 (Country versus
					// EmbedLevel). Both keep entry 1, the ResponseCache item, rather than entry 0.
					if (isoBMediaHandler.Fileid.Weight!=6) return false;
					if (!(isoBMediaHandler.Fileid.ValidateIndex(0) is LoggingRule)) return false;
					if (isoBMediaHandler.Fileid.ValidateIndex(1).StrictMode  != OperationType.ResponseCache) return false;
					if (!(isoBMediaHandler.Fileid.ValidateIndex(2) is NestedClass)) return false;
					if (!(isoBMediaHandler.Fileid.ValidateIndex(3) is Country)) return false;
					if (isoBMediaHandler.Fileid.ValidateIndex(4).StrictMode  != OperationType.ResponseCache) return false;
					if (!(isoBMediaHandler.Fileid.ValidateIndex(5) is AdalConfig)) return false;

					isoBMediaHandler.MapSize=TConditionalFormatKind.BeginsWith;
					isoBMediaHandler.Fileid=new ReadAllEvents(new Matcher[]{isoBMediaHandler.Fileid.ValidateIndex(1).ValidateBytes()});
					return true; //Here, we do not reset the Text of the original pattern, as Excel has no 'text' attribute in cfRule tag.

				case 3://Text (average - 1) as "dxfId=5 priority=2 type=endsWith text=age"
					if (isoBMediaHandler.Fileid.Weight!=6) return false;
					if (!(isoBMediaHandler.Fileid.ValidateIndex(0) is LoggingRule)) return false;
					if (isoBMediaHandler.Fileid.ValidateIndex(1).StrictMode  != OperationType.ResponseCache) return false;
					if (!(isoBMediaHandler.Fileid.ValidateIndex(2) is NestedClass)) return false;
					if (!(isoBMediaHandler.Fileid.ValidateIndex(3) is EmbedLevel)) return false;
					if (isoBMediaHandler.Fileid.ValidateIndex(4).StrictMode  != OperationType.ResponseCache) return false;
					if (!(isoBMediaHandler.Fileid.ValidateIndex(5) is AdalConfig)) return false;

					isoBMediaHandler.MapSize=TConditionalFormatKind.EndsWith;
					isoBMediaHandler.Fileid=new ReadAllEvents(new Matcher[]{isoBMediaHandler.Fileid.ValidateIndex(1).ValidateBytes()});
					return true; //Here, we do not reset the Text of the original pattern, as Excel has no 'text' attribute in cfRule tag.
				default:
					return false;
			}
		}



		/// <summary>
		/// Builds the record and reports its size through length. A child-context record is only
		/// the 18-byte header. Otherwise the size is 43 plus the extension size len. Example: with
		/// no extension, 8+0+17+18 gives 43; with only hasRule and an empty WriteValue result, len
		/// becomes 14 and the record is 57 bytes.
		/// </summary>
		public static byte[] FormatLocation(IFlexCelPalette ieo, GoogleGraph googleGraph, HeartbeatInfo isoBMediaHandler, FakeReadIndex fakeReadIndex, bool afterSst, bool isChildContext, int ixal, int itab, out int length) 
		{
			length = 0;
			bool hasDfX14 = false;
			bool hasInX14 = false;
			bool hasRule = false;
			int len = 0;

			bool hasExtV9Rule = false;

			DefaultModel ps = null;
			if (!isChildContext)
			{
				// As in PopBack, a style is only used when StatCount is in range. Otherwise ps
				// stays null and no extension is written.
				if (isoBMediaHandler.StatCount >= 0 && isoBMediaHandler.StatCount < googleGraph.InvalidScheme)
				{
					ps = googleGraph[isoBMediaHandler.StatCount];
					hasDfX14 = ps.TheSecondChain != null && !ps.TheSecondChain.IsEmpty;
					hasInX14 = ps.Unreachable502 != null && !ps.Unreachable502.IsEmpty;
					hasRule = !ps.VersionElement.IsEmpty;
				}
				hasExtV9Rule = hasInX14 || hasDfX14 || hasRule;

				// The sizes 6+112, 8 and 4 are summed first, and GetDefaultWeb then adds the
				// framing and the measured WriteValue data.
				if (hasDfX14) len += 6 + 112; //112 is size of dfx14
				if (hasInX14) len += 8; 
				if (hasRule) len += 4;

				if (hasExtV9Rule) len = GetDefaultWeb(ps, len);

				length = 8 + len + 17;
			}
			length += 18;

			// length has already been set when null is returned here.
			if (afterSst) return null; //unsupported so far


			byte[] record = new byte[length];
			// Fixed values go at 0 and 2, fakeReadIndex writes from offset 4, the dependent flag
			// goes at 12 and ixal at 16. Only these fields make up a child record.
			TableHeap.ClassNameTest(record, 0, 2171);
			TableHeap.ClassNameTest(record, 2, 0x0001);
			fakeReadIndex.TestRollback(true, record, 4);
			record[12] = isChildContext ? (byte)1 : (byte)0; //fIsDependent 
			TableHeap.ClassNameTest(record, 16, ixal);
			if (isChildContext) return record;

			int tokenPos = 18;
			TableHeap.ClassNameTest(record, tokenPos, itab); tokenPos += 2; //itab
			// tokenPos += 1 is a separate statement, so the comparison byte at 20 is always
			// reserved. It is only filled for CellIs and otherwise stays 0.
			if (isoBMediaHandler.MapSize==TConditionalFormatKind.CellIs) record[tokenPos] = (byte)isoBMediaHandler.InvalidAmount; tokenPos += 1;
			// ct is also passed to NewAlpha, because the text-rule codes there are only written
			// for one type.
			ArraySeq_int ct = CreateInstance(isoBMediaHandler);
			record[tokenPos] = (byte)ct; tokenPos += 1;
			TableHeap.ClassNameTest(record, tokenPos, isoBMediaHandler.KeyStore); tokenPos += 2; //pOper

			byte flagX14Extensions = 0;
			// CountInCommon reads this bit back as FoundIssues. BlobTraffic() returning true
			// suppresses it.
			if (isoBMediaHandler.FoundIssues && !isoBMediaHandler.BlobTraffic())
			{
				flagX14Extensions |= 2;
			}
			record[tokenPos] = (byte)(0x1 | flagX14Extensions); // fStopIfTrue + flags above
			tokenPos += 1;

			// Byte 25 is the marker CountInCommon compares with 1 before calling PopBack.
			record[tokenPos] = hasExtV9Rule ? (byte)1 : (byte)0;
			tokenPos += 1;

			if (hasExtV9Rule) tokenPos = GetArgument(ieo, ps, afterSst, hasDfX14, hasInX14, hasRule, len, record, tokenPos);

			// This is the parameter block size. CountInCommon only decodes parameters when this
			// byte equals 16.
			record[tokenPos]=16; //Same as Excel
			tokenPos++;


			// NewAlpha fills the 16 bytes after the size byte, and after this advance tokenPos
			// equals length.
			NewAlpha(isoBMediaHandler, ct, record, tokenPos);
			tokenPos += 16;

			return record;
		}

		/// <summary>
		/// Returns the full extension size. WriteValue with a null record measures the style data
		/// without writing. With no data and a zero size the result is 6, which GetArgument leaves
		/// as a placeholder; otherwise 10 plus the measured bytes are added. Example: 4 in with 0
		/// measured returns 14.
		/// </summary>
		public static int GetDefaultWeb(DefaultModel ps, int smtpPort)
		{
			int frtLength = 0;

			if (ps != null)
			{
				frtLength = WriteValue(null, 0, ps);
			}

			if (frtLength == 0 && smtpPort == 0)
			{
				smtpPort = 6; //Just to leave room for instructions and format ext record.
			}
			else
			{
				smtpPort += 10 + frtLength; //Instruction, format ext record and crtmlFrt.
			}
			return smtpPort;
		}

		/// <summary>
		/// When len exceeds 6, this writes a 4-byte body length of len minus 4, then the IndentType
		/// data, then the WriteValue bytes. With len of 6 or less it leaves 6 zero bytes, which
		/// PopBack reads as a zero length. The return value is the advanced cursor.
		/// </summary>
		public static int GetArgument(IFlexCelPalette ieo, DefaultModel ps, bool afterSst, bool hasDfX14, bool hasInX14, bool hasRule, int len, byte[] record, int tokenPos)
		{
			if (len > 6)
			{
				TableHeap.WriteFatHeader(record, tokenPos, len - 4);
				tokenPos += 4;

				tokenPos = IndentType.OnMouseMove(ieo, ps, afterSst, hasDfX14, hasInX14, hasRule, record, tokenPos);

				tokenPos += WriteValue(record, tokenPos, ps);
			}
			else
			{
				tokenPos += 6;
			}
			return tokenPos;
		}

		/// <summary>
		/// With a null record this only measures through SpecialPath.HashPassword and returns 0 or
		/// maxLen minus 12. Otherwise it serialises through a RepeatStyle buffer and copies the
		/// result into the record.
		/// </summary>
		public static int WriteValue(byte[] record, int recordSize, DefaultModel ps)
		{
			bool dfStop = ps.TheSecondChain != null && ps.TheSecondChain.Color;
			bool dfStop2 = ps.TheSecondChain != null && ps.TheSecondChain.Scheme;
			TExcelColor dfWhichFont = ps.LoggingName == null ? TExcelColor.Automatic : ps.LoggingName.Color;
			TFontScheme dfSchWhichFont = ps.LoggingName == null ? TFontScheme.None : ps.LoggingName.Scheme;

			if (record == null)
			{
				int dataLength;
				int maxLen = SpecialPath.HashPassword(ps.ResponseBytes, ps.Picture, dfWhichFont, dfSchWhichFont, ps.AbStreams.RouteInvoker, ps.VersionElement, ps.Unreachable502, dfStop, dfStop2, ps.WindowInput.RetryAfter, out dataLength);

				if (maxLen == 0) return 0;
				return maxLen - 12;
			}

			using (RepeatStyle sb = new RepeatStyle())
			{
				SpecialPath.CreateChannel(0xFFFF, sb, ps.ResponseBytes, ps.Picture, dfWhichFont, dfSchWhichFont, ps.AbStreams.RouteInvoker, false, ps.VersionElement, ps.Unreachable502, dfStop, dfStop2, ps.WindowInput.RetryAfter);
				if (sb.EventHubName == 0)
					return 0;

				// The data is copied starting two bytes after recordSize, and the returned count
				// includes those two bytes. This method itself writes nothing into them.
				sb.GetProxy(record, recordSize + 2);
				return (int)sb.EventHubName + 2;
			}
		}


		/// <summary>
		/// Writes into the 16 zero-filled bytes that FormatLocation reserved, mirroring how
		/// AssertType reads them. Kinds in the empty group leave all 16 bytes at zero.
		/// </summary>
		public static void NewAlpha(HeartbeatInfo isoBMediaHandler, ArraySeq_int ct, byte[] record, int tokenPos)
		{
			switch (isoBMediaHandler.MapSize)
			{
				case TConditionalFormatKind.TopN:
					if (!isoBMediaHandler.InXmlMode) record[tokenPos] |= 1;
					if (isoBMediaHandler.NewIdentity) record[tokenPos] |= 2;
					TableHeap.ClassNameTest(record, tokenPos+1, isoBMediaHandler.FtCreationTime);
					break;
				case TConditionalFormatKind.ContainsText:
					// The text codes 0 to 3 match the cases in AssertAlignment. They are only
					// written when CreateInstance chose ModelParent; for Query the block stays
					// zero.
					if (ct == ArraySeq_int.ModelParent) record[tokenPos] = 0;
					break;
				case TConditionalFormatKind.NotContainsText:
					if (ct == ArraySeq_int.ModelParent) record[tokenPos] = 1;
					break;
				case TConditionalFormatKind.BeginsWith:
					if (ct == ArraySeq_int.ModelParent) record[tokenPos] = 2;
					break;
				case TConditionalFormatKind.EndsWith:
					if (ct == ArraySeq_int.ModelParent) record[tokenPos] = 3;
					break;
				case TConditionalFormatKind.TimePeriod:
					WriteRangeRel(isoBMediaHandler, record, tokenPos);
					break;
				case TConditionalFormatKind.UniqueValues:
				case TConditionalFormatKind.DuplicateValues:
				case TConditionalFormatKind.DataBar:
				case TConditionalFormatKind.ColorScale:
				case TConditionalFormatKind.IconSet:
				case TConditionalFormatKind.ContainsBlanks:
				case TConditionalFormatKind.NotContainsBlanks:
				case TConditionalFormatKind.ContainsErrors:
				case TConditionalFormatKind.NotContainsErrors:
					break;

				case TConditionalFormatKind.AboveAverage:
					TableHeap.ClassNameTest(record, tokenPos, isoBMediaHandler.Column);
					break;
			}
		}

		/// <summary>
		/// Period values not listed leave the byte at 0, which is the same code as Today.
		/// </summary>
		private static void WriteRangeRel(HeartbeatInfo isoBMediaHandler, byte[] record, int tokenPos)
		{
			switch (isoBMediaHandler.Parents)
			{
				case TTimePeriod.Today:
					record[tokenPos] = 0;
					break;
				case TTimePeriod.Yesterday:
					record[tokenPos] = 1;
					break;
				case TTimePeriod.Tomorrow:
					record[tokenPos] = 6;
					break;
				case TTimePeriod.Last7Days:
					record[tokenPos] = 2;
					break;
				case TTimePeriod.ThisMonth:
					record[tokenPos] = 9;
					break;
				case TTimePeriod.LastMonth:
					record[tokenPos] = 5;
					break;
				case TTimePeriod.NextMonth:
					record[tokenPos] = 8;
					break;
				case TTimePeriod.ThisWeek:
					record[tokenPos] = 3;
					break;
				case TTimePeriod.LastWeek:
					record[tokenPos] = 4;
					break;
				case TTimePeriod.NextWeek:
					record[tokenPos] = 7;
					break;
			}
		}


		/// <summary>
		/// Picks the type byte for a kind, as the inverse of AssertType. Kinds not listed fall
		/// through to the same type as CellIs.
		/// </summary>
		public static ArraySeq_int CreateInstance(HeartbeatInfo isoBMediaHandler)
		{
			switch (isoBMediaHandler.MapSize)
			{
				case TConditionalFormatKind.Expression:
					return ArraySeq_int.Query;
				case TConditionalFormatKind.CellIs:
					return ArraySeq_int.SawLeadingZero;
				case TConditionalFormatKind.ColorScale:
					return ArraySeq_int.RetReg;
				case TConditionalFormatKind.DataBar:
					return ArraySeq_int.Sublocation;
				case TConditionalFormatKind.IconSet:
					return ArraySeq_int.TimeRemaining;
				case TConditionalFormatKind.TopN:
					return ArraySeq_int.ToTime;
				case TConditionalFormatKind.UniqueValues:
					return ArraySeq_int.PluginType;
				case TConditionalFormatKind.DuplicateValues:
					return ArraySeq_int.Chain1;
				case TConditionalFormatKind.ContainsText:
				case TConditionalFormatKind.NotContainsText:
				case TConditionalFormatKind.BeginsWith:
				case TConditionalFormatKind.EndsWith:
					// A single ResponseCache entry is exactly the shape AssertAlignment leaves
					// behind, so a rule read that way writes back with ModelParent.
					if (isoBMediaHandler.Fileid.Weight==1 && isoBMediaHandler.Fileid.ValidateIndex(0).StrictMode == OperationType.ResponseCache)
					{
						return ArraySeq_int.ModelParent; //fExprX14 and one formula without stream, so it is exactly the Excel2007 equivalent to text rules.
					}
					return ArraySeq_int.Query;
				case TConditionalFormatKind.ContainsBlanks:
					return ArraySeq_int.CodeSettings;
				case TConditionalFormatKind.NotContainsBlanks:
					return ArraySeq_int.CursorId;
				case TConditionalFormatKind.ContainsErrors:
					return ArraySeq_int.TfPos;
				case TConditionalFormatKind.NotContainsErrors:
					return ArraySeq_int.RootProperty;
				case TConditionalFormatKind.TimePeriod:
					return GetTEEFW(isoBMediaHandler.Parents);

				case TConditionalFormatKind.AboveAverage:
					if (isoBMediaHandler.BlobClient)
					{
						if (isoBMediaHandler.OldPosition)
							return ArraySeq_int.AvailablePorts;
						else
							return ArraySeq_int.Details;
					}
					else
					{
						if (isoBMediaHandler.OldPosition)
							return ArraySeq_int.StateNoItems;
						else
							return ArraySeq_int.BeginButton;
					}
			}

			return ArraySeq_int.SawLeadingZero;
		}

		/// <summary>
		/// The codes pair with the time-period cases in AssertType. Unlisted periods map to the
		/// same type as Today, which agrees with WriteRangeRel writing 0 for them.
		/// </summary>
		private static ArraySeq_int GetTEEFW(TTimePeriod timePeriod)
		{
			switch(timePeriod)
			{
				case TTimePeriod.Today:
					return ArraySeq_int.BinaryNull;
				case TTimePeriod.Yesterday:
					return ArraySeq_int.EntitiesLock;
				case TTimePeriod.Tomorrow:
					return ArraySeq_int.PartialCopy;
				case TTimePeriod.Last7Days:
					return ArraySeq_int.OutputEncoding;
				case TTimePeriod.ThisMonth:
					return ArraySeq_int.Octoface;
				case TTimePeriod.LastMonth:
					return ArraySeq_int.NextItems;
				case TTimePeriod.NextMonth:
					return ArraySeq_int.DotSym;
				case TTimePeriod.ThisWeek:
					return ArraySeq_int.AllValidators;
				case TTimePeriod.LastWeek:
					return ArraySeq_int.TopHeight;
				case TTimePeriod.NextWeek :
					return ArraySeq_int.CurToken;
			}

			return ArraySeq_int.BinaryNull;
		}

		#endregion BOF
	}
}
