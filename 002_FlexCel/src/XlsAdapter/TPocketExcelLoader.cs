/*
 * Converts a Pocket Excel stream into the BIFF8 records the shared loader expects. Each Pocket
 * record is a one-byte type followed by fixed-length data. SearchMulti reads that type, looks up
 * the data length and the matching BIFF8 id, and stores both in Digest. SetMode then reads the
 * data, and SendRaw or EndRemoval rebuild it in BIFF8 layout before passing it to ConstantField.
 * Strings, names and formula bytes come after the fixed data and are read straight from the stream
 * while a record is converted, so the read order must match the file order. The layout chosen from
 * the first BOF version controls string width and several record lengths.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region Xls Handler
	/// <summary>
	/// Reads records one after another. Each handled record finishes by reading the next header, so
	/// Digest always describes the record that comes next.
	/// </summary>
	internal class TPocketExcelLoader: TRecordLoader
	{
		/// <summary>
		/// The record types of a Pocket Excel file, one byte each: the low byte of the id of the BIFF8
		/// record each one stands for (TestDeleteBy), whose data has a fixed length (TestSelectMany).
		/// </summary>
		internal enum TPocketRecordType
		{
			/// <summary>BLANK</summary>
			StateCounter = 0x01,
			/// <summary>NUMBER</summary>
			IsRolledBack = 0x03,
			/// <summary>LABEL</summary>
			NoSpec = 0x04,
			/// <summary>BOOLERR</summary>
			RawImports = 0x05,
			/// <summary>FORMULA</summary>
			NsSymbolPat = 0x06,
			/// <summary>STRING</summary>
			GetMore = 0x07,
			/// <summary>ROW</summary>
			ExcludeNancy = 0x08,
			/// <summary>BOF</summary>
			CurveB = 0x09,
			/// <summary>EOF</summary>
			Seekable = 0x0A,
			/// <summary>NAME</summary>
			Inspector = 0x18,
			/// <summary>SELECTION</summary>
			Oldest3 = 0x1D,
			/// <summary>FORMAT</summary>
			AuthFailed = 0x1E,
			/// <summary>DEFAULTROWHEIGHT</summary>
			MaxPosition = 0x25,
			/// <summary>FILEPASS</summary>
			SessionKey = 0x2F,
			/// <summary>FONT</summary>
			StandardValues = 0x31,
			/// <summary>WINDOW1</summary>
			FileKey = 0x3D,
			/// <summary>WINDOW2</summary>
			ExternalIpCmd = 0x3E,
			/// <summary>PANE</summary>
			AllWarnings = 0x41,
			/// <summary>CODEPAGE</summary>
			CheckStates = 0x42,
			/// <summary>DEFCOLWIDTH</summary>
			CoreQueues = 0x55,
			/// <summary>COLINFO</summary>
			VarianceMask = 0x7D,
			/// <summary>BOUNDSHEET</summary>
			IsExpression = 0x85,
			/// <summary>COUNTRY</summary>
			UserAboutMe = 0x8C,
			/// <summary>XF</summary>
			StreamAndCsv = 0xE0
		}

        #region Fields
        /// <summary>
        /// The Pocket Excel stream. Every read goes through DeleteFromSEL so that ResolveLinkTo
        /// keeps pace with it.
        /// </summary>
        [Borrower]
        readonly Stream StreamContents;
        /// <summary>
        /// The record layout, set from the version in the first BOF record. StringUpper means
        /// one-byte characters and shorter fields; BaseRuleSet means two-byte characters and longer
        /// fields.
        /// </summary>
        TRecordLayout NextWriteID;
        [Borrower]
        readonly TSheetRangeReferenceList BoolObj;
        
        /// <summary>
        /// The index given to the next FORMAT record. It starts at 233 and goes up by one for each
        /// record, so the first format gets 233 and the second 234.
        /// </summary>
        int AcceptHeader = 233;

        [Borrower] 
        readonly ExcelFile LeftNullLifted;
		/// <summary>
		/// The five header bytes consumed by FixAllTypes: the type byte plus four data bytes. They
		/// are kept until SearchMulti and SetMode reuse them in place of reading again, then
		/// cleared.
		/// </summary>
		byte[] Prepares1 = null;

		/// <summary>
		/// The stream length captured at construction, used as the end-of-data mark.
		/// </summary>
		readonly long TheRelativeUrl;
		/// <summary>
		/// The read offset, kept by hand. It starts at the stream position, moves forward by every
		/// DeleteFromSEL count, and is reset on each seek.
		/// </summary>
		long ResolveLinkTo;

        [Borrower]
        readonly TBorderList StringType;

        [Borrower] 
        readonly ReturnStrings SignalReset;
        /// <summary>
        /// Passed to TXFIndexMap.OutputTypes with every XF index read from a record.
        /// </summary>
        readonly int PointerHover;
		#endregion
		
		/// <summary>
		/// Captures the stream length and the current position here, so end-of-data checks and
		/// ResolveLinkTo begin from where the stream stood at that moment.
		/// </summary>
		internal TPocketExcelLoader(Stream stream, TSheetRangeReferenceList int64Id, TEncryptionData encryptionData, TSharedStringTable resourcePath, IFlexCelFontList fontList, TBorderList stringType, ReturnStrings signalReset, ExcelFile workbook, TXFIndexMap nulloResponse, int pointerHover, TNameList nameList, TVirtualCellReader int32Enum, TWorkbookGlobals globals)
			: base(resourcePath, fontList, encryptionData, workbook.XlsBiffVersion, nulloResponse, nameList, int32Enum, workbook.AccessorSecond, globals)
		{
			StreamContents = stream;
			BoolObj = int64Id;
			LeftNullLifted = workbook;
			StringType = stringType;
			SignalReset = signalReset;
			TheRelativeUrl = StreamContents.Length;
			ResolveLinkTo = StreamContents.Position;
			PointerHover = pointerHover;
		}

		/// <summary>
		/// Moves to the offset stored for the chosen sheet and sets ResolveLinkTo to match, so the
		/// end check stays right after the jump.
		/// </summary>
		internal override void PrintString(int recordIndex, TWorkbookGlobals globals)
		{
			long position =
 globals.SheetList.Items[recordIndex].GetCartById();
            StreamContents.Seek(position, SeekOrigin.Begin);
            ResolveLinkTo = position;
		}

        /// <summary>
        /// True once the tracked offset reaches the length captured at construction.
        /// </summary>
        internal override bool l41da45ef39a8412080c0579721412ca3
		{
			get
			{
				return ResolveLinkTo >= TheRelativeUrl;
			}
		}

		public override FlexCel.Core.AtomController r47f49c028aa143c7af48e8f043495d88
		{
			get
			{
				return FlexCel.Core.AtomController.HiRange ;
			}
		}

		/// <summary>
		/// Every stream read passes through here, because ResolveLinkTo must grow by each count or
		/// the end check goes wrong.
		/// </summary>
		private void DeleteFromSEL(Stream steram, byte[] buffer, int offset, int count)
		{
			Sh.Read(steram, buffer, offset, count);
			ResolveLinkTo += count;
		}

		/// <summary>
		/// Checks whether the stream starts with a Pocket BOF record. The bytes are consumed either
		/// way and stay in Prepares1.
		/// </summary>
		internal bool FixAllTypes()
		{
			Prepares1 = new byte[5];
			if (StreamContents.Length - StreamContents.Position < Prepares1.Length) return false;

			DeleteFromSEL(StreamContents, Prepares1, 0, Prepares1.Length);
			// 9 is the BOF token (CurveB), whose data is 4 bytes, so Prepares1 holds exactly one
			// whole record.
			if (Prepares1[0] != 9) return false;

			// Bytes 1-2 hold the version. Only 9, 271 and 270 are accepted, the same values
			// SendRaw maps to a layout.
			int recordID = FlexCel.Core.ByteArrayConverter.GetUInt16(Prepares1, 1);
			switch (recordID)
			{
				case 9: break;
				case 271: break;
				case 270: break;
				default:
					return false;
			}

			int recordTo = FlexCel.Core.ByteArrayConverter.GetUInt16(Prepares1, 3);
			if (recordTo != 5) return false;

			return true;
		}

        /// <summary>
        /// Loads the next record header into Digest. When FixAllTypes has already consumed the type
        /// byte, it is taken from Prepares1 and not read again.
        /// </summary>
        internal override void SearchMulti()
        {
            if (Prepares1 != null)
            {
                Digest.TransformLabel[0] = Prepares1[0];
                Digest.TransformLabel[1] = 0;
            }
            else
            {
                DeleteFromSEL(StreamContents, Digest.TransformLabel, 0, 1);
                Digest.TransformLabel[1] = 0;
            }

            // The length must be computed while AllChildren still holds the Pocket token. The next
            // line overwrites it with the BIFF8 id, so swapping the two lines would look up the
            // wrong length.
            Digest.InspectorType = TestSelectMany((TPocketRecordType)Digest.AllChildren, NextWriteID);
            Digest.AllChildren = (int)TestDeleteBy((TPocketRecordType)Digest.AllChildren);
        }

        internal TSheetRangeReferenceList SameHostRedirectOk => BoolObj;

        internal override void LastOrDefault(TRecordList layer, ref int position)
        {
			XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
        }

		internal override void HandlePatch()
		{
			XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
		}

		internal override TXlsRecord SendNull()
		{
			XlsMessages.ThrowException(XlsErr.ErrInternal);
			return null;
		}

		/// <summary>
		/// Handles the BOF record. A BOF is built only when the id is 2057; any other id returns
		/// null after the record is consumed.
		/// </summary>
		internal override TBofRecord SendRaw()
		{
			int cur;
			byte[] buffer;
			SetMode(null, out cur, out buffer);

			TBofRecord result = null;
			if (cur == 2057)
			{
				result = new TBofRecord(2057, FixFieldPinned(buffer), null);

				#region NextWriteID
				// Only the first BOF sets the layout. Later BOF records, such as sheet starts,
				// keep it.
				if (NextWriteID == default(TRecordLayout))
				{
					switch (FlexCel.Core.ByteArrayConverter.GetUInt16(buffer, 0))
					{
						case 9:
							NextWriteID = TRecordLayout.StringUpper;
							break;
						case 271:
							NextWriteID = TRecordLayout.BaseRuleSet;
							break;
						case 270:
							NextWriteID = TRecordLayout.BaseRuleSet;
							break;
						default:
							XlsMessages.ThrowException(XlsErr.ErrPxlIsInvalid);
							break;
					}
				}
				#endregion
			}
			// The next header has to be read before FindTypeNode is told which record just ended.
			ConvertToLong();
			ConstantField.FindTypeNode(cur);
			return result;
		}

        internal override TBaseRecord RunCRAWorker()
        {
			XlsMessages.ThrowException(XlsErr.ErrInternal);
            return null;
        }

		/// <summary>
		/// Main dispatch. The record id chooses a converter, which rebuilds the data as BIFF8 and
		/// hands it to ConstantField. The continued flag picks which ConstantField method gets the
		/// EOF and WINDOW1 records.
		/// </summary>
		internal override void EndRemoval(OptionsRoute options, bool continued)
		{
			int continuation;
			byte[] buffer;
			SetMode(options, out continuation, out buffer);
			switch (continuation)
			{
				case 10:
                    TEofRecord parser = new TEofRecord(10,
						BreakHreflang(buffer), null);
					if (continued)
					{
						ConstantField.BuildTrie(parser);
					}
					else ConstantField.CanBeEqual(parser);
					break;

                case 6:
                    LoadModule(options, buffer);
					ConstantField.ParsePrototype(options,
						TFormulaRecord.AsXmlDocument(SetColor,
                        GetRefreshUri(buffer), ObjectCache));
					break;

                // The sheet name comes after the fixed data, and its length is in byte 1.
                case 133:
                    ConstantField.ReadAttributes(new TBoundSheetRecord(0L, 0, ReadFor(buffer)));
					break;

                case 513:
					LoadModule(options,buffer);
					ConstantField.BatchImpl(options, TEmptyCell.OldToNew);
					break;

                case 517:
					LoadModule(options,buffer);
					ConstantField.BatchImpl(options, new MyBinaryWriter(buffer[5], buffer[6]));
					break;

                case 515:
                    LoadModule(options, buffer);
					ConstantField.BatchImpl(options, new MethodExpr(System.BitConverter.ToDouble(buffer, 5)));
					break;

				// The length of the string is one byte in the StringUpper layout and a two-byte
				// value otherwise; the characters follow in the stream.
				case 519:
					if (NextWriteID == TRecordLayout.StringUpper)
					{
						ConstantField.BeforeMethod(options, new FieldBase(ReadString(buffer[0])));
					}
					else
					{
						ConstantField.BeforeMethod(options, new FieldBase(ReadString(FlexCel.Core.ByteArrayConverter.GetUInt16(buffer, 0))));
					}
					break;

				// Count goes up once for each XF record, checked so that overflow throws.
				case 224:
					ConstantField.GetFullText(new TXFRecord(224, SecondDoAllyFarmSpriteReader(buffer), StringType, SignalReset, null));
					Count = checked(Count + 1);
					break;

                case 49:
                    ConstantField.CheckGeneral(new TFontRecord(49, OrPlaceholder(buffer), null));
					break;

				// The format string's length is in byte 0. Each format takes the current
				// AcceptHeader index, which is then incremented.
				case 1054:
					ConstantField.TestMapGuid(new TNumberFormatRecord(ReadString(buffer[0]), AcceptHeader, LeftNullLifted.RecoveryMode, LeftNullLifted.ActiveFileName));
					AcceptHeader = checked(AcceptHeader + 1);
					break;

				case 516:
					LoadModule(options, buffer);
					ConstantField.BatchImpl(options, 
						RootKey.Serialize(ReadString(FlexCel.Core.ByteArrayConverter.GetUInt16(buffer, 5)), null));
					break;

				case 520:
					ConstantField.ReadOutPrompt(options, new TRowRecord(GetHttpHandler(buffer), null));
					break;

                case 24:
                    ConstantField.LanguageBind(TNameRecord.TestBlobSAS(SetColor, 24, GetRight(buffer), ObjectCache));
					break;

				case 61:
					TWindow1Record getter = new TWindow1Record(61, XslCall1(buffer), null);
					if (continued)
					{
						ConstantField.AddProperties(getter);
					}
					else ConstantField.EnterIdle(getter);
					break;

                case 574:
                    ConstantField.GetTooltip(new TWindow2Record(574, PopulateSimpleParams(buffer)));
					break;

                case 65:
                    ConstantField.SpecAdd(new AdalConfig(65, DisableIndividualBinaryNotSecure(buffer)));
					break;

				case 29:
					ConstantField.FindConference(new TSelectionRecord(29, Enter8(buffer), null));
					break;

				case 125:
					ConstantField.AddRenderer(new RealTimer(125, EmitLine(buffer), null, null));
					break;

				case 549:
					ConstantField.ShouldMatch(new TDefaultRowHeightRecord(549, GetCompilation(buffer), null));
					break;

                case 85:
                    ConstantField.ReadReference(CheckRead(buffer));
					break;

                // A FILEPASS record always stops loading with a password error.
                case 47:
                    XlsMessages.ThrowException(XlsErr.ErrFileIsPasswordProtected);
					break;

                case 66:
                    ConstantField.GetXmlRoot(new TCodePageRecord(continuation, buffer, null));
					break;

                case 140:
                    ConstantField.InNamespace(new MessageBase(continuation, buffer, null));
					break;

				// Any id without a case throws, so the file is rejected.
				default:
					XlsMessages.ThrowException(XlsErr.ErrPxlIsInvalid);
					break;
			}
			// Reads the next header, or fakes EOF at the end, before reporting the finished
			// record.
			ConvertToLong();
			ConstantField.FindTypeNode(continuation);
        }

        internal override TBaseRecord FromResultType(OptionsRoute options)
        {
            XlsMessages.ThrowException(XlsErr.ErrPxlIsInvalid);
            return null;
        }

        /// <summary>
        /// Reads the data of the current record into a new buffer sized from Digest.InspectorType
        /// and resets the cell fields in options.
        /// </summary>
        private void SetMode(OptionsRoute options, out int type, out byte[] buffer)
		{
			type = Digest.AllChildren;
			buffer = new byte[Digest.InspectorType];
			if (Prepares1 != null)
			{
				// Only the first record can come from Prepares1. It copies bytes 1..4, which fits
				// because a BOF's data length is 4.
				Array.Copy(Prepares1, 1, buffer, 0, buffer.Length);
				Prepares1 = null;
			}
			else
			{
				DeleteFromSEL(StreamContents, buffer, 0, buffer.Length);
			}

			// The position passed is the stream offset where this data began, which is the current
			// position minus the length just read.
			if (Adorner.Cipher != null && type != 9)
			{
				buffer = Adorner.Cipher.Unassign(buffer, StreamContents.Position - buffer.Length, 0, buffer.Length, buffer.Length);
			}

			// StatsPeriod takes the first two bytes only when the data is longer than 2 bytes;
			// Orbital and Captures are reset and later filled by LoadModule for cell records.
			if (options != null)
			{
				if (buffer.Length > 2)
				{
					options.StatsPeriod = System.BitConverter.ToUInt16(buffer, 0);
				}
				else
				{
					options.StatsPeriod = 0;
				}
				options.Orbital = 0;
				options.Captures = 0;
			}
		}

		/// <summary>
		/// At the end, fakes an id-10 record with no data so the caller sees EOF and no further
		/// read is tried.
		/// </summary>
		private void ConvertToLong()
		{
			if (!Eof) SearchMulti(); else
			{
				Digest.AllChildren = 10;
				Digest.InspectorType = 0;
			}
		}

		/// <summary>
		/// Fills Orbital from byte 2 and Captures from the XF index at bytes 3-4. It does nothing
		/// when options is null.
		/// </summary>
		private void LoadModule(OptionsRoute options, byte[] data)
		{
			if (options == null)
                return;

			options.Orbital = data[2];
			options.Captures = ReadXF(data);
		}

		private int ReadXF(byte[] data)
		{
			return CorruptRecordException(data, 3);
		}
		
		/// <summary>
		/// Reads a two-byte XF index at offset and maps it through TXFIndexMap with PointerHover.
		/// </summary>
		private int CorruptRecordException(byte[] data, int offset)
		{
			return TXFIndexMap.OutputTypes(FlexCel.Core.ByteArrayConverter.GetUInt16(data, offset), PointerHover);
		}

		/// <summary>
		/// Reads length characters straight from the stream: ASCII bytes in the StringUpper layout,
		/// UTF-16 otherwise. With UTF-16 the byte count is doubled, checked for overflow.
		/// </summary>
		private string ReadString(int length)
		{
			if (NextWriteID == TRecordLayout.StringUpper)
			{
				byte[] b = new byte[length];
				DeleteFromSEL(StreamContents, b, 0, b.Length);
				return EncodingHelper.ASCII.GetString(b, 0, b.Length);
			} 

			byte[] c = new byte[checked(length * 2)];
			DeleteFromSEL(StreamContents, c, 0, c.Length);
			return System.Text.Encoding.Unicode.GetString(c, 0, c.Length);
        }
        /// <summary>
        /// Any value above 127 becomes 64; otherwise 8 is added, keeping 7 bits. For example 5
        /// becomes 13 and 120 becomes 0, because 128 &amp; 127 is 0.
        /// </summary>
        private static byte ConvertColor(byte color)
        {
            if (color > 127)
				return 64;

            return checked((byte)(color + 8 & 127));
        }

		/// <summary>
		/// Reads the tail of data, from offset to the end, from the stream and converts it with
		/// SparkleSetup. It returns the first offset bytes followed by the converted bytes, with
		/// the converted length written as a two-byte value at lengthPos.
		/// </summary>
		private byte[] LShiftLong(TSheetRangeReferenceList id, Stream stream, byte[] data, int offset, int lengthPos)
		{
			DeleteFromSEL(stream, data, offset, data.Length - offset);

			var converter = new SparkleSetup();
			converter.StepRange(data,
				offset, data.Length, id, 
				null, NextWriteID, EncodingHelper.GetEncoding(1252), 5, false);

			int iNumBytes = converter.TotalLength;

			byte[] value = new byte[checked(offset + iNumBytes)];
					
			Array.Copy(data, 0, value, 0, offset);
        	
			converter.AddAfterStop(value, offset);
					
			// The converted length can differ from the bytes read. For example, 7 bytes read might
			// become 9, giving offset+9 bytes with 9 stored at lengthPos.
			FlexCel.Core.ByteArrayConverter.SetUInt16(value, lengthPos, iNumBytes);
			return value;
        }

		/// <summary>
		/// Builds a fixed 16-byte BOF body. Only bytes 2-3 come from the input; every other byte is
		/// a constant.
		/// </summary>
		private static byte[] FixFieldPinned(byte[] data)
		{
			return new byte[]
				{
					0, 6,
                    data[2], data[3], 0xd3, 0x18, 0xcd, 0x07, 
					0, 0, 0, 0,
					06, 03, 0, 0
				};
		}

		private static byte[] BreakHreflang(byte[] data)
		{
			return data; 
        }

		/// <summary>
		/// Builds a FORMULA record. The formula length n is at bytes 14-15; a 22-byte header is
		/// allocated and the n formula bytes that follow in the stream are converted onto its end.
		/// </summary>
		private byte[] GetRefreshUri(byte[] data)
		{
			int iNumBytes = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 14);
			byte[] value = new byte[checked(22 + iNumBytes)];
			// Bytes 0-2 copy unchanged, value[3] stays zero, and the mapped XF goes at 4-5, two
			// bytes later than in the Pocket data.
			Array.Copy(data, 0, value, 0, 3);
			FlexCel.Core.ByteArrayConverter.SetUInt16(value, 4, ReadXF(data));
			Array.Copy(data, 5, value, 6, 8);
			// Only bits 0, 1, 3, 4 and 6 of the flags byte are kept (mask 91).
			value[14] = (byte)(data[13] & 91);

			value = LShiftLong(SameHostRedirectOk, StreamContents, value, 22, 20);
			return value;
		}

		private string ReadFor(byte[] data)
		{
			return ReadString(data[1]);
        }

		/// <summary>
		/// Builds a FONT record. The name length is the last data byte, and the name is read from
		/// the stream and written after the copied data.
		/// </summary>
		private byte[] OrPlaceholder(byte[] data)
		{
			string text = ReadString(data[data.Length - 1]);
            var writer = new TXlsString(TStringLengthType.OneByte, text, null, true);

			byte[] value = new byte[data.Length + writer.OpenReadAsync() - 1];
			Array.Copy(data, 0, value, 0, data.Length);

            // Writing a two-byte value at offset 4 places the converted color in byte 4 and zeroes
            // byte 5.
            FlexCel.Core.ByteArrayConverter.SetUInt16(value, 4, ConvertColor(data[4])); 

			writer.ReadCustomMod(value, data.Length, false);

			return value;
        }

		/// <summary>
		/// Builds a 20-byte XF record. In the StringUpper layout the source fields sit two bytes
		/// later (i = 2), but byte 14 is read at the same place in both layouts.
		/// </summary>
		private byte[] SecondDoAllyFarmSpriteReader(byte[] data)
		{
			byte[] b = new byte[20];
			Array.Copy(data, 0, b, 0, 2);
			int i = NextWriteID == TRecordLayout.StringUpper ? 2 : 0;
			int big = FlexCel.Core.ByteArrayConverter.GetUInt16(data, 2 + i);
			FlexCel.Core.ByteArrayConverter.SetUInt16(b, 2, big);
			b[4] = 1;

			b[9] = 252;
			// Takes bits 4-5 and subtracts one modulo 4, so 0→3, 1→0, 2→1 and 3→2.
			byte sillyMp = (byte)(((data[10 + i] >> 4 & 3) - 1) & 3);
			b[6] = (byte)(data[10 + i] & 15 | sillyMp << 4);

			// 0xff marks no color, which gets 0xc0. Any other color is converted and its top bit
			// set.
			if (data[14] != 0xff)
			{
				b[17] = 4;
				b[18] = (byte)(ConvertColor(data[14]) | 128);
			}
			else b[18] = 0xc0;

			b[19] = 32;
			// Packs two 7-bit colors into each two-byte value (high<<7 | low). The constant 8256
			// is 64<<7 | 64, the same value ConvertColor gives for out-of-range input.
			if (NextWriteID != TRecordLayout.BaseRuleSet) {
				FlexCel.Core.ByteArrayConverter.SetUInt16(b, 14, 8256);
				FlexCel.Core.ByteArrayConverter.SetUInt16(b, 12, 8256);
			}
			else
			{
				FlexCel.Core.ByteArrayConverter.SetUInt16(b, 14, ConvertColor(data[18]) << 7 | ConvertColor(data[16]));
				FlexCel.Core.ByteArrayConverter.SetUInt16(b, 12, ConvertColor(data[19]) << 7 | ConvertColor(data[17]));
			}
				
			// Bits 1, 3, 0 and 2 of the flag byte set bit 0 or bit 4 of output bytes 10 and 11.
			if ((data[11 + i] & 2) != 0) 
				b[10] = 1;

			if ((data[11 + i] & 8) != 0)
				b[10] |= 16;
			
			if ((data[11 + i] & 1) != 0)
				b[11] |= 1;
			
			if ((data[11 + i] & 4) != 0)
				b[11] |= 16;
			
			return b;
		}

		/// <summary>
		/// Builds a 20-byte ROW record. The mapped XF goes at 14-15, and bit 0 of byte 4 adds 96 to
		/// the fixed 192 at byte 12.
		/// </summary>
		private byte[] GetHttpHandler(byte[] data)
		{
			byte[] b = new byte[20];
			Array.Copy(data, 0, b, 0, 2);
			if (NextWriteID == TRecordLayout.StringUpper)
			{
				// The StringUpper layout multiplies the two-byte value by 15. The conversion is
				// checked, so any input above 4369 overflows and throws.
				FlexCel.Core.ByteArrayConverter.SetUInt16(b, 6, checked((int)(FlexCel.Core.ByteArrayConverter.GetUInt16(data, 2) * 15d)));
			} 
			else 
			{
				Array.Copy(data, 2, b, 6, 2);
			}
			b[12] = 192;
			if ((data[4] & 1) != 0) 
				b[12] |= 96;

			FlexCel.Core.ByteArrayConverter.SetUInt16(b, 14, CorruptRecordException(data, 6));
			return b;
		}

		/// <summary>
		/// Builds an 18-byte WINDOW1 record. Only input bytes 2-3 are kept, placed at 10-11; the
		/// other bytes are constants.
		/// </summary>
		private static byte[] XslCall1(byte[] data)
		{
			byte[] b = new byte[18];
			Array.Copy(data, 2, b, 10, 2);

			b[8] |= 56;
			b[16] = 88;
			b[17] = 2;
            return b;
        }

		/// <summary>
		/// Builds an 18-byte WINDOW2 record from bytes 0-2 plus constant flags.
		/// </summary>
		private static byte[] PopulateSimpleParams(byte[] data)
		{
			byte[] b = new byte[18];
			Array.Copy(data, 0, b, 2, 3);
			// The two flag bytes exist only in the 5-byte BaseRuleSet form; the 3-byte form skips
			// them.
			if (data.Length > 3)
			{
				if ((data[3] & 8) != 0)
					b[0] |= 0x08;

				if ((data[4] & 1) != 0)
					b[1] |= 1;
			}
			b[0] |= 0xB6;
			b[6] = 64;
			return b;
		}

		/// <summary>
		/// The PANE data is 9 bytes; it is copied into 10, leaving the last byte zero.
		/// </summary>
		private static byte[] DisableIndividualBinaryNotSecure(byte[] data)
		{
			byte[] b = new byte[10];
			Array.Copy(data, 0, b, 0, 9);
			return b;
        }

		/// <summary>
		/// Builds a 15-byte SELECTION record by reordering the nine input bytes around fixed
		/// values.
		/// </summary>
		private static byte[] Enter8(byte[] data)
		{
			return new byte[]
				{
					3,
					data[6], data[7], data[8],
					0, 0, 0,
					1, 0,
                    data[0], data[1],
					data[3], data[4],
					data[2],
					data[5]
				};
		}

		/// <summary>
		/// Builds a 12-byte COLINFO record. The 6-byte StringUpper form holds a single column, used
		/// as both first and last, and a width that has to be scaled.
		/// </summary>
		private byte[] EmitLine(byte[] data)
		{
			byte[] b = new byte[12];
			if (NextWriteID == TRecordLayout.StringUpper)
			{
				Array.Copy(data, 0, b, 0, 2);
				Array.Copy(data, 0, b, 2, 2);
				// Only the low 14 bits are the width. Bit 14 (bit 6 of byte 3) goes separately
				// into b[8].
				Array.Copy(GetPeopleXDoc(FlexCel.Core.ByteArrayConverter.GetUInt16(data, 2) & 16383), 0, b, 4, 2);
				FlexCel.Core.ByteArrayConverter.SetUInt16(b, 6, CorruptRecordException(data, 4));
				b[8] = (byte)((data[3] & 64) >> 6);
			}
			else 
			{
				Array.Copy(data, 0, b, 0, 6);
				FlexCel.Core.ByteArrayConverter.SetUInt16(b, 6, CorruptRecordException(data, 6));
				b[8] = (byte)(data[8] & 1);
			}
			return b;
		}

		/// <summary>
		/// Scales the width by ExcelMetrics.ColMult only in the StringUpper layout. Both paths are
		/// checked against the ushort range and throw on overflow.
		/// </summary>
		private byte[] GetPeopleXDoc(int width)
		{
			if (NextWriteID == TRecordLayout.StringUpper)
			{
				return System.BitConverter.GetBytes(checked((ushort)(width*ExcelMetrics.ColMult(LeftNullLifted))));
			}
			return System.BitConverter.GetBytes(checked((ushort)width));
        }

		/// <summary>
		/// DEFCOLWIDTH keeps only byte 3, widened to two bytes.
		/// </summary>
		private static byte[] CheckRead(byte[] data)
		{
			return new byte[] { data[3], 0 };
        }

		/// <summary>
		/// DEFAULTROWHEIGHT keeps bytes 2-3, and bit 0 of byte 0 sets result[0] to 2.
		/// </summary>
		private static byte[] GetCompilation(byte[] data)
		{
			var result = new byte[4];
			Array.Copy(data, 2, result, 2, 2);
			if ((data[0] & 1) != 0)
			{
				result[0] = 2;
			}

			return result;
        }

		/// <summary>
		/// Reads a name of data[lengthIndex] characters from the stream. In the two-byte layout it
		/// shrinks the name to single bytes when every high byte is zero; texts reports whether the
		/// name stayed two-byte.
		/// </summary>
		private byte[] GetMethodProps(byte[] data, int lengthIndex, out bool texts)
		{
			texts = false;
            #region Compressed
            if (NextWriteID == TRecordLayout.StringUpper)
			{
				byte[] buffer = new byte[data[lengthIndex]];
				DeleteFromSEL(StreamContents, buffer, 0, buffer.Length);
				return buffer;
			} 
			#endregion

			#region uncompressed
			byte[] buffer2 = new byte[checked(data[lengthIndex] * 2)];
			DeleteFromSEL(StreamContents, buffer2, 0, buffer2.Length);
				
			// For example, 41 00 42 00 has no non-zero high byte, so 41 42 is returned and texts
			// stays false.
			for (int i = 0; i < data[lengthIndex]; i++)
			{
				if (buffer2[checked(i * 2 + 1)] != 0) {texts = true; break;}
			}

			if (texts) return buffer2;
				
			byte[] ret = new byte[data[lengthIndex]];
				
			for (int i = 0; i < data[lengthIndex]; i++)
			{
				ret[i] = buffer2[checked(i * 2)];
			}

			return ret; 
			#endregion
		}

		/// <summary>
		/// Builds a NAME record. The fields start two bytes later in the BaseRuleSet layout. The
		/// name, then the formula, are read from the stream after the fixed data.
		/// </summary>
		private byte[] GetRight(byte[] data)
		{
			bool Texts; 
			int start = NextWriteID == TRecordLayout.BaseRuleSet ? 2 : 0;
			byte[] nameBytes = GetMethodProps(data, start, out Texts);

            int iW = 14;
			// The size is 15 bytes of header, the name, and f formula bytes, where f is the
			// two-byte value at start+1. LShiftLong therefore reads exactly f bytes.
			byte[] value = new byte[checked(iW + nameBytes.Length 
				+ (FlexCel.Core.ByteArrayConverter.GetUInt16(data, start + 1) + 1))];

			if (NextWriteID != TRecordLayout.StringUpper) value[0] = (byte)(data[0] & 1);

			Array.Copy(data, start, value, 3, 5);
			Array.Copy(data, start + 3, value, 8, 2);
			if (FlexCel.Core.ByteArrayConverter.GetUInt16(data, start + 3) == ushort.MaxValue)
			{
				// When the two-byte value at start+3 is 0xFFFF, bytes 6-9 are cleared.
				Array.Clear(value, 6, 4);
			}
				
			if (Texts){value[14] = 1;}
				

			Array.Copy(nameBytes, 0, value, 15, nameBytes.Length);
			// The converted formula length replaces the copied value at bytes 4-5.
			value = LShiftLong(SameHostRedirectOk, StreamContents, value, 15 + nameBytes.Length, 4);
			return value;
		}

		/// <summary>
		/// Gives the fixed data length for each token. Three tokens have a different length in the
		/// BaseRuleSet layout; an unknown token raises ErrPxlIsInvalidToken.
		/// </summary>
		internal static int TestSelectMany(TPocketRecordType token, TRecordLayout version)
		{
			switch (token)
			{
				case TPocketRecordType.StateCounter: return 5;
				case TPocketRecordType.CurveB: return 4;
				case TPocketRecordType.RawImports: return 7;
				case TPocketRecordType.IsExpression: return 2;
				case TPocketRecordType.VarianceMask: return 
					(version == TRecordLayout.BaseRuleSet ? 9 : 6);
				case TPocketRecordType.MaxPosition: return 4;
				case TPocketRecordType.CoreQueues: return 6;
				case TPocketRecordType.Seekable: return 0;
				case TPocketRecordType.SessionKey: return 14;
				case TPocketRecordType.StandardValues: return 15;
				case TPocketRecordType.AuthFailed: return 1;
				case TPocketRecordType.NsSymbolPat: return 16;
				case TPocketRecordType.NoSpec: return 7;
				case TPocketRecordType.Inspector:return 
					(version == TRecordLayout.BaseRuleSet ? 7 : 5);
				case TPocketRecordType.IsRolledBack: return 13;
				case TPocketRecordType.AllWarnings: return 9; 
				case TPocketRecordType.ExcludeNancy: return 8; 
				case TPocketRecordType.Oldest3: return 9;
				case TPocketRecordType.GetMore: return 2;
				case TPocketRecordType.FileKey: return 4;
				case TPocketRecordType.ExternalIpCmd:return 
					(version == TRecordLayout.BaseRuleSet ? 5 : 3);
				case TPocketRecordType.StreamAndCsv: return 22; 
				case TPocketRecordType.CheckStates: return 2;
				case TPocketRecordType.UserAboutMe: return 4;

				default: XlsMessages.ThrowException(XlsErr.ErrPxlIsInvalidToken, (int)token);
					return -1;
			}
		}

        /// <summary>
        /// Maps each Pocket token to the BIFF8 record id that EndRemoval and SendRaw switch on.
        /// </summary>
        internal static TBiffRecordId TestDeleteBy(TPocketRecordType token)
        {
            switch (token)
            {
                case TPocketRecordType.StateCounter: return TBiffRecordId.ItemField;
                case TPocketRecordType.CurveB: return TBiffRecordId.Bubbles;
                case TPocketRecordType.RawImports: return TBiffRecordId.PipeLocal;
                case TPocketRecordType.IsExpression: return TBiffRecordId.Allowed;
                case TPocketRecordType.VarianceMask: return TBiffRecordId.V11TypeUris;
                case TPocketRecordType.MaxPosition: return TBiffRecordId.OAKLEY1024;
                case TPocketRecordType.CoreQueues: return TBiffRecordId.RootProperty;
                case TPocketRecordType.Seekable: return TBiffRecordId.WindowsDash;
                case TPocketRecordType.SessionKey: return TBiffRecordId.AssignSym;
                case TPocketRecordType.StandardValues: return TBiffRecordId.HueDelta;
                case TPocketRecordType.AuthFailed: return TBiffRecordId.Flash;
                case TPocketRecordType.NsSymbolPat: return TBiffRecordId.ReadyForStage;
                case TPocketRecordType.NoSpec: return TBiffRecordId.StartValue;
                case TPocketRecordType.Inspector: return TBiffRecordId.LightDataType;
                case TPocketRecordType.IsRolledBack: return TBiffRecordId.StartOffsets;
                case TPocketRecordType.AllWarnings: return TBiffRecordId.MaxDataSize;
                case TPocketRecordType.ExcludeNancy: return TBiffRecordId.BorderColour;
                case TPocketRecordType.Oldest3: return TBiffRecordId.LoadString;
                case TPocketRecordType.GetMore: return TBiffRecordId.EnvVar1Key;
                case TPocketRecordType.FileKey: return TBiffRecordId.IsFalse;
                case TPocketRecordType.ExternalIpCmd: return TBiffRecordId.IdentifierPart;
                case TPocketRecordType.StreamAndCsv: return TBiffRecordId.SharedKeyLite;
                case TPocketRecordType.CheckStates: return TBiffRecordId.EmptyObjects;
                case TPocketRecordType.UserAboutMe: return TBiffRecordId.Framer;

                default:
                    XlsMessages.ThrowException(XlsErr.ErrPxlIsInvalidToken, (int)token);
                    return TBiffRecordId.WindowsDash;
            }
        }
	}

	#endregion
}
