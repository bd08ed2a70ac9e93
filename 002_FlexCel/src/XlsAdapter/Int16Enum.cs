/*
 * Parses a byte buffer into typed sub-records and keeps them in one list, ordered by a fixed rank
 * per record token, with a dictionary from token to list index that every insert and removal keeps
 * in sync. The constructor walks the buffer, and its handling of some tokens needs sub-records
 * parsed earlier (MultiView, SettingFilter). Flag properties read and write bits in the 16-bit
 * values of particular sub-records. SimpleLinq writes a record with id 93 whose size is the sum of
 * the sub-record sizes, followed by each sub-record in list order.
 */
using System.Collections.Generic;
using System;
using FlexCel.Core;
using System.Runtime.CompilerServices;

namespace FlexCel.XlsAdapter
{
	internal class Int16Enum: OneRowTable
	{
		/// <summary>
		/// Each sub-record starts with a 16-bit token and a 16-bit body size, so the loop normally
		/// advances by size + 4; `this()` has already created the list and dictionary.
		/// </summary>
		internal Int16Enum(int IsConditional, byte[] HasGet, NodeHelper ConfigPath, ResourceBuffer TokenValidator, TSheetOptionsRecord ExpectedUser): this()
		{
			IsDismissed = ExpectedUser;

			for (int i = 0; i < HasGet.Length;)
			{
				TBiff2To4NoteRecord RecordToken = (TBiff2To4NoteRecord)FlexCel.Core.FakeRegistry.TestMapUInt16(HasGet, i);

				// An Undefined token ends parsing, and everything from here to the end of the
				// buffer is kept as one raw sub-record.
				if (RecordToken == TBiff2To4NoteRecord.Undefined)
				{
					CreatePipeline(new TriggerStatus(HasGet, i, HasGet.Length - i));
					i = HasGet.Length;
					break;
				}

				int RecordSize = FlexCel.Core.FakeRegistry.TestMapUInt16(HasGet, i + 2);

				switch (RecordToken)
				{
					case TBiff2To4NoteRecord.ViewCode:
					case TBiff2To4NoteRecord.ColorInLow:
					case TBiff2To4NoteRecord.SourceStep:
						// The parser starts at the size field; the advanced position is not used,
						// since the loop moves on by RecordSize + 4.
						int HeaderID1 = i + 2;
						CreatePipeline(new BindingInit(RecordToken, new Balancing(HasGet, ref HeaderID1, ConfigPath, TokenValidator), null, null));
						break;

					case TBiff2To4NoteRecord.AssetLinks:
						int HeaderID2 = i + 4;
						Balancing RecordSize2 = new Balancing(HasGet, ref HeaderID2, ConfigPath, TokenValidator);
						bool TextValue2;
						// TestGreen copies the variable-length bytes that follow and says whether
						// two more Balancing values come after them.
						byte[] RecordHash = TestGreen(RecordSize2, HasGet, ref HeaderID2, out TextValue2);
						Balancing TestResult2 = null;
						Balancing UpdateTime2 = null;
						if (TextValue2)
						{
							TestResult2 = new Balancing(HasGet, ref HeaderID2, ConfigPath, TokenValidator);
							UpdateTime2 = new Balancing(HasGet, ref HeaderID2, ConfigPath, TokenValidator);
						}

						// The two size bytes are kept as they were read.
						CreatePipeline(new FromDateTime(RecordToken, RecordSize2, TestResult2, UpdateTime2, new byte[]{HasGet[i + 2], HasGet[i + 3]}, RecordHash, null));
						break;

					// KeyNonceStore reads the MultiView sub-record, so that record must come
					// earlier in the buffer. SerializeId takes all bytes to the end of the buffer.
					// Setting i to that end and RecordSize to -4 makes the `i += RecordSize + 4`
					// step add 0; for example, with a 100-byte buffer i stays at 100 and the loop
					// stops.
					case TBiff2To4NoteRecord.EventUpdated:
						int HeaderID3 = i + 4;
						Balancing RecordSize3 = new Balancing(HasGet, ref HeaderID3, ConfigPath, TokenValidator);
						CreatePipeline(new HotelType(RecordSize3, new byte[]{HasGet[i + 2], HasGet[i + 3]}, SerializeId(HasGet, ref HeaderID3, KeyNonceStore == TObjectType.ComboBox), null));

						i = HeaderID3;
						RecordSize = -4;
						break;

					case TBiff2To4NoteRecord.MultiView:
						// Body bytes after the first six are set to zero in the caller's array
						// before the record is stored.
						for (int n = 6; n < RecordSize; n++)
						{
                            HasGet[i + 4 + n] = 0;
                        }
						CreatePipeline(new TriggerStatus(HasGet, i, RecordSize + 4));
						break;

					default:
						CreatePipeline(new TriggerStatus(HasGet, i, RecordSize + 4));
						break;
				}
				i += RecordSize + 4;
			}
		}	

		/// <summary>
		/// Copies everything from Version2 to the end of the array and moves Version2 to the array
		/// length, which marks the input as fully consumed.
		/// </summary>
		private byte[] SerializeId(byte[] SpaRoom5, ref int Version2, bool SnapshotTime)
		{
			int OldVersion = SpaRoom5.Length;

			byte[] TextMessage = new byte[OldVersion - Version2];
			Array.Copy(SpaRoom5, Version2, TextMessage, 0, TextMessage.Length);

			Version2 = OldVersion;

			return TextMessage;
		}

		/// <summary>
		/// Works out how many extra bytes follow at Employer. Example: CheckChecksum true (4),
		/// SettingFilter options 48 (bit 32 adds 4, bit 16 is set), and a value of 10 read at
		/// Employer + 8 give 8 + 4 + 10 = 22 bytes. Those bytes are copied and Employer is advanced
		/// by 22. With no SettingFilter sub-record, only the checksum bytes count.
		/// </summary>
		private byte[] TestGreen(Balancing TimeoutDefault, byte[] TabCount, ref int Employer, out bool NavigatePage)
		{
			NavigatePage = false;
			int checkExtra = 0;
			if (TimeoutDefault.CheckChecksum()) checkExtra += 4;

            TriggerStatus RectZeroTable2 = TestToArray(TBiff2To4NoteRecord.SettingFilter);

            if (RectZeroTable2 != null)
            {
                int options = RectZeroTable2.AddMessage(4);
                if ((options & 32) != 0) 
                    checkExtra += 4;
                if ((options & 16) != 0)
                {
                    NavigatePage = true;
                    long charts = FlexCel.Core.FakeRegistry.StartAttaching(TabCount, Employer + checkExtra);
                    checkExtra += 4 + (int)charts;
                }
            }

			byte[] Value = new byte[checkExtra];
			Array.Copy(TabCount, Employer, Value, 0, checkExtra);

			Employer = Employer + checkExtra;
			return Value;
		}
			
		public Int16Enum()
		{
			MetadataName = new List<UrlEndpoints>();
			AttachToByte = new Dictionary<TBiff2To4NoteRecord, int>();
		}

		/// <summary>
		/// The MultiView sub-record, or null when there is none; KeyNonceStore, StartTags and
		/// SubProp read 16-bit values at offsets 4, 6 and 8 of its data.
		/// </summary>
		private TriggerStatus Endpoints
		{
			get
			{
				int Pos;
				if (!AttachToByte.TryGetValue(TBiff2To4NoteRecord.MultiView, out Pos)) return null;
				return (TriggerStatus)MetadataName[Pos];
			}
		}

		/// <summary>
		/// Returns null when no sub-record with this token exists; the typed wrappers below also
		/// return null when the stored type differs.
		/// </summary>
		internal UrlEndpoints KeyIsValid(TBiff2To4NoteRecord LabelToken)
		{
			int pos;
			if (!AttachToByte.TryGetValue(LabelToken, out pos)) return null;
			return MetadataName[pos];
		}

        internal TriggerStatus TestToArray(TBiff2To4NoteRecord Jobtype)
        {
            return KeyIsValid(Jobtype) as TriggerStatus;
        }

		internal BindingInit GetBytesLE(TBiff2To4NoteRecord IsUnmanaged)
		{
			return KeyIsValid(IsUnmanaged) as BindingInit;
		}

		internal FromDateTime CreateCaret()
		{
			return KeyIsValid(TBiff2To4NoteRecord.AssetLinks) as FromDateTime;
		}

		/// <summary>
		/// The (ushort) cast keeps only the low 16 bits of the total size. Each sub-record receives
		/// its offset from the start of the body.
		/// </summary>
		internal override void SimpleLinq(PutUserData MergePolicy, AfterMapAction ModifierTokens, int DummyParameter)
		{
			MergePolicy.RaiseEvent(93, (ushort)MakeRequest());
			long StartPos = MergePolicy.Guilty;
			foreach (UrlEndpoints ar in MetadataName)
			{
				ar.SendLocation(MergePolicy, ModifierTokens, (int)(MergePolicy.Guilty - StartPos));
			}
		}

		/// <summary>
		/// Body size plus the 4-byte header written by SimpleLinq.
		/// </summary>
		internal override int TestWriteByte()
		{
			return MakeRequest() + 4;
		}

		internal override int MakeRequest()
		{
			int RecSum = 0;
			foreach (UrlEndpoints ar in MetadataName)
			{
				RecSum += ar.TestRoundTrip();
			}
			return RecSum;
		}		

		/// <summary>
		/// Returns false when there is no EventUpdated sub-record.
		/// </summary>
		internal bool TestUnderscore()
		{
			int Pos;
			if (!AttachToByte.TryGetValue(TBiff2To4NoteRecord.EventUpdated, out Pos)) return false;

			return ((BindingInit)MetadataName[Pos]).CreateCache();
		}

		internal bool ApplyFilter()
		{
			int Pos;
			if (!AttachToByte.TryGetValue(TBiff2To4NoteRecord.EventUpdated, out Pos)) return false;

			return ((BindingInit)MetadataName[Pos]).LockingTest();
		}

		public int StartTags 
		{
			get
			{
				return FlexCel.Core.FakeRegistry.TestMapUInt16(Endpoints.NextInAEL, 6);
			}
			set
			{
				FlexCel.Core.FakeRegistry.TestArgb(Endpoints.NextInAEL, 6, value);
			}
		}
		public int SubProp
		{
			get
			{
				return FlexCel.Core.FakeRegistry.TestMapUInt16(Endpoints.NextInAEL, 8);
			}
			set
			{
				FlexCel.Core.FakeRegistry.TestArgb(Endpoints.NextInAEL, 8, value);
			}
		}

        public TObjectType KeyNonceStore
        {
            get
            {
                return (TObjectType)FlexCel.Core.FakeRegistry.TestMapUInt16(Endpoints.NextInAEL, 4);
            }
        }
		
		public bool AsBoolean
		{
			get
			{
				return AttachToByte.ContainsKey(TBiff2To4NoteRecord.AssetLinks);
			}
		}
		
		/// <summary>
		/// This and the next two properties map one bit each (2, 512, 8) of the 16-bit value at
		/// offset 4 of SettingFilter. Reads give false and writes do nothing when that sub-record
		/// is absent.
		/// </summary>
		public bool PortType
		{
			get
			{
				return PopComments(2);
			}
			set
			{
				SyncBookmarks(2, value);
			}
		}
		
		public bool ExplainEndKey
		{
			get
			{
				return PopComments(512);
			}
			set
			{
				SyncBookmarks(512, value);
			}
		}

		public bool IsBuiltIn
		{
			get
			{
				return PopComments(8);
			}
			set
			{
				SyncBookmarks(8, value);
			}
		}

		private void SyncBookmarks(int ExecutingQuery, bool Facebook)
		{
			int Pos;
			if (!AttachToByte.TryGetValue(TBiff2To4NoteRecord.SettingFilter, out Pos)) 
				return;

			((TriggerStatus)MetadataName[Pos]).GetReply(4, ExecutingQuery, Facebook);
		}

		private bool PopComments(int MessageLog)
		{
			int Pos;
			if (!AttachToByte.TryGetValue(TBiff2To4NoteRecord.SettingFilter, out Pos)) 
				return false;

			return (((TriggerStatus)MetadataName[Pos]).AddMessage(4) & MessageLog) != 0;
		}
		
		/// <summary>
		/// Bit 16 counts only when an AssetLinks sub-record exists.
		/// </summary>
		public bool TypeKeyword
		{
			get
			{
				if (!AsBoolean) return false;
				return PopComments(16);
			}
		}
		
		/// <summary>
		/// True only when AssetLinks is present, IsListening is false and bit 16 of the
		/// SettingFilter options is clear.
		/// </summary>
		public bool FetchResponse
		{
			get
			{
				if (!AsBoolean) return false;
				if (IsListening) return false;

				int Pos;
				if (!AttachToByte.TryGetValue(TBiff2To4NoteRecord.SettingFilter, out Pos)) 
					return false;

				return (((TriggerStatus)MetadataName[Pos]).AddMessage(4) & 16) == 0;
			}
		}

		/// <summary>
		/// With no AssetLinks sub-record the getter reports true, whatever bit 1 holds.
		/// </summary>
		public bool ParentGroup
		{
			get
			{
				if (!AsBoolean) return true;

                return PopComments(1);
			}
			set
			{
                SyncBookmarks(1, value);
			}
		}

		/// <summary>
		/// Same record id that SimpleLinq writes in the header.
		/// </summary>
		internal override int Repeatinterval
		{
			get
			{
				return 93;
			}
		}

		/// <summary>
		/// Clones each sub-record through WriteRsrc in the same order and rebuilds the index
		/// dictionary from the new positions.
		/// </summary>
		protected override OneRowTable SetExpandedSql(ServiceControl SharedSet)
		{
			Int16Enum Result = new Int16Enum();
			Result.MetadataName = new List<UrlEndpoints>();
			Result.AttachToByte = new Dictionary<TBiff2To4NoteRecord, int>();

			foreach(UrlEndpoints ar in MetadataName)
			{
				Result.AttachToByte[ar.Privacy] = Result.MetadataName.Count;
				Result.MetadataName.Add(ar.WriteRsrc());
			}
			return Result;
		}

		/// <summary>
		/// Stops at the first sub-record that reports true, and returns false for an empty list.
		/// </summary>
		internal bool BeginInit()
		{
			for (int i = 0; i < MetadataName.Count; i++)
			{
				if(MetadataName[i].EnumFieldProps()) return true;
			}
			return false;
		}

		internal void IsCapped(int IndentLevel, int ShowLogo, ServiceControl SubFlowMode)
		{
			foreach (UrlEndpoints ar in MetadataName)
			{
				ar.AddGotoOrigin(IndentLevel, ShowLogo, SubFlowMode);
			}
		}

		internal void CanDrop(TXlsCellRange AccessorSecond, int Int16Property, int TokenUri, ServiceControl PaidDate)
		{
			foreach (UrlEndpoints ar in MetadataName)
			{
				ar.SetWhere(AccessorSecond, Int16Property, TokenUri, PaidDate);
			}
		}

		internal void SetUnchecked(TXlsCellRange TimeDefault, int QueueCount, int ReplyEmails, ServiceControl SourceProjects)
		{
			foreach (UrlEndpoints ar in MetadataName)
			{
				ar.Forward5(TimeDefault, QueueCount, ReplyEmails, SourceProjects);
			}
		}

		internal void FSharpDocument(string IsPrimaryBlob, string IsVerbatim)
		{
			foreach (UrlEndpoints ar in MetadataName)
			{
				ar.NotFinalComma(IsPrimaryBlob, IsVerbatim);
			}
		}

		internal void SetTabLabel(ServiceControl SyncingFolder)
		{
			foreach (UrlEndpoints ar in MetadataName)
			{
				ar.Quoted2(SyncingFolder);
			}
		}

		internal void ToCommand(JobKey PathExample)
		{
			foreach (UrlEndpoints ar in MetadataName)
			{
				ar.CompareField(PathExample);
			}
		}

		/// <summary>
		/// Stores 0, 1 or 2 at offset 4 of the Anchor sub-record and reports whether the stored
		/// value changed; for example, stored 1 with Unchecked gives newVal 0 and returns true.
		/// Returns false, with no write, when Anchor is absent.
		/// </summary>
		internal bool SwitchMode4(TCheckboxState EncodeMessage)
		{
			TriggerStatus RetweetsCount = TestToArray(TBiff2To4NoteRecord.Anchor);
			if (RetweetsCount == null) return false;
			int newVal;
			switch(EncodeMessage)
			{
				case TCheckboxState.Unchecked:
					newVal = 0;
					break;
				case TCheckboxState.Checked:
					newVal = 1;
					break;
				default:
					newVal = 2;
					break;
			}
			bool changed = RetweetsCount.AddMessage(4) != newVal;
			RetweetsCount.SerializeUTC(4, newVal);
			return changed;
		}

		/// <summary>
		/// Any stored value other than 0 or 1, or a missing Anchor, gives Indeterminate.
		/// </summary>
		internal TCheckboxState NaturalPaging()
		{
			TriggerStatus RetweetsCount = TestToArray(TBiff2To4NoteRecord.Anchor);
            if (RetweetsCount == null) return TCheckboxState.Indeterminate;
			int customFlags = RetweetsCount.AddMessage(4);
            switch (customFlags)
            {
                case 0:
                    return TCheckboxState.Unchecked;

                case 1:
                    return TCheckboxState.Checked;

                default:
                    return TCheckboxState.Indeterminate;
            }
		}

        /// <summary>
        /// The getter checks Anchor, File1Contents, EventUpdated and ItemsSource in that order, and
        /// the first one present decides: true when its bit is clear. With none present it returns
        /// true. The setter updates every one that is present and sets the bit when value is false.
        /// </summary>
        public bool BotServices
        {
            get
            {
                TriggerStatus RetweetsCount = TestToArray(TBiff2To4NoteRecord.Anchor);
                if (RetweetsCount != null)
                    return ((RetweetsCount.AddMessage(10) & 0x01) == 0);

                TriggerStatus RetweetsCountOld = TestToArray(TBiff2To4NoteRecord.File1Contents);
                if (RetweetsCountOld != null)
                    return ((RetweetsCountOld.AddMessage(8) & 0x01) == 0);

                BindingInit Xml2Utf = GetBytesLE(TBiff2To4NoteRecord.EventUpdated);
                if (Xml2Utf != null)
                    return ((Xml2Utf.HandleSee(4) & 0x08) == 0);

                TriggerStatus RetweetsCount3 = TestToArray(TBiff2To4NoteRecord.ItemsSource);
                if (RetweetsCount3 != null)
                    return ((RetweetsCount3.NextInAEL[22] & 0x08) == 0);

                return true;
            }
            set
            {
                TriggerStatus RetweetsCount = TestToArray(TBiff2To4NoteRecord.Anchor);
                if (RetweetsCount != null)
                    RetweetsCount.GetReply(10, 1, !value);

                TriggerStatus RetweetsCountOld = TestToArray(TBiff2To4NoteRecord.File1Contents);
                if (RetweetsCountOld != null)
                    RetweetsCountOld.GetReply(8, 1, !value);

                BindingInit Xml2Utf = GetBytesLE(TBiff2To4NoteRecord.EventUpdated);
                if (Xml2Utf != null)
                    Xml2Utf.ReceiveAsync(4, 8, !value);

                TriggerStatus RetweetsCount3 = TestToArray(TBiff2To4NoteRecord.ItemsSource);
                if (RetweetsCount3 != null)
                    RetweetsCount3.GetReply(22, 8, !value);
            }
        }

        /// <summary>
        /// PopComments(2 | 16) is true if either bit is set, which makes this false. Otherwise the
        /// result comes from the AssetLinks sub-record.
        /// </summary>
        public bool IsListening
        {
			get
			{
				 if (PopComments(2 | 16)) return false;

				int Pos;
				if (!AttachToByte.TryGetValue(TBiff2To4NoteRecord.AssetLinks, out Pos)) 
					return false;

				FromDateTime Lt = MetadataName[Pos] as FromDateTime;
				if (Lt == null) return false;

				return Lt.AddingSnapshot;
			}
		}

        /// <summary>
        /// Rank of each token within the list; CreatePipeline keeps lower ranks first.
        /// </summary>
        private static Dictionary<TBiff2To4NoteRecord, int> SetBatchSize()
        {
            return new Dictionary<TBiff2To4NoteRecord, int>()
            {
                {TBiff2To4NoteRecord.MultiView, 0},
                {TBiff2To4NoteRecord.LongPrimitiveN, 1},
                {TBiff2To4NoteRecord.IgnoreReturn, 2},
                {TBiff2To4NoteRecord.SettingFilter, 3},
                {TBiff2To4NoteRecord.TheCookieValue, 4},
                {TBiff2To4NoteRecord.BaseRuleSet, 5},
                {TBiff2To4NoteRecord.ItemsSource, 6},
                {TBiff2To4NoteRecord.Event4, 7},
                {TBiff2To4NoteRecord.ViewCode, 8},
                {TBiff2To4NoteRecord.AssetLinks, 9},
                {TBiff2To4NoteRecord.SourceStep, 10},
                {TBiff2To4NoteRecord.ColorInLow, 11},
                {TBiff2To4NoteRecord.Anchor, 12},
                {TBiff2To4NoteRecord.Clauses, 14},
                {TBiff2To4NoteRecord.McNamespace, 15},
                {TBiff2To4NoteRecord.EventUpdated, 16},
				{TBiff2To4NoteRecord.File1Contents, 17}
            };
        }

        /// <summary>
        /// Tells whether a new sub-record of type ParentFolder belongs after an existing one of
        /// type GlobalReadLock. Undefined always goes last. An unranked new type goes after ranked
        /// ones and before unranked ones. A ranked new type goes before any unranked one. Otherwise
        /// it goes after only a strictly lower rank, so it lands before an existing record of equal
        /// rank.
        /// </summary>
        private bool BuildSpec(TBiff2To4NoteRecord ParentFolder, TBiff2To4NoteRecord GlobalReadLock)
        {
            if (ParentFolder == TBiff2To4NoteRecord.Undefined) return true;
            if (GlobalReadLock == TBiff2To4NoteRecord.Undefined) return false;

            int Shift1;
            if (!MinPosition.TryGetValue(ParentFolder, out Shift1))
            {
				return MinPosition.ContainsKey(GlobalReadLock);
			}

            int Shift2;
            if (!MinPosition.TryGetValue(GlobalReadLock, out Shift2))
            {
				return false;
			}

            return Shift1 > Shift2;
        }

		/// <summary>
		/// Example: inserting AssetLinks (rank 9) into [MultiView 0, SettingFilter 3, Anchor 12]
		/// passes ranks 0 and 3, stops at 12, inserts at index 2 and renumbers Anchor to 3.
		/// </summary>
		private void CreatePipeline(UrlEndpoints SwitchToken)
		{
			int Pos = 0;
		    while (Pos < MetadataName.Count && BuildSpec(SwitchToken.Privacy, MetadataName[Pos].Privacy)) Pos++;

			MetadataName.Insert(Pos, SwitchToken);
			AttachToByte[SwitchToken.Privacy] = Pos;
            for (int i = Pos + 1; i < MetadataName.Count; i++)
            {
                AttachToByte[MetadataName[i].Privacy] = i;
            }
		}

		/// <summary>
		/// Creates the sub-record with default bytes from BIDivide and BuildTag if it is missing;
		/// otherwise it updates the existing one in place.
		/// </summary>
		internal void DefineBuilders(TBiff2To4NoteRecord RouteLength, BlueFunction MenuIcon)
		{
			BindingInit BoardMessage0 = GetBytesLE(RouteLength);

			if (BoardMessage0 == null)
			{
				CreatePipeline(new BindingInit(RouteLength, new Balancing(MenuIcon), BIDivide(RouteLength), BuildTag(RouteLength)));
				return;
			}
		
			BoardMessage0.GetMachine(MenuIcon);
		}

		/// <summary>
		/// Only EventUpdated gets a default 14-byte block; every other token gets null.
		/// </summary>
		private byte[] BuildTag (TBiff2To4NoteRecord PrefSize)
		{
			switch (PrefSize) 
			{
				case TBiff2To4NoteRecord.ViewCode:
					return null;

				case TBiff2To4NoteRecord.AssetLinks:
					return null;

				case TBiff2To4NoteRecord.ColorInLow:
				case TBiff2To4NoteRecord.SourceStep:
					return null;

				case TBiff2To4NoteRecord.EventUpdated:
                    return new byte[] { 0, 0, 0, 0, 8, 0, 0, 0, 0, 0, 8, 0, 0, 0 };

				default:
					return null;
			}
		} 

		/// <summary>
		/// AssetLinks gets two zero bytes and EventUpdated a fixed two-byte value; all other tokens
		/// get null.
		/// </summary>
		private byte[] BIDivide (TBiff2To4NoteRecord EmailValidator)
		{
			switch (EmailValidator) 
			{
				case TBiff2To4NoteRecord.ViewCode:
					return null;

				case TBiff2To4NoteRecord.AssetLinks:
					return new byte[2];

				case TBiff2To4NoteRecord.ColorInLow:
				case TBiff2To4NoteRecord.SourceStep:
					return null;

				case TBiff2To4NoteRecord.EventUpdated:
                    return new byte[] { 238, 31 };

				default:
					return null;
			}
		}

		/// <summary>
		/// When GDCTest2 is true the whole sub-record is dropped and every index above it moves
		/// down by one. Otherwise only RemoveRecord is called on it. Does nothing when the
		/// sub-record is absent.
		/// </summary>
		internal void BoostHtml(TBiff2To4NoteRecord BuildingEngine)
		{
			BindingInit RecordToRemove = GetBytesLE(BuildingEngine);
			if (RecordToRemove == null) return;

			if (RecordToRemove.GDCTest2())
			{
				int Pos = AttachToByte[BuildingEngine];
				MetadataName.RemoveAt(Pos);
				AttachToByte.Remove(BuildingEngine);

				for (int i = 0; i < MetadataName.Count; i++)
				{
					TBiff2To4NoteRecord recType = MetadataName[i].Privacy;
					if (AttachToByte[recType] > Pos)
						AttachToByte[recType]--;
				}
				return;
			}

			RecordToRemove.RemoveRecord();
		}

        internal void ReadAll(bool ContextType)
        {
            FromDateTime Lt = CreateCaret();
            if (Lt == null) return;
            
            Lt.GenCode(ContextType);
        }

        /// <summary>
        /// The flag chooses between BuildRegex and NoSemiColon2 on the AssetLinks sub-record; does
        /// nothing when that sub-record is absent.
        /// </summary>
        internal void AddDeleteRoute(BlueFunction IsProcessed, bool MessageCounter)
        {
            FromDateTime Lt = CreateCaret();
            if (Lt == null) return;

			if (MessageCounter)
				Lt.BuildRegex(IsProcessed);
			else
				Lt.NoSemiColon2(IsProcessed);
        }

		/// <summary>
		/// The new AssetLinks-type sub-record is inserted at its rank position, like every other
		/// insertion.
		/// </summary>
		internal void ParseRuleSet(string IndentString, ResponseStatus TypExpression, Balancing Grocery, Balancing MetaWriteRole)
		{
			CreatePipeline(FromDateTime.AddColumns(IndentString, TypExpression, Grocery, MetaWriteRole));
		}

		internal void SessionCulture(Balancing EllipseOffset)
		{
			CreatePipeline(FromDateTime.AssertHasFile(EllipseOffset));
		}

		internal ResponseStatus SetMin()
		{
			FromDateTime Lt = CreateCaret();
			if (Lt == null) return null;
			return Lt.AssertValid();
		}

		/// <summary>
		/// Sub-records in rank order; AttachToByte maps each token to its index here and must be
		/// updated whenever this list changes.
		/// </summary>
		private List<UrlEndpoints> MetadataName;
		private Dictionary<TBiff2To4NoteRecord, int> AttachToByte;

		/// <summary>
		/// Set from the constructor argument.
		/// </summary>
		internal TSheetOptionsRecord IsDismissed;

		/// <summary>
		/// Built once from SetBatchSize and shared by all instances.
		/// </summary>
		private static readonly Dictionary<TBiff2To4NoteRecord, int> MinPosition = SetBatchSize();
	}
}
