/*
 * Holds record types for a spreadsheet's binary stream. ReadEvent keeps image bytes, either read
 * from a record plus its continuations or given as a file with its type. It turns them into a
 * length-prefixed bitmap block, written as one first record followed by as many continuation
 * records as needed. ResourceTypeIs packs a number into a 32-bit compact form, unpacks it for
 * reading, and writes it to several binary layouts and to XML. The smaller classes read fixed
 * offsets of their record data, and Watcher finds related records lazily.
 */
using FlexCel.Core;
using System;
using System.Globalization;
using System.IO;

namespace FlexCel.XlsAdapter
{
	#region ReadEvent
	internal class ReadEvent: RopeTextSource
	{
		/// <summary>
		/// Image type of Data. Data read from records is Bmp.
		/// </summary>
		internal TXlsImgType AllowPre;
		
		#region Variables
		private readonly byte[] Data;
        private byte[] SavedData;

		/// <summary>
		/// True when Data starts with the 8-byte header that WriteHeader produces, as it does for
		/// data read from records.
		/// </summary>
		private bool HasHeader;
		private int DataLength;
		/// <summary>
		/// Payload limits per record: the first record may carry 8220 bytes and each continuation
		/// 8212.
		/// </summary>
		private const int MaxFirstRecordData = 8220;
		private const int MaxContinueData = 8212;
		#endregion 


		#region Creators
		internal ReadEvent(int Id, byte[] aData, PortsHelper Continue):base()
		{
			AllowPre = TXlsImgType.Bmp;
			// Sized as 8 plus KeyProcessor.MakeRed(aData, 4). The record and every continuation
			// payload are copied into it, and GetBiffData checks that they fill it exactly.
			Data = new byte[8 + KeyProcessor.MakeRed(aData, 4)];

			DataLength = aData.Length;
			Array.Copy(aData, Data, DataLength);

            HasHeader = true;
			CanExecuteRedo(Continue);
		}

		internal ReadEvent(TXlsImgType ImgType, byte[] aData):base()
		{
			AllowPre = ImgType;
			Data = aData;

			HasHeader = false;
			DataLength = aData.Length;
		}

        internal void CanExecuteRedo(PortsHelper Continue)
		{
			PortsHelper tmpObj = Continue;

			while (tmpObj != null)
			{
				if (tmpObj.LChevron != null && tmpObj.LChevron.Length > 0)
				{
					// Payloads are appended in chain order through Durability. Empty or null
					// payloads are skipped.
					Array.Copy(tmpObj.LChevron, 0, Data, DataLength, tmpObj.LChevron.Length);
					DataLength += tmpObj.LChevron.Length;
				}
				tmpObj = tmpObj.Durability;
			}
        }

        protected override RopeTextSource RemoveInstance(MessageSender Sender)
        {
            byte[] Copy = new byte[Data.Length];
            Array.Copy(Data, Copy, Data.Length);
            // The copy gets a cloned buffer and keeps HasHeader. SavedData is not carried over, so
            // the copy rebuilds it on first use.
            return new ReadEvent(AllowPre, Copy){HasHeader = HasHeader};
        }
		#endregion 

        #region Overrides

		internal override int SizeOnDisk
		{
			get
			{
                return 233;
			} 
		}


        private byte[] GetBiffData()
        {
            // Reports the data as invalid when the continuations did not fill the buffer exactly.
            if (DataLength != Data.Length) RESTCommand.GetSubSystem(XlsErr.ErrExcelInvalid);
            if (HasHeader && AllowPre == TXlsImgType.Bmp) return Data;
            using (MemoryStream m = new MemoryStream())
            {
                // Raw bitmap data that TryHandleRedo rejects is only prefixed with a header
                // holding its length. Anything else is decoded and saved again as a bitmap.
                if (AllowPre == TXlsImgType.Bmp && !ImageUtils.TryHandleRedo(Data, 0))
                {
                    WriteHeader(m, Data.Length);
                    m.Write(Data, 0, Data.Length);
                }
                else //If not a bmp, transform it.
                {
                    using (MemoryStream tmpMemory = new MemoryStream(Data))
                    using (TUIImage img = TUIImage.FromStream(tmpMemory))
                    using (MemoryStream tmp = new MemoryStream())
                    {
                        // A failed conversion gives an empty array, which later makes FindKey
                        // write nothing.
                        if (img.Save(tmp, TXlsImgType.Bmp) != TXlsImgType.Bmp) return new byte[0];

                        // The size is not known until the bitmap is written, so a zero header is
                        // written first and overwritten afterwards. If m ends at 1008 bytes, the
                        // header gets 1000.
                        WriteHeader(m, 0);
                        if (!ImageUtils.GetUserAsync(tmp.ToArray(), m)) return new byte[0];

                        long size = m.Length - 8;
                        m.Position = 0;
                        WriteHeader(m, size);
                    }
                }

                byte[] BinA = m.ToArray();
                // A result that TryHandleRedo accepts after the header also becomes an empty
                // array.
                if (ImageUtils.TryHandleRedo(BinA, 8)) return new byte[0];
                return BinA;

            }
        }

        /// <summary>
        /// Writes two 16-bit values and then the size as four little-endian bytes, eight bytes in
        /// all.
        /// </summary>
        private void WriteHeader(MemoryStream s, long size)
        {
            s.WriteByte(9);
            s.WriteByte(0);

            s.WriteByte(1);
            s.WriteByte(0);

            s.WriteByte((byte)size);
            s.WriteByte((byte)(size >> 8));
            s.WriteByte((byte)(size >> 16));
            s.WriteByte((byte)(size >> 24));
        }

		internal override int PrintByteArray()
		{
            int ret = Described();
			if (ret == 0) return 0;
			int Linked = 0;
			// Counts the continuation records. With 20000 bytes, Linked is 1 + (20000 - 8220 - 1)
			// / 8212 = 2, so the total is 20000 + 4 * 3 = 20012 bytes including three record
			// headers. Data of 8220 bytes or fewer needs no continuation.
			if (SavedData.Length > MaxFirstRecordData) Linked = 1 + (SavedData.Length - MaxFirstRecordData - 1) / MaxContinueData;
			return ret + 4 * (1 + Linked); 
		} 

		internal override int Described()
		{
			// The converted data is built once and cached, and later calls reuse it.
			if (SavedData == null) SavedData = GetBiffData();
			return SavedData.Length;
		}

        internal override void FindKey(ProductsModule Writer, DockToolButton SaveData, int Row)
		{
			if (SavedData == null) SavedData = GetBiffData();
			if (SavedData.Length == 0) return;

			int LastByteToCopy = SavedData.Length;
			int Copied = 0;
			Writer.MiDarkBlue(0xE9, (ushort)Math.Min(LastByteToCopy, MaxFirstRecordData));
            Writer.IsExtension(SavedData, Math.Min(LastByteToCopy, MaxFirstRecordData));

			// After the first record, both counters move by the full first-record limit even when
			// less was written. This drives LastByteToCopy to zero or below and ends the loop.
			LastByteToCopy -= MaxFirstRecordData;
			Copied += MaxFirstRecordData;

			while (LastByteToCopy > 0)
			{
				// Each continuation carries at most 8212 bytes, starting at offset Copied.
				Writer.MiDarkBlue(0x3C, (ushort)Math.Min(LastByteToCopy, MaxContinueData));
				Writer.FromStringTest(SavedData, Copied, Math.Min(LastByteToCopy, MaxContinueData));
				LastByteToCopy -= MaxContinueData;
				Copied += MaxContinueData;
			}
		}

        internal byte[] SerializeStack(out TXlsImgType ImgType)
		{
			ImgType = AllowPre;
			// A non-bitmap file given with its type is returned as is. Otherwise the header is
			// stripped when present and EnterMode detects the type, giving null when the type
			// stays Unknown.
			if (!HasHeader && AllowPre != TXlsImgType.Bmp) return Data;

            byte[] ret = HasHeader ? ImageUtils.GetStart(Data, 8) : Data;
			ImgType = TXlsImgType.Unknown;
			byte[] img = ULongLiteral.EnterMode(ret, out ImgType);
			if (ImgType == TXlsImgType.Unknown) return null;
			return img;
		}
		#endregion 

	}
	#endregion

	#region Application
	internal class Application : LayerManager
	{
		internal Application(int Id, byte[] Data, PortsHelper Continue): base(Id, Data, Continue)
		{
		}
	}
	#endregion

	#region Statistics
	internal class Statistics : LayerManager
	{
        internal Statistics(int Id, byte[] Data, PortsHelper Continue) : base(Id, Data, Continue)
		{
		}
	}
	#endregion

	#region ResourceTypeIs
	internal sealed class ResourceTypeIs : StringCoda
	{
		#region Variables
		/// <summary>
		/// Packed value: bit 0 flags a division by 100, bit 1 selects the integer form over the
		/// float form, and the other 30 bits hold the value.
		/// </summary>
		internal int HexFloatUpper;
		#endregion

		#region Constructors
		internal ResourceTypeIs(byte[] Data): base()
		{
			// The packed value is read from offset 6 of the record data.
			HexFloatUpper = BitConverter.ToInt32(Data, 6);
		}

		internal ResourceTypeIs(double Value): base()
		{
            // A number that cannot be packed raises ErrInvalidCellValue, with the number formatted
            // in the current culture.
            if (!JoinTest(Value, ref HexFloatUpper)) FlxMessages.ThrowException(FlxErr.ErrInvalidCellValue, Value.ToString(CultureInfo.CurrentCulture));
		}
		#endregion

		#region Overrides

		internal override int SizeOnDisk
		{
			get
			{
				return 638;
			}
		}

		internal override byte NameContains()
		{
			return 3;
		}

        internal override object GetSafeField(SystemAccount Context, ref MvxSettings Settings)
		{
            return EqualityTests();
		}

        internal override double TestLinqWhere(out TCellType CellType, out TFlxFormulaErrorValue ErrorValue)
		{
			CellType = TCellType.Number;
			ErrorValue = (TFlxFormulaErrorValue)255;
			return EqualityTests();
		}

        internal double EqualityTests()
		{
			double Result = 0;
            // Integer form: an arithmetic shift drops the two flag bits. For example, 22 gives 5,
            // and 23 gives 5 / 100 = 0.05 after the check below.
            if ((HexFloatUpper & 0x00000002) == 0x0000002)
            {
               Result = HexFloatUpper >> 2;
            }
            else
            {
               // Float form: the masked 32 bits go to TestBlobSAS at offset 4 of a zeroed 8-byte
               // buffer, which is then read as a double.
               uint Error = (uint) (HexFloatUpper & 0xFFFFFFFC);
               byte[] ResTmp = new byte[8];
               KeyProcessor.TestBlobSAS(ResTmp, 4, Error);
               Result = BitConverter.ToDouble(ResTmp, 0);
            }
			if ((HexFloatUpper & 0x00000001) == 0x0000001) return Result / 100;
		 	return Result;
        }

		internal static bool JoinTest(double Value, ref int Rk)
		{
			if (Value == 0) Value = 0; //changes negative zero to zero.
			// The first pass tries the value as is, and the second tries the value times 100,
			// which sets bit 0 when it succeeds.
			for (byte j = 0; j < 2; j++)
			{
				double TestValue = Value * (1 + 99*j); //1 or 1 + 99 = 100
				if (double.IsInfinity(TestValue) || double.IsNaN(TestValue)) return false;

				byte[] A = BitConverter.GetBytes(TestValue);

				// When MakeRed(A, 0) is zero and the two lowest bits of byte 4 are clear, bytes 4
				// to 7 become the packed value, with j added as the divide-by-100 flag.
				if (KeyProcessor.MakeRed(A, 0) == 0 && ((A[4] & 0x03) == 0x0))
				{
					A[4] += (byte)j;
					Rk = BitConverter.ToInt32(A, 4);
					return true;
				}

				const long MaxValue = (1L << 29) - 1;
				// Whole numbers from -2^29 to 2^29 - 1 that the float form rejected are stored
				// shifted left by two with bit 1 set, plus j. For example, 7 in the second pass
				// becomes (7 << 2) + 1 + 2 = 31, which EqualityTests reads back as 7 / 100.
				if (Math.Floor(TestValue) == TestValue && (TestValue <= MaxValue) && (TestValue >= -MaxValue - 1))
				{
					Rk = (Convert.ToInt32(TestValue) << 2) + j + 2;
					return true;
				} 
			}
			return false;
		}

		internal static bool IgnoreProperty(double Value)
		{
			int t = 0;
			return JoinTest(Value, ref t);
		}


		protected override RopeTextSource RemoveInstance(MessageSender Sender)
		{
			ResourceTypeIs ret =  (ResourceTypeIs)(object)base.RemoveInstance(Sender);
			ret.HexFloatUpper = HexFloatUpper;
			return ret;
		}

        internal override void FindKey(ProductsModule Writer, DockToolButton SaveData, int Row)
		{
			Writer.ShowInternal(HexFloatUpper);
		}

        internal override void BatchInsertAPM(TextAnalysis Target, int Index, CaptureNetwork Context)
        {
            double Value = EqualityTests();
            Target.OnChanged(BitConverter.GetBytes(Value), 0, 8);
        }
      
        internal override int Described()
		{
			return base.Described() + 4; //Value
        }

        internal override void SetSortMode(ProductsModule Writer, DockToolButton SaveData, int Row, int Col, int XF, int DataSize) 
		{
			ChangeType(Writer, SaveData, Row, Col, XF, DataSize, HexFloatUpper); 
		}

        internal static void ChangeType(ProductsModule Writer, DockToolButton SaveData, int Row, int Col, int XF, int DataSize, int Rk)
		{
			// The record length excludes the 4 bytes of record header that DataSize counts.
			Writer.MiDarkBlue(0xBD, (ushort)(DataSize - 4)); 
			// The row goes in the low 16 bits and the column in the high 16 bits, so row 3, column
			// 2 gives 0x00020003.
			Writer.AssetRewrite((ushort)Row + ((uint)(ushort)Col << 16));
			Writer.CommitSingle(SaveData.ZeroInOneOut(XF));
			Writer.ShowInternal(Rk);
		}

        internal override void AddInterfaces(ProductsModule Writer, int XF, DockToolButton SaveData) 
		{
            TestOutReplace(Writer, XF, SaveData, HexFloatUpper); 
		}

        internal static void TestOutReplace(ProductsModule Writer, int XF, DockToolButton SaveData, int Rk)
        {
            Writer.CommitSingle(SaveData.ZeroInOneOut(XF));
            Writer.ShowInternal(Rk);
        }

        internal override void SetPoolSize(ProductsModule Writer, int Col, int XF, DockToolButton SaveData) 
		{
			DoSwitch(Writer, Col, XF, SaveData, HexFloatUpper); 
		}

        internal static void DoSwitch(ProductsModule Writer, int Col, int XF, DockToolButton SaveData, int Rk)
        {
            UrlStatus.PrintFloat(Col);
            Writer.CommitSingle(SaveData.ZeroInOneOut(XF));
            Writer.IsExtension(BitConverter.GetBytes(Rk), 4);
            Writer.CommitSingle((ushort)Col);
        }

        internal override int SetRhc()
        {
            return PrintByteArray();
        }

        internal override int AtSecond()
        {
            return 6;
        }

        internal override int AddBorder()
        {
            return 8;
        }

        internal override void Close3(DummyTypes Writer, int Index, SeatTypeName Context, FetchResponse Options)
        {
            double Result = EqualityTests();

            // The value is written as an ISO 8601 date with type "d" only when Options.Bindings is
            // set and the value is at least 0 and below 2958466. NaN fails the range test and is
            // written as a plain number.
            if (!Options.Bindings || !(Result >= 0) || !(Result < 2958466))
            {
                Writer.GetMethodInfo("v", Result);
                return;
            }
            Writer.SendPhone("t", "d");
            Writer.MultipleTags("v", FlxDateTime.ToISO8601Local(Result, Options.Chosen));
        }

        #endregion 
    }
	#endregion

	#region ShapeTool
    internal class ShapeTool : JobWrapper
	{
        internal ShapeTool(int Id, byte[] Data, PortsHelper Continue) : base(Id, Data, Continue)
		{
		}

		internal int FillColor
		{
			get
			{
				return DoInsert(4);
			}
		}
	}
	#endregion

	#region StoreResponses
    internal class StoreResponses : JobWrapper
	{
        internal StoreResponses(int Id, byte[] Data, PortsHelper Continue) : base(Id, Data, Continue)
		{
		}

		internal int BodyHandler
		{
			get
			{
				return DoInsert(4);
			}
		}
	}
	#endregion

	#region EnumMember
	internal class EnumMember : JobWrapper
	{
        internal EnumMember(int Id, byte[] Data, PortsHelper Continue) : base(Id, Data, Continue)
		{
        }

		#region Methods
        internal TRTFRun[] Bitpos()
		{
			// The run count is at offset 0, followed by two 2-byte fields per run starting at
			// offset 2. For two runs, that means offsets 2 and 4, then 6 and 8. A count of zero or
			// less gives null.
			int Count = DoInsert(0);
			if (Count <= 0) return null;
			TRTFRun[] ret = new TRTFRun[Count];
			int j = 2;

			for (int I = 0; I <ret.Length; I++)
			{
				ret[I].FirstChar = DoInsert(j);
				j +=2;

				ret[I].FontIndex = DoInsert(j);
				j +=2;
			}

			return ret;
        }
		#endregion

		#region Overrides

        internal override RopeTextSource LineUp3(ValueResolver Resolver, MessageSender Sender)
        {
            EnumMember tmp = (EnumMember)(object)base.LineUp3(Resolver, Sender);

            ObjectData SourceData = Sender.LessEqual;
            ObjectData DestData = Sender.SecDecl;

            StaticContent.JsonInput2(2, 4, SourceData, DestData, LChevron, ref tmp.LChevron);

            return tmp;

        }
		#endregion
	}
	#endregion

	#region Watcher

    internal class Watcher : JobWrapper
	{
		[Borrower] 
		private UIntLiteral LabelValue;
        internal Watcher(int Id, byte[] Data, PortsHelper Continue) : base(Id, Data, Continue)
		{
		}

		private bool FindPort()
		{
			if (LabelValue != null) return true;
			LabelValue = GetFloat<UIntLiteral>();
			if (LabelValue == null) return false;
			return true;
		}

		internal long LowestSeqNo
		{
			get
			{
				return LoadFromJson(0);
			}
		}

		internal long RelevantFormat
		{
			get
			{
				return LoadFromJson(4);
			}
		}

		internal long ResponseLength
		{
			get
			{
				return LoadFromJson(8);
			}
		}

		internal long RemoteUsername
		{
			get
			{
				return LoadFromJson(12);
			}
		}

		internal int OpenFolder(TakeClause Context)
		{
			// When that record is missing, or when TestLengthTwo fails, the value comes from
			// RightsFor.
			if (!FindPort()) return RightsFor();
			if (!LabelValue.TestLengthTwo()) return RightsFor();
			return LabelValue.UnscaleScalar();
		}

		private byte RightsFor()
		{
			PushNegation Position = GetFloat<PushNegation>();
			// A PushNegation record whose start point has bit 0 clear gives 7. Otherwise the
			// result is byte 16 of this record's data.
			if (Position != null && ((byte) Position.GetStartPoint() & 1) == 0) return 7;
			return LChevron[16];
		}

		internal bool ShouldNotExist(TakeClause Context)
		{
			for (int i = 0; i < FieldOfView.OuterSelector; i++)
			{
				// The first ByteArrayClass in FieldOfView that matches all these fields decides
				// the answer from its byte 24. If none matches, the result falls back to whether
				// OpenFolder returns 7.
				if (FieldOfView[i] is ByteArrayClass Record && Record.PublishedDate >= 10 && Record.NormalizedUri == 15 && Record.LChevron[20] == 2 && KeyProcessor.FullPath(Record.LChevron, 22) == 47)
				{
					return Record.LChevron[24] == 1;
				}
			}

            return OpenFolder(Context) == 7;
		}

		internal int CorEval2
		{
			get
			{
				return DoInsert(18);
			}
		}
		public int MemberProvider
		{
			get
			{
				// Returns the masked bit, 4 or 0, not a boolean.
				return CorEval2 & 0x4;
			}
        }

		public int ShouldBeMapped
		{
			get
			{
				// Returns the masked bit, 8 or 0.
				return CorEval2 & 0x8;
        }
        }
		public TChartRelativeRectangle TestOneAddress()
		{
			// The four stored values are divided by 4000 to give fractions of the chart area.
			return new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, 
				TChartLayoutMode.Factor, TChartLayoutMode.Factor, 
				LowestSeqNo / 4000.0, RelevantFormat / 4000.0,
				ResponseLength / 4000.0, RemoteUsername / 4000.0); 
		}

        public TChartRelativeRectangle? ParsePredicate()
        {
            // Returns null when no UIntLiteral record is found.
            if (!FindPort()) return null;

            return LabelValue.Inverse();
        }
	}
	#endregion
}
