/*
 * Holds a record made of typed sub-records. The main constructor walks a byte buffer, turns each
 * sub-record into a DtoSubObject and inserts it through RestoreAsync. RestoreAsync keeps RString
 * ordered by the ranks in Timestamps and keeps IsEnumeration mapping each kind to its list
 * position, so every insert and removal must refresh that map. Most properties read or set bits of
 * the integer at offset 4 of the PftPositive sub-record, or fields of the Thumb, CreatedTables and
 * OuterIndent sub-records. Writing emits a header of Access and the summed item sizes, then each
 * item in list order.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TextDocument: CSharpLanguage
	{
		/// <summary>
		/// Sub-records in rank order; IsEnumeration stores positions in this list, so any insert or
		/// removal must renumber it.
		/// </summary>
		List<DtoSubObject> RString;
		/// <summary>
		/// Maps each sub-record kind to its index in RString; every lookup by kind depends on it
		/// staying in step with the list.
		/// </summary>
		Dictionary<SimpleObjectC, int> IsEnumeration;
		internal VBLexerMemento BaseTextSource;


		#region Constructors
		/// <summary>
		/// Each sub-record starts with a kind read at i and a length read at i + 2, then that many
		/// body bytes, so the loop normally advances by length + 4. Example: a kind at 10 with
		/// length 6 moves i to 20.
		/// </summary>
		internal TextDocument(int DataContext, byte[] IsResolved, PrivateSetter SubProperty2, Creator RequestGender, VBLexerMemento StaticName): this()
		{
			BaseTextSource = StaticName;	    

		    for (int i = 0; i < IsResolved.Length; )
			{
				SimpleObjectC LogsDir = (SimpleObjectC)QValue.Test1x0x0(IsResolved, i);
				// An unrecognised kind ends parsing: everything from i to the end of the buffer is
				// kept as one raw FuncUtil.
				if (LogsDir == SimpleObjectC.Unknown)
				{
					RestoreAsync(new FuncUtil(IsResolved, i, IsResolved.Length - i));
                    break;
				}
				else
				{
                    int HttpWebRequest = QValue.Test1x0x0(IsResolved, i + 2);
					switch (LogsDir)
					{
						case SimpleObjectC.TestEvents :
						case SimpleObjectC.Unspecified :
						case SimpleObjectC.Modifiers :
							// These kinds start their LocationRegion at i + 2; whatever it
							// consumes, the loop still advances by the stated length.
							int pos = i + 2;
							RestoreAsync(new SetHeaderValue(LogsDir, new LocationRegion(IsResolved, ref pos, SubProperty2, RequestGender), null, null));
							break;
						case SimpleObjectC.OuterIndent :
							// The body starts with a region, then extra bytes sized by
							// ReadFromFile, and only when that reports BaseText do two more
							// regions follow. The bytes at i + 2 and i + 3 are kept alongside, and
							// the advance still uses the header length, not posP.
							int posP = i + 4;
						    LocationRegion MajorIndentSlice = new LocationRegion(IsResolved, ref posP, SubProperty2, RequestGender);
							bool BaseText;
							byte[] Qiojo = ReadFromFile(MajorIndentSlice, IsResolved, ref posP, out BaseText);
                            LocationRegion TabIndentSlice = null;
							LocationRegion TabBackground = null;
							if (BaseText)
							{
							   TabIndentSlice = new LocationRegion(IsResolved, ref posP, SubProperty2, RequestGender);
							   TabBackground = new LocationRegion(IsResolved, ref posP, SubProperty2, RequestGender);
							}
							RestoreAsync(new OEM_ID(LogsDir, MajorIndentSlice, TabIndentSlice,
								TabBackground, new byte[]{IsResolved[i + 2], IsResolved[i + 3]}, Qiojo, null));
							break;

						case SimpleObjectC.NonAjax:
							int tblPos = i + 4;
							LocationRegion txBorder = new LocationRegion(IsResolved, ref tblPos, SubProperty2, RequestGender);
                            // ViewDispatcher reads the Thumb sub-record, so a Thumb must have been
                            // parsed earlier in the buffer.
                            bool IsEmbedded = ViewDispatcher == TObjectType.ComboBox;
                            byte[] TBorder = TestMapUInt16(IsResolved, ref tblPos, IsEmbedded);
                            RestoreAsync(new FlexCel.Core.Sdfsdf(txBorder, 
								new byte[] { IsResolved[i + 2], IsResolved[i + 3] }, TBorder, null)); 
							// Setting i to the buffer end and the length to -4 makes the shared i
							// += length + 4 add zero, so the loop stops. Example: in a 100-byte
							// buffer with NonAjax at 60, tblPos becomes 100 and i stays 100.
							i = tblPos;
							HttpWebRequest = -4;
							break;
						case SimpleObjectC.Thumb:
						{
							// With length 10, j runs from 6 to 9, clearing buffer bytes i + 10 to
							// i + 13 before the record is stored.
							for (int j = 6; j < HttpWebRequest; j++)
								IsResolved[i + 4 + j] = 0; //be sure to zero the reserved bytes.
							RestoreAsync(new FuncUtil(IsResolved, i, HttpWebRequest + 4));
						    break;
						}
						default:
							// Other known kinds keep header and body as raw bytes, length + 4 in
							// all.
							RestoreAsync(new FuncUtil(IsResolved, i, HttpWebRequest + 4));
							break;

					}
					i += HttpWebRequest + 4;
				}
			}

		}

        /// <summary>
        /// Copies every byte from EndTag to the end of the array and moves EndTag to the end. A
        /// 50-byte array with EndTag 30 returns 20 bytes and sets EndTag to 50.
        /// </summary>
        private byte[] TestMapUInt16(byte[] ShouldReset, ref int EndTag, bool GenericList)
        {
            int a = ShouldReset.Length;
            byte[] Result = new byte[a - EndTag];
            Array.Copy(ShouldReset, EndTag, Result, 0, Result.Length);

            EndTag = a;
            return Result;
        }

		/// <summary>
		/// Works out how many bytes follow the first region, copies them and advances
		/// HttpBadRequest past them. The count adds 4 when the region reports AssertHasFile, and 4
		/// more when bit 32 of the PftPositive value at offset 4 is set. When bit 16 is set it adds
		/// a length word plus that many bytes, and sets BaseText. Example: AssertHasFile true,
		/// flags 48 and stored length 10 give 4 + 4 + 4 + 10 = 22. Without a parsed PftPositive
		/// only the first 4 can count.
		/// </summary>
		private byte[] ReadFromFile(LocationRegion SomeValue, byte[] StaticProperty, ref int HttpBadRequest, out bool BaseText)
		{
			BaseText = false;
			int Length  = 0;

			if (SomeValue.AssertHasFile())
				Length += 4;
            
            FuncUtil Compiler = VisitPredicate(SimpleObjectC.PftPositive);
            if (Compiler != null)
            {
                int Flags = Compiler.GetAllServers(4);
			    if ((Flags & 32) != 0)
				    Length += 4;
			    if ((Flags & 16) != 0)
			    {
				    BaseText = true;
                    long Wn = QValue.AddPoint(StaticProperty, HttpBadRequest + Length);
                    // The stored length must fit in the bytes left after the length word, keeping
                    // the copy below inside the buffer; negative or oversized values throw.
                    if (Wn < 0 || Wn > (long)StaticProperty.Length - HttpBadRequest - Length - 4)
                        throw new ArgumentException("Invalid record length.");
				    Length += 4 + (int)Wn;
			    }
            }
            
			byte[] Result = new byte[Length];
			Array.Copy(StaticProperty, HttpBadRequest, Result, 0, Length);
			HttpBadRequest += Length;

			return Result;
		}


		#endregion

		#region Constructors
		/// <summary>
		/// Starts with an empty list and index map; the parsing constructor chains here before
		/// filling them.
		/// </summary>
		public TextDocument()
		{
			RString = new List<DtoSubObject>();
			IsEnumeration = new Dictionary<SimpleObjectC, int>();
		}
		#endregion

		#region Private Properties
		/// <summary>
		/// The Thumb sub-record, or null when none exists; Reputation, ArrayRank and ViewDispatcher
		/// read through it, so they require a Thumb.
		/// </summary>
		private FuncUtil MessageCount
		{
			get
		    {
		        int i;
				if (!IsEnumeration.TryGetValue(SimpleObjectC.Thumb, out i))
					return null;

				return (FuncUtil)RString[i] ;
			}
		}

		/// <summary>
		/// Returns null when the kind has no map entry. VisitPredicate, TestFind and GetExpecting
		/// narrow the result with as, so a sub-record of another class also gives null.
		/// </summary>
		internal DtoSubObject CompareField(SimpleObjectC TitleCaps)
        {
            int i;
            if (!IsEnumeration.TryGetValue(TitleCaps, out i))
                return null;
            return RString[i];
         }

        internal FuncUtil VisitPredicate(SimpleObjectC SourceContext)
        {
            return CompareField(SourceContext) as FuncUtil;
        }

		internal SetHeaderValue TestFind(SimpleObjectC FormattingType)
		{
            return CompareField(FormattingType) as SetHeaderValue;
		}

		internal OEM_ID GetExpecting()
		{
			return CompareField(SimpleObjectC.OuterIndent) as OEM_ID;
		}

		#endregion

		#region Properties

		#region Internal
		/// <summary>
		/// Writes Access and the body length from Notify as the header, then each sub-record in
		/// list order. Each is given the number of bytes written since Start, which is taken after
		/// the header.
		/// </summary>
		internal override void UpdateJobData(LeafCmplx64 Ee, MarkerBookmark Pe, int nId)
		{
			Ee.AllTriggers((ushort)Access, (ushort)Notify());
			long Start = Ee.DotToken;
			foreach (DtoSubObject Item in RString)
				Item.GetSourceFile(Ee, Pe, (int)(Ee.DotToken - Start));
		}
		/// <summary>
		/// Full size is the summed sub-record sizes plus 4 for the header written in UpdateJobData.
		/// </summary>
		internal override int TestNotEmpty()
		{
			return Notify() + 4;
		}
		internal override int Notify()
		{
			int len = 0;
			foreach (DtoSubObject Item in RString)
				len += Item.EnableMenuItem();

			return len;
		}


        /// <summary>
        /// Both return false when no NonAjax sub-record exists; otherwise they query it as a
        /// SetHeaderValue.
        /// </summary>
        internal bool EnableShutdown()
        {
            int i;
            if (!IsEnumeration.TryGetValue(SimpleObjectC.NonAjax, out i))
                return false;
            return ((SetHeaderValue)RString[i]).GetKeyMapping1();
        }

        internal bool ShouldExist()
        {
            int i;
            if (!IsEnumeration.TryGetValue(SimpleObjectC.NonAjax, out i))
                return false;
            return ((SetHeaderValue)RString[i]).AddNestedTypes();
        }

		/// <summary>
		/// Uses the Thumb sub-record's bytes at offset 6; ArrayRank uses offset 8 and
		/// ViewDispatcher offset 4.
		/// </summary>
		public int Reputation
		{
			get { return QValue.Test1x0x0(MessageCount.OwinVersion, 6); }
			set { QValue.GetMessagePart(MessageCount.OwinVersion, 6, value); }
		}

		public int ArrayRank
		{
			get { return QValue.Test1x0x0(MessageCount.OwinVersion, 8); }
			set { QValue.GetMessagePart(MessageCount.OwinVersion, 8, value); }
		}

		public TObjectType ViewDispatcher
		{
			get { return (TObjectType)QValue.Test1x0x0(MessageCount.OwinVersion, 4); }
		}
		
		/// <summary>
		/// True when an OuterIndent sub-record exists. Without one, several flags below read false
		/// and NormalMode reads true.
		/// </summary>
		public bool OffLabel
		{
			get { return IsEnumeration.ContainsKey(SimpleObjectC.OuterIndent); }
		}

		/// <summary>
		/// These three flags are bits 2, 512 and 8 of the PftPositive value at offset 4. With no
		/// PftPositive the getters give false and the setters do nothing.
		/// </summary>
		public bool CommentUri
		{
			get {return TestException(2); }
			set { ToBufferPool(2, value); }
		}

		public bool ResolutionUsec
		{
			get { return TestException(512);}
			set { ToBufferPool(512, value); }
		}

		public bool CalendarBase
		{
			get { return TestException(8); }
			set { ToBufferPool(8, value); }
		}

		private void ToBufferPool(int FunctionToken, bool People)
		{
			int i;
			if (!IsEnumeration.TryGetValue(SimpleObjectC.PftPositive, out i))
				return;
			((FuncUtil)RString[i]).MapFrom(4, FunctionToken, People);
		
		}



		/// <summary>
		/// True when any bit of the mask is set; a multi-bit mask such as 18 in PaidDate is true if
		/// just one of its bits is.
		/// </summary>
		private bool TestException(int OwnerName)
		{	
			int i;
			if (!IsEnumeration.TryGetValue(SimpleObjectC.PftPositive, out i))
				return false;
			int f = ((FuncUtil)RString[i]).GetAllServers(4);
			
			return (f & OwnerName) != 0;
		}

		public bool ReplicaSetName
		{
			get	{ return (OffLabel && TestException(16)); }
		}
		
		/// <summary>
		/// True only when OuterIndent exists, PaidDate is false, PftPositive exists and bit 16 is
		/// clear. It is not the negation of ReplicaSetName: both are false without OuterIndent or
		/// PftPositive.
		/// </summary>
		public bool LeftMost
		{
			get
			{
				if (!OffLabel) return false;
				if (PaidDate) return false;

				int i;
				if (!IsEnumeration.TryGetValue(SimpleObjectC.PftPositive, out i))
					return false;
				int f = ((FuncUtil)RString[i]).GetAllServers(4);
			
				return (f & 16) == 0;
			}
		}

		/// <summary>
		/// Without OuterIndent the getter reports true whatever bit 1 holds; the setter writes bit
		/// 1 either way, provided PftPositive exists.
		/// </summary>
		public bool NormalMode
		{
			get
			{
				if (!OffLabel) 
					return true;
				return TestException(1);
			}
			set
			{
				ToBufferPool(1, value);
			}
		}

		/// <summary>
		/// Record id written first in UpdateJobData's header.
		/// </summary>
		internal override int Access
		{
			get { return 93; }
		}

		#endregion

		#region Protected
		/// <summary>
		/// Fills a new TextDocument with each sub-record's TestToBson result in the existing rank
		/// order, recording each position in its map. BaseTextSource is not set on the result.
		/// </summary>
		protected override CSharpLanguage ResetBarrier(FloorFixture ImageLinks)
		{
			TextDocument CacheModuleInfo = new TextDocument();
			CacheModuleInfo.RString = new List<DtoSubObject>();
			CacheModuleInfo.IsEnumeration = new Dictionary<SimpleObjectC, int>();

			foreach (DtoSubObject Item in RString)
			{
				CacheModuleInfo.IsEnumeration[Item.InlineResults] = CacheModuleInfo.RString.Count;
				CacheModuleInfo.RString.Add(Item.TestToBson());
			}
			return CacheModuleInfo;
		}

		/// <summary>
		/// True as soon as any sub-record reports BadContentType; false for an empty list.
		/// </summary>
		internal bool Cancel2()
		{
			for (int i = 0; i < RString.Count; i++)
				if (RString[i].BadContentType()) 
					return true;

			return false;
		}

		/// <summary>
		/// This and the next four methods pass their arguments to every sub-record in list order.
		/// </summary>
		internal void Base64Member(int CronExpression, int CurrentHealth, FloorFixture IsPrimitive)
		{
			foreach (DtoSubObject Item in RString)
				Item.HandleWHidden(CronExpression, CurrentHealth, IsPrimitive);
		}

		internal void RemoveHandlers(TXlsCellRange ReqStream, int KeepFileOpen, int SnapshotTime, FloorFixture FieldCount)
		{
			foreach (DtoSubObject Item in RString)
				Item.AssertArgument(ReqStream, KeepFileOpen, SnapshotTime, FieldCount);
		}

		internal void DrawShape(TXlsCellRange NextRowKey, int HeaderView, int LastDocument, FloorFixture Compress)
		{
			foreach (DtoSubObject Item in RString)
				Item.GenerateNewId(NextRowKey, HeaderView, LastDocument, Compress);
		}

		internal void TestStringCtor(FloorFixture SpaceAsPlus)
		{
			foreach (DtoSubObject Item in RString)
				Item.FocusItem(SpaceAsPlus);
		}


		internal void FindInContext(LeafFriendFcn ModuleCompiled)
		{
			foreach (DtoSubObject Item in RString)
				Item.EmitPredefined(ModuleCompiled);
		}

		#endregion

		/// <summary>
		/// Stores the state as 0, 1 or 2 at offset 4 of the CreatedTables sub-record and returns
		/// whether the stored value changed. Example: stored 1 and Unchecked gives 0, so it writes
		/// 0 and returns true. Without that sub-record nothing is written and it returns false.
		/// </summary>
		internal bool ComputeHash(TCheckboxState max)
		{
			FuncUtil fu = VisitPredicate(SimpleObjectC.CreatedTables);
			if (fu == null) return false;
			int val;

			switch (max)
			{
				case TCheckboxState.Unchecked:
					val = 0; break;
				case TCheckboxState.Checked:
					val = 1; break;
				default:
					val = 2; break;
			}

		    bool EncodeCaches = fu.GetAllServers(4) != val;

			fu.FillEllipse(4, val);
			return EncodeCaches;

		}

		/// <summary>
		/// A missing sub-record, or any stored value besides 0 and 1, gives Indeterminate.
		/// </summary>
		internal TCheckboxState ForKey()
		{
			FuncUtil fu = VisitPredicate(SimpleObjectC.CreatedTables);
			if (fu == null)
				return TCheckboxState.Indeterminate;

			switch (fu.GetAllServers(4))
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
		/// The getter uses the first existing sub-record among CreatedTables (bit 1 at offset 10),
		/// AttributeName (bit 1 at 8), NonAjax (bit 8 at 4) and InitArray (bit 8 of byte 22). It
		/// returns true when that bit is clear, and also when none of them exists. The setter
		/// writes the inverted value to every one that exists.
		/// </summary>
		public bool LastReading
		{
			get
			{
				FuncUtil fu = VisitPredicate(SimpleObjectC.CreatedTables);
				if (fu != null)
					return (fu.GetAllServers(10) & 1) == 0;

				fu = VisitPredicate(SimpleObjectC.AttributeName);
				if (fu != null)
					return (fu.GetAllServers(8) & 1) == 0;

				SetHeaderValue Str = TestFind(SimpleObjectC.NonAjax);
				if (Str != null)
					return (Str.WriteModuleTo(4) & 8) == 0;

				fu = VisitPredicate(SimpleObjectC.InitArray);
				if (fu != null)
					return (fu.OwinVersion[22] & 8) == 0;

				return true;
			}
			set
			{
				FuncUtil fu = VisitPredicate(SimpleObjectC.CreatedTables);
				if (fu != null)
					fu.MapFrom(10, 1, !value);

				fu = VisitPredicate(SimpleObjectC.AttributeName);
				if (fu != null)
					fu.MapFrom(8, 1, !value);

				SetHeaderValue Str = TestFind(SimpleObjectC.NonAjax);
				if (Str != null)
					Str.UpgradeModes(4, 8, !value);
				
				fu = VisitPredicate(SimpleObjectC.InitArray);
				if (fu != null)
					fu.MapFrom(22, 8, !value);
			}
		}

		/// <summary>
		/// False when bit 2 or bit 16 of the PftPositive value is set, since 18 covers both; flags
		/// 2 gives 2 &amp; 18 = 2, so false. Otherwise it returns the OuterIndent sub-record's
		/// HasLayoutInfo, and false when that sub-record is missing.
		/// </summary>
		public bool PaidDate
		{
			get
			{
				if (TestException(18)) return false;

				int i;
				if (!IsEnumeration.TryGetValue(SimpleObjectC.OuterIndent, out i))
					return false;
				OEM_ID In = RString[i] as OEM_ID;
				if (In == null) return false;
				return In.HasLayoutInfo;
			}
		}
		#endregion

		#region Static And Default

		/// <summary>
		/// Ranks that fix the sub-record order. NewLines1 only compares them, so the missing 13
		/// changes nothing.
		/// </summary>
		private static Dictionary<SimpleObjectC, int> DoCommit()
		{
			Dictionary<SimpleObjectC, int> Result = new Dictionary<SimpleObjectC, int>();

			Result.Add(SimpleObjectC.Thumb, 0);
			Result.Add(SimpleObjectC.Match, 1);
			Result.Add(SimpleObjectC.IssueDate, 2);
			Result.Add(SimpleObjectC.PftPositive, 3);
			Result.Add(SimpleObjectC.TabFocus, 4);
			Result.Add(SimpleObjectC.Image884, 5);
			Result.Add(SimpleObjectC.InitArray, 6);
			Result.Add(SimpleObjectC.SumFlushSize, 7);
			Result.Add(SimpleObjectC.TestEvents, 8);
			Result.Add(SimpleObjectC.OuterIndent, 9);
			Result.Add(SimpleObjectC.Modifiers, 10);
			Result.Add(SimpleObjectC.Unspecified, 11);
			Result.Add(SimpleObjectC.CreatedTables, 12);
			Result.Add(SimpleObjectC.File2, 14);
			Result.Add(SimpleObjectC.DbConfig, 15);
			Result.Add(SimpleObjectC.NonAjax, 16);
			Result.Add(SimpleObjectC.AttributeName, 17);

			return Result;
		}
		/// <summary>
		/// True means the new kind MaxDocuments belongs after the existing ValueIndex. A new
		/// Unknown goes after everything, anything goes before an existing Unknown, unranked new
		/// kinds go first, and unranked existing ones are passed over. Equal ranks give false, so a
		/// new item lands before an older one of its kind. Example: inserting PftPositive (3) into
		/// Thumb (0), TestEvents (8) passes Thumb and stops at TestEvents, giving index 1.
		/// </summary>
		private bool NewLines1(SimpleObjectC MaxDocuments, SimpleObjectC ValueIndex)
		{
			if (MaxDocuments == SimpleObjectC.Unknown)
				return true;
			if (ValueIndex == SimpleObjectC.Unknown)
				return false;

			int i1, i2;
			if (!Timestamps.TryGetValue(MaxDocuments, out i1))
				return false;
			if (!Timestamps.TryGetValue(ValueIndex, out i2))
				return true;

			return i1 > i2;
		}

		/// <summary>
		/// Inserts at the first position NewLines1 rejects, then rewrites the map for the new item
		/// and every later item, all shifted up by one. If a kind appears twice, the map ends up
		/// pointing at the later one.
		/// </summary>
		private void RestoreAsync(DtoSubObject CreatedOnUtc)
		{
			int i = 0;
			for (; i < RString.Count && NewLines1(CreatedOnUtc.InlineResults, RString[i].InlineResults) ; i++);

			RString.Insert(i, CreatedOnUtc);

			IsEnumeration[CreatedOnUtc.InlineResults] = i;
			for (int k = i + 1; k < RString.Count; k++)
				IsEnumeration[RString[k].InlineResults] = k;

		}

		/// <summary>
		/// Shared rank table built by DoCommit and read by NewLines1.
		/// </summary>
		private static Dictionary<SimpleObjectC, int> Timestamps = DoCommit();
		
		/// <summary>
		/// Updates the existing SetHeaderValue of that kind through CompareBinding. When none
		/// exists, it adds one whose default bytes come from BindOrderBy and IsRunningOnMac.
		/// </summary>
		internal void ValueFor(SimpleObjectC OldPassword, NancyModule CaseLabels)
		{
			SetHeaderValue Str = TestFind(OldPassword);
			if (Str == null)
				RestoreAsync(new SetHeaderValue(OldPassword, new LocationRegion(CaseLabels), BindOrderBy(OldPassword), IsRunningOnMac(OldPassword)));
			else
				Str.CompareBinding(CaseLabels);
		}

		/// <summary>
		/// Only NonAjax gets a default block here; every other kind gets null.
		/// </summary>
		private byte[] IsRunningOnMac(SimpleObjectC LogsDir)
		{
			switch (LogsDir)
			{
				case SimpleObjectC.TestEvents :
				case SimpleObjectC.OuterIndent :
				case SimpleObjectC.Unspecified :
				case SimpleObjectC.Modifiers :
					return null;
						
				case SimpleObjectC.NonAjax:
					return new byte[] {0, 0, 0, 0, 8, 0, 0, 0, 0, 0, 8, 0, 0, 0};
			}
			return null;
		}

		/// <summary>
		/// OuterIndent and NonAjax get two-byte defaults; every other kind gets null.
		/// </summary>
		private byte[] BindOrderBy(SimpleObjectC HttpWebRequest)
		{
			switch (HttpWebRequest)
			{
				case SimpleObjectC.TestEvents :
					return null; 
				case SimpleObjectC.OuterIndent :
					return new byte[] {0, 0};
					
				case SimpleObjectC.Unspecified :
				case SimpleObjectC.Modifiers :
					return null;
						
				case SimpleObjectC.NonAjax :
					return new byte[] {0xEE, 0x1F};

				default:
					return null;

			}
		}

		
		/// <summary>
		/// Does nothing when no SetHeaderValue of that kind exists. When LockToETag is true the
		/// sub-record is removed and every higher index drops by one; removing index 2 of five
		/// moves 3 and 4 to 2 and 3. Otherwise HasBodyData is called on it.
		/// </summary>
		internal void NewNonceRow(SimpleObjectC WrappedProxy)
		{
			SetHeaderValue Str = TestFind(WrappedProxy);
			if (Str == null) return;

			if (Str.LockToETag())
			{
				int Index = IsEnumeration[WrappedProxy];
				RString.RemoveAt(Index);
				IsEnumeration.Remove(WrappedProxy);

				for (int i = 0; i < RString.Count; i++)
				{
					SimpleObjectC aPart = RString[i].InlineResults;
					if (IsEnumeration[aPart] > Index)
						IsEnumeration[aPart]--;
				}

				return;
		    }

			Str.HasBodyData();
		}

		/// <summary>
		/// This method, TestBlueInfo and GetReturnTo do nothing, or return null, when no
		/// OuterIndent sub-record exists.
		/// </summary>
		internal void GetOperator(bool UnderlyingType)
		{
			OEM_ID In = GetExpecting();
			if (In == null) 
				return;
			In.OnReceiving(UnderlyingType);
		}

		internal void TestBlueInfo(NancyModule FirstSegment, bool ParsedValue)
		{
			OEM_ID In = GetExpecting();
			if (In == null) return;

			// ParsedValue chooses VerifyArgument over UseEncoding.
			if (ParsedValue)
				In.VerifyArgument(FirstSegment);
			else
				In.UseEncoding(FirstSegment);
		}

		/// <summary>
		/// GetNextWidth and CanSetIP insert the factory-built OEM_ID in rank order; any existing
		/// sub-record stays in the list.
		/// </summary>
		internal void GetNextWidth(string ModifierTokens, CompletionData LongValue, LocationRegion FastDecode, LocationRegion InfoMessages)
		{
			RestoreAsync(OEM_ID.CanResolve(ModifierTokens, LongValue, FastDecode, InfoMessages));
		}

        internal void CanSetIP(LocationRegion ChildrenTokens)
		{
            RestoreAsync(OEM_ID.WithName(ChildrenTokens));
		}

		internal CompletionData GetReturnTo()
		{
			OEM_ID In = GetExpecting();
			if (In == null) 
				return null;
			return In.IsHexDigit();
		}

		#endregion
	}


	/// <summary>
	/// Adds no members; forwards construction to ArrayHelper.
	/// </summary>
	internal class GeneralDTO: ArrayHelper
	{
		#region Constructors
		
		internal GeneralDTO(int nStart, byte[] aBuff, VBLexerMemento aAnchor): base(nStart, aBuff, aAnchor)
		{
		}

		#endregion

	}

	/// <summary>
	/// Adds no members; forwards construction to PatternMatcher.
	/// </summary>
	internal class RegexCache: FlexCel.Core.PatternMatcher
	{
		#region Constructors
		
		internal RegexCache(int nStart, byte[] aBuff, VBLexerMemento aAnchor): base(nStart, aBuff, aAnchor)
		{
		}

		#endregion
	}
}
