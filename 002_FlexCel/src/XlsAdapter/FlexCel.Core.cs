/*
 * Reads and writes binary workbook records. One record reads a 16-bit entry count followed by that
 * many fixed-size entries into a graph object. A generic sorted list keeps entries up to a cap,
 * finds them by binary search, and writes them as one record, either all of them or a cell range
 * chosen by a subclass. It can also report the byte size it will write, under the same cap.
 * Another record builds a fixed 204-byte encryption header from a key, a salt and a verifier, and
 * checks the algorithm fields of an incoming header.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class NLogLogger: ParseException
    {
        internal NLogLogger(int CacheEnabled, byte[] BlargPlus3, Facebook IsDeferred)
            : base(CacheEnabled, BlargPlus3, IsDeferred)
        {
        }

        /// <summary>
        /// Reads a 2-byte entry count, then that many entries of NodeData.ConferenceName bytes
        /// each, and passes each one through a new FubuFile into MessageLog.ConvertCatch. The
        /// reader state r and i goes by ref to every ClassInit call, so each read can carry on from
        /// where the previous one stopped.
        /// </summary>
        internal void ImportMethod(InPlaceControl IsStarted, GraphVizGraph MessageLog)
        {
            int i = 0;
            InPlaceControl r = IsStarted;
            
            byte[] empty = new byte[2];
            DtoChildObject.ClassInit(
            ref r, ref i, empty);
            // One buffer is allocated here and refilled for every entry instead of allocating one
            // per entry.
            byte[] recName = new byte[NodeData.ConferenceName];
            // The count is unsigned 16-bit, so 0 to 65535 entries; a zero count reads nothing
            // further. The loop refills recName, not empty, so the bound does not change while it
            // runs.
            for (int weapons = 0; weapons < BitConverter.ToUInt16(empty, 0); weapons++)
            {
                FubuFile ts = new FubuFile();

                DtoChildObject.ClassInit(
                ref r, ref i, recName);
                ts.GenerateProcId(recName, false);
                MessageLog.ConvertCatch(ts);
            }
        }
    }

    internal class BoxedCast: ParseException
    {
        internal BoxedCast(int OneTimeMode, byte[] ThirdItem, Facebook Favorited)
            : base(OneTimeMode, ThirdItem, Favorited)
        {
            
        }
    }

    internal class SymbolWriter: InPlaceControl
    {
        /// <summary>
        /// Stride in bytes between repeated groups of three 16-bit values that follow the value at
        /// offset 0.
        /// </summary>
        private const int DefinesDescr = 6;

        internal SymbolWriter(int LockToken, byte[] Dropped, Facebook SystemState)
            : base(LockToken, Dropped, SystemState)
        {
            
        }

        internal int Street1
        {
            get { return base.ProcessConnect(0); }
        }

        /// <summary>
        /// Group n is read at offsets 2+6n, 4+6n and 6+6n; for n = 1 those are 8, 10 and 12.
        /// </summary>
        internal GoogleGraph ResetHistogram(int IsMetaData)
        {
            return new GoogleGraph(base.ProcessConnect(2 + IsMetaData * SymbolWriter.DefinesDescr),
                base.ProcessConnect(4 + IsMetaData * SymbolWriter.DefinesDescr),
                base.ProcessConnect(6 + IsMetaData * SymbolWriter.DefinesDescr), true, false);
        }

        internal int SetRegisters(int Bounds)
        {
            return base.ProcessConnect(2 + Bounds * SymbolWriter.DefinesDescr);
        }
    }

    internal abstract class EnumType<T>: DeviceHelpers where T: SearchResult
    {
        /// <summary>
        /// Maximum number of entries that may be written.
        /// </summary>
        protected int Declined;
        protected int IdleWatch;
        /// <summary>
        /// True while the list is known to be sorted; any write through the indexer clears it, and
        /// the next search sorts again.
        /// </summary>
        protected bool NoBuffering;
        /// <summary>
        /// Reusable search key; TestCommit sets only its AsOfUtc before each binary search.
        /// </summary>
        protected T CchBuffer;
        protected List<T> ConverterType;

        public abstract void GetHeapSizes(int DataType, int RewriteHtml, int Param1, bool IsLast);

        internal EnumType(int Tagline)
        {
            Declined = Tagline;
            NoBuffering = false;
            ConverterType = new List<T>();
        }

        /// <summary>
        /// Replacing an element can break the order, so the sorted flag is cleared here.
        /// </summary>
        protected void ClearWith(T KindName, int DefaultToken)
        {			
            ConverterType[DefaultToken] = KindName;
            NoBuffering = false;
        }

        internal T this[int TestUtterances]
        {
            get
            {
                return ConverterType[TestUtterances];
            }
            set
            {
                ClearWith(value, TestUtterances);
            }
        }

        public SearchResult Interrupt(int Ethnicity)
        {
            return ConverterType[Ethnicity];
        }

        public int GetRecordCount()
        {
            return ConverterType.Count;
        }

		/// <summary>
		/// Returns the count clamped to the cap: 5 entries with a cap of 3 gives 3, and 2 entries
		/// give 2.
		/// </summary>
		public int ProcessStream()
		{
			if (ConverterType.Count >= Declined)
				return Declined;
		
			return ConverterType.Count;
		}

		public bool AfterTestRun()
		{
			return ConverterType.Count > Declined;
		}

        internal void RespondNull()
        {
            ConverterType.Clear();
        }

        internal void VisitPredicate()
        {
            // Uses the default comparer of T, so the order of entries is whatever T's comparison
            // defines.
            ConverterType.Sort();
            NoBuffering = true;
        }

        /// <summary>
        /// Returns true when an entry with key Studio exists, and puts its index in ModelBinders.
        /// Otherwise ModelBinders gets the insertion point. BinarySearch returns the bitwise
        /// complement of the insertion point, so -3 becomes index 2.
        /// </summary>
        internal bool TestCommit(int Studio, out int ModelBinders)
        {
            if (!NoBuffering)
                VisitPredicate();

            CchBuffer.AsOfUtc = Studio;
            ModelBinders = ConverterType.BinarySearch(0,
                ConverterType.Count, 
                CchBuffer,
                null);
            
            bool xlsLevel = (ModelBinders >= 0);
            if (ModelBinders < 0)
                ModelBinders = ~ModelBinders;
            return xlsLevel;
        }

        /// <summary>
        /// Writes a record: header with id IdleWatch and data size 2 + count * ConnectionPool, then
        /// a 16-bit count, then each entry's bytes starting at index HotelTypes. A count of zero
        /// writes nothing at all. That matches EndExecute, which gives size 0 for zero entries.
        /// </summary>
        private void FindNestedType(OemSymbol Sharing, LogEnabler IsReference, int HotelTypes, int Asserted)
        {
            if (Asserted > 0)
            {
                VisitPredicate();
                int count = Asserted;
                Sharing.IsHostInList((ushort)IdleWatch,
                    (ushort)(2 + Asserted * SearchResult.ConnectionPool));
                Sharing.AddRight((ushort)(count));
                for (int index = HotelTypes; index < HotelTypes + Asserted; index++)
                    Sharing.TestSQLite10(ConverterType[index].SkipAndTake(), SearchResult.ConnectionPool);
            }
        }

        /// <summary>
        /// Default: no range selection, so the start is -1 and the count stays 0, and
        /// GetTypesString then writes nothing. Overrides fill in the start and count for the given
        /// range.
        /// </summary>
        protected virtual void MissingJson(FlexCel.Core.TXlsCellRange Difference, ref int UseXmlEncoding, ref int UpdateDelay)
        {
            VisitPredicate();
            UseXmlEncoding = -1;
        }


		/// <summary>
		/// Total bytes that FindNestedType writes for n entries: the 4-byte record header, the
		/// 2-byte count and n entries of ConnectionPool bytes. Zero entries mean no record.
		/// </summary>
		internal static long EndExecute(int ExpectedType)
		{
			if (ExpectedType == 0) return 0;
			return 6 + ExpectedType * SearchResult.ConnectionPool;
		}

        /// <summary>
        /// A null range writes the whole list; otherwise only the part the subclass picks for the
        /// range.
        /// </summary>
        internal void CollapseLines(OemSymbol Occupied, LogEnabler CurrentPC, FlexCel.Core.TXlsCellRange Extends)
        {
            if (Extends == null)
            {
                DoRegistration(Occupied, CurrentPC);
                return;
            }

            GetTypesString(Occupied, CurrentPC, Extends);
        }
		internal void DoRegistration(OemSymbol String2, LogEnabler RawValues)
		{
			// Above the cap, the flag on RawValues turns the overflow into an exception. Without
			// it, the overflow is only traced, and ProcessStream below limits the output to the
			// first Declined entries.
			if (GetRecordCount() > Declined)
			{
				if (RawValues.DBDatabase)
					XlsMessages.ThrowException(XlsErr.ErrTooManyPageBreaks);
				if (FlexCel.Core.FlexCelTrace.Enabled) FlexCel.Core.FlexCelTrace.TestNotEquals(new FlexCel.Core.TXlsTooManyPageBreaksError(XlsMessages.GetString(XlsErr.ErrTooManyPageBreaks), String2.PostField));

			}
			FindNestedType(String2, RawValues, 0, ProcessStream());
		}

		internal void GetTypesString(OemSymbol IsLcid, LogEnabler LastResult, FlexCel.Core.TXlsCellRange IncludeOutput)
		{
			int rangeResults = 0;
			int iPageCount = 0;
			MissingJson(IncludeOutput, ref rangeResults, ref iPageCount);

			// Same overflow rule as DoRegistration, but the count from MissingJson is clamped here
			// directly because it does not come from ProcessStream.
			if (iPageCount > Declined)
			{
				if (LastResult.DBDatabase)
					XlsMessages.ThrowException(XlsErr.ErrTooManyPageBreaks);
				else 
				{
					iPageCount = Declined;
				}

                if (FlexCel.Core.FlexCelTrace.Enabled) FlexCel.Core.FlexCelTrace.TestNotEquals(new FlexCel.Core.TXlsTooManyPageBreaksError(XlsMessages.GetString(XlsErr.ErrTooManyPageBreaks), IsLcid.PostField));
			}
			
			FindNestedType(IsLcid, LastResult, rangeResults, iPageCount);
		}

        /// <summary>
        /// Predicts the byte size that CollapseLines writes for the same range argument.
        /// </summary>
        internal long LastIndexOf(FlexCel.Core.TXlsCellRange IsExpando)
        {
            if (IsExpando == null) return AssertError();
            return FinilizeStatus(IsExpando);
        }

        internal long AssertError()
        {
            return EnumType<T>.EndExecute(ProcessStream());
        }

        internal long FinilizeStatus(FlexCel.Core.TXlsCellRange ReadCallCount)
        {
            int rangeResults = 0; int iPageCount = 0;
            MissingJson(ReadCallCount, ref rangeResults, ref iPageCount);
            // Clamps without throwing, so the size matches what the non-throwing write path
            // outputs.
            if (iPageCount > Declined) iPageCount = Declined;

            return EnumType<T>.EndExecute(iPageCount);
        }
    }

    internal class Entity: TSharedBorderList
    {
        internal Entity(int Rights, byte[] Slider, Facebook IsForwardRef)
            : base(Rights, Slider, IsForwardRef)
        {

        }
    }

    internal class Evaluator: DirtyFlagMap
    {
        internal Evaluator(int HmacLength, byte[] Fullscreen, Facebook FullyTrusted)
            : base(HmacLength, Fullscreen, FullyTrusted)
        {
        }

        /// <summary>
        /// Empty record with id 221 and two zero data bytes.
        /// </summary>
        internal Evaluator()
            : base(221, new byte[2], null)
        {
        }
    }

    internal class ReadPreference : InPlaceControl
    {
        internal string CancelMessages;
        internal string WorkProfile;
        internal string CompileContext;
        internal int Csharp3;

        internal ReadPreference(int MasterStatus, byte[] SmtpPort, Facebook InsertionTime)
            : base(MasterStatus, SmtpPort, InsertionTime)
        {
        }

        /// <summary>
        /// Record id 19 with a 2-byte value that starts at zero.
        /// </summary>
        internal ReadPreference()
            : base(19, new byte[2], null)
        {

        }

        internal ReadPreference(int CuisinesIndian)
            : this()
        {
            AssertJArray(0, CuisinesIndian);
        }

        internal ReadPreference(string TryToken, string BuiltinType, string DateRangeType, int StatusBarText)
            : this()
        {
            CancelMessages = TryToken;
            WorkProfile = BuiltinType;
            CompileContext = DateRangeType;
            Csharp3 = StatusBarText;
        }

        /// <summary>
        /// Clears all string fields. A null or empty text stores 0; any other text stores the value
        /// XmlExtensions.IsMetastream computes from it.
        /// </summary>
        internal void RemapToken(string Nester)
        {
            CancelMessages = null;
            WorkProfile = null;
            CompileContext = null;
            Csharp3 = 0;
            if (Nester == null || Nester.Length == 0)
            {

                AssertJArray(0, 0);
                return;
            }

		    AssertJArray(0, XmlExtensions.IsMetastream(Nester));
        }

        internal int GetJoinClauses()
        {
            return ProcessConnect(0);
        }

        internal bool UserQuestion
        {
            get { return ProcessConnect(0) != 0; }
        }

        internal bool AreSame
        {
            get { return !string.IsNullOrEmpty(WorkProfile); }
        }

        /// <summary>
        /// True when either the stored 16-bit value is nonzero or WorkProfile holds text.
        /// </summary>
        internal bool RequestedSeats
        {
            get { return UserQuestion || AreSame; }
        }

        /// <summary>
        /// The base copy only carries the record data, so the four extra fields are copied onto the
        /// clone by hand.
        /// </summary>
        protected override OrderDtoString ASeqIEnumWorks(TConditionalFormatList HasInput)
        {
            ReadPreference rpp = (ReadPreference)(object) base.ASeqIEnumWorks(HasInput);
            rpp.CancelMessages = CancelMessages;
            rpp.WorkProfile = WorkProfile;
            rpp.CompileContext = CompileContext;
            rpp.Csharp3 = Csharp3;
            return rpp;
        }
    }

    internal class NotReallyAView : TcpAuthRequest
    {
        /// <summary>
        /// Length in bytes of the salt written into the header.
        /// </summary>
        private const int GripSize = 16;

        private static readonly byte[] FindPrevious = new byte[]{ // "Microsoft Enhanced Cryptographic Provider v1.0"
                                                 0x4D, 0x00, 0x69, 0x00, 0x63, 0x00, 0x72, 0x00, 0x6F, 0x00, 0x73,
                                                 0x00, 0x6F, 0x00, 0x66, 0x00, 0x74, 0x00, 0x20, 0x00, 0x45, 0x00,
                                                 0x6E, 0x00, 0x68, 0x00, 0x61, 0x00, 0x6E, 0x00, 0x63, 0x00, 0x65,
                                                 0x00, 0x64, 0x00, 0x20, 0x00, 0x43, 0x00, 0x72, 0x00, 0x79, 0x00,
                                                 0x70, 0x00, 0x74, 0x00, 0x6F, 0x00, 0x67, 0x00, 0x72, 0x00, 0x61,
                                                 0x00, 0x70, 0x00, 0x68, 0x00, 0x69, 0x00, 0x63, 0x00, 0x20, 0x00,
                                                 0x50, 0x00, 0x72, 0x00, 0x6F, 0x00, 0x76, 0x00, 0x69, 0x00, 0x64,
                                                 0x00, 0x65, 0x00, 0x72, 0x00, 0x20, 0x00, 0x76, 0x00, 0x31, 0x00,
                                                 0x2E, 0x00, 0x30, 0x00, 0x00, 0x00
                                             };

        private readonly NilExpr SecureConfig;
        private readonly AdoOptions SubKey;
        /// <summary>
        /// Reused 4-byte buffer that carries the value passed to IsDataReader.
        /// </summary>
        private readonly byte[] TempDir = new byte[4];


        private NotReallyAView()
        {
        }

        internal NotReallyAView(int TestStream, byte[] CreatedForm, byte[] AlsoInPath, byte[] NamedProperty)
            : this()
        {
            int keyBits;

            // Key lengths outside 40 to 128 bits fall back to 40. The byte length is bits / 8, so
            // 56 gives 7 bytes and 200 gives 40 bits, which is 5 bytes.
            if (TestStream < 40 || TestStream > 128) keyBits = 40;
            else keyBits = TestStream;
            SubKey = new FlexCel.Core.QueryViewModel(CreatedForm, keyBits / 8);
            SecureConfig = new NilExpr(AlsoInPath, NamedProperty);
        }

        internal override bool TestMethod1(string Employee)
        {
            // An empty password is replaced by a fixed built-in string before it is checked.
            if (Employee.Length == 0)
                Employee = "VelvetSweatshop";
            return HasEvents(Employee);
        }

        internal NotReallyAView(string WaitingForLock, bool NullableGuid)
            : this()
        {
            // Creates a 16-byte salt, derives the key from the password and salt through
            // UIModes.SetData, and then builds the verifier from that key.
            SubKey = new FlexCel.Core.QueryViewModel(MemoryResponse.GetScanner(NotReallyAView.GripSize), NotReallyAView.GripSize);
            UIModes.SetData(WaitingForLock, SubKey);
            SecureConfig = new NilExpr(SubKey);
        }

        internal override int FindSetting()
        {
            return 204;
        }

        /// <summary>
        /// Layout: record header 0x2F at 0, data size 200 at 2, version words at 4 to 8, flags at
        /// 10, header size at 14, and a header block from 18. Inside that block come flags again,
        /// extra size, algorithm ids, key size and provider type, 8 bytes of padding, and the
        /// provider name from offset 50. The 126-byte header size spans offsets 18 to 144, where
        /// the 94-byte name ends.
        /// </summary>
        internal override byte[] SendRaw()
        {
            byte[] r = new byte[FindSetting()];

            FlexCel.Core.HexFixture.OnLeaveScript(r, 0, 0x2F); //Header
            FlexCel.Core.HexFixture.OnLeaveScript(r, 2, FindSetting() - 4); //Record size, without header and recsize

            FlexCel.Core.HexFixture.OnLeaveScript(r, 4, 0x1);
            FlexCel.Core.HexFixture.OnLeaveScript(r, 6, 0x4);
            FlexCel.Core.HexFixture.OnLeaveScript(r, 8, 0x2);

            int flags = 4;
            FlexCel.Core.HexFixture.SetLifetime(r, 10, flags);
            FlexCel.Core.HexFixture.SetLifetime(r, 14, 126L); //Header size
            int i = 18;
            FlexCel.Core.HexFixture.SetLifetime(r, i, flags);
            i += 4;
            i += 4; //Size extra, 0

            FlexCel.Core.HexFixture.SetLifetime(r, i, 0x6801L); //CALG_RC4
            i += 4;

            FlexCel.Core.HexFixture.SetLifetime(r, i, 0x8004L); //CALG_SHA1
            i += 4;

            FlexCel.Core.HexFixture.SetLifetime(r, i, 128L); //Key size
            i += 4;

            FlexCel.Core.HexFixture.SetLifetime(r, i, 1L); //Provider type
            i += 4;

            // These 8 bytes stay at zero because a new array starts zeroed.
            i += 8; // 0 + 0 padding

            //Next is the _encryptionProvider name.
            Array.Copy(NotReallyAView.FindPrevious, 0, r, i, NotReallyAView.FindPrevious.Length);
            i += NotReallyAView.FindPrevious.Length;

            //Here is the _saltSize
            FlexCel.Core.HexFixture.SetLifetime(r, i, 16L);
            i += 4;
            //Here is the _randomSalt
            Array.Copy(SubKey.AttributeRole, 0, r, i, NotReallyAView.GripSize);
            i += NotReallyAView.GripSize;
            //Next is _encryptedVerifier
            Array.Copy(SecureConfig.SnException, 0, r, i, SecureConfig.SnException.Length);
            i += SecureConfig.SnException.Length;

            //Here is the _encryptedVerifierHashSize
            FlexCel.Core.HexFixture.SetLifetime(r, i, 20L);
            i += 4;
            Array.Copy(SecureConfig.FullProperty, 0, r, i, 20);
            i += 20;

            // With a 16-byte verifier and a 20-byte hash the running offset ends exactly at 204.
            // Any other verifier length throws an internal error.
            if (i != FindSetting())
                FlxMessages.ThrowException(FlxErr.ErrInternal);

            return r;
        }

        private bool HasEvents(string IsPaused)
        {
            return SecureConfig.TestSetAll(IsPaused, null, SubKey, 0);
        }

        /// <summary>
        /// Puts OptionName into the shared 4-byte buffer and passes it to SubKey.ShowMenu. It then
        /// hands SubKey's UserInitiated and Conflict values to FieldMapped.AddWarningOnly.
        /// </summary>
        protected override void IsDataReader(uint OptionName, byte[] IsOnce)
        {
            FlexCel.Core.HexFixture.SetLifetime(TempDir, 0, OptionName);
            SubKey.ShowMenu(TempDir, null);
            FieldMapped.AddWarningOnly(SubKey.UserInitiated, SubKey.Conflict);
        }


        /// <summary>
        /// Offsets here are 4 lower than in SendRaw because this buffer starts after the record
        /// header. Offset 14 is the second flags field, 22 the cipher id and 26 the hash id. The
        /// mask 0x34 with expected value 4 requires bit 0x04 set and bits 0x10 and 0x20 clear.
        /// </summary>
        internal static void InDevelopment(byte[] OmitRootObject)
        {
            if ((FlexCel.Core.HexFixture.ApplyWith(OmitRootObject, 14) & 0x34) != 4)
                XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);

            if (FlexCel.Core.HexFixture.CloseInput(OmitRootObject, 22) != 0x6801) //CALG_RC4
                XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);

            if (FlexCel.Core.HexFixture.CloseInput(OmitRootObject, 26) != 0x8004) //CALG_SHA1
                XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);

            FlexCel.Core.HexFixture.CloseInput(OmitRootObject, 34);
        }
    }
}
