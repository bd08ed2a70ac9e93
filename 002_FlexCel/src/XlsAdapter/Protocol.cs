/*
 * Holds one record that groups rows or columns, read from bytes or built from arguments. A flags
 * byte, CurveG, holds a 3-bit level in bits 0-2, bit 0x10, bit 0x20, bit 0x40 and bit 0x80. Bit
 * 0x80 decides whether the stored index, PackageNumber, is valid. A second set of bits,
 * FlushLocker, backs the boolean properties. SetCairoColor writes the record with id 520, and
 * ParseDecimal writes a shorter form tagged 0x08. Both clamp the base value to BadJob1.Telescope.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class Protocol : CInt32Id
	{
		internal ushort PreviewWidth;
		internal ushort StepIn;  //gutter lvls
		private byte CurveG;  //flags

		private int PackageNumber;  //based index outline row or column
        private Tracer FlushLocker;  //Status

		//Data that does not persist to file or control grouping.
		internal InputMessage InPattern;
        internal double JsonData;
		internal int RepoStatus;
		internal int LabelPoint;
		internal int Paused;
		internal int FlagOverride;

		/// <summary>
		/// This sets or clears the given Tracer bits in FlushLocker. The five boolean properties
		/// below share it.
		/// </summary>
		private void FindUser(Tracer AnyElement, bool KbAnswer)
		{
			if (KbAnswer) FlushLocker |= AnyElement;
			else FlushLocker &= ~AnyElement;
		}

		internal bool ReqStream { get { return (FlushLocker & Tracer.CorProcess) != 0; } set { FindUser(Tracer.CorProcess, value); } }

		internal bool IsArbiterOnly { get { return (FlushLocker & Tracer.IEnumeratorOfT) != 0; } set { FindUser(Tracer.IEnumeratorOfT, value); } }

		internal bool SpaPackage1 { get { return (FlushLocker & Tracer.Survivors) != 0; } set { FindUser(Tracer.Survivors, value); } }

		internal bool NLogDir { get { return (FlushLocker & Tracer.FinallySym) != 0; } set { FindUser(Tracer.FinallySym, value); } }

		internal bool TokenPosition { get { return (FlushLocker & Tracer.SingleLine) != 0; } set { FindUser(Tracer.SingleLine, value); } }

		/// <summary>
		/// The flags byte is read before the base value because DoCreate tests its bit 0x40. A raw
		/// value of 0x8000 with that bit clear becomes 285, and any other value keeps only its low
		/// 14 bits. The word at offset 14 holds the index in its low 12 bits and three flags in
		/// bits 12-14. The index is remapped through ButtonText only when bit 0x80 is set.
		/// </summary>
		internal Protocol(byte[] IgnoreProxy, XmlMockAdapter ButtonText)
		{
			ushort NameFormal = BitConverter.ToUInt16(IgnoreProxy, 6);
			StepIn = BitConverter.ToUInt16(IgnoreProxy, 10);
			CurveG = IgnoreProxy[12];

			if (NameFormal == 0x8000 && DoCreate()) PurgingStore = 285;
			else PurgingStore = (ushort)(NameFormal & 0x3FFF);

			int iFlags2 = BitConverter.ToUInt16(IgnoreProxy, 14);
			ReqStream = ((iFlags2 & 0x1000) != 0);
			IsArbiterOnly = ((iFlags2 & 0x2000) != 0);
			SpaPackage1 = ((iFlags2 & 0x4000) != 0);
				
			if (ButtonText == null)
			{
				PackageNumber = iFlags2 & 0xFFF;
			}
			else if (ModeKindTest())
			{
				PackageNumber = ButtonText.Announce(iFlags2 & 0xFFF);
			}
			else
			{
				PackageNumber = 0;
			}		
		}
				
				
		/// <summary>
		/// The index is kept only when SourceTypes is true and it lies within 0..BadJob1.Amounts.
		/// The flags byte is assigned as a whole, so VisitSpan has to run after it, or the level
		/// would be lost.
		/// </summary>
		internal Protocol(int TypeInstance, bool SourceTypes, int ToAbsolute, bool MyAddress, bool DateTimeValue, bool FunctionToken, int DialogName, bool SendCallbacks, bool EncodedName, bool JobInstance)
		{
			if (TypeInstance < 0 || TypeInstance > BadJob1.Amounts || !SourceTypes) PackageNumber = 0;
			else PackageNumber = TypeInstance;

			if (ToAbsolute < 0) PurgingStore = 0;
			else if (ToAbsolute > BadJob1.Telescope) PurgingStore = (ushort)BadJob1.Telescope;
			else PurgingStore = (ushort)ToAbsolute;

			CurveG = (byte)((DateTimeValue ? 0x10 : 0) | (FunctionToken ? 0x20 : 0) | (MyAddress ? 0X40 : 0) | (SourceTypes ? 0X80 : 0));
			VisitSpan(DialogName);

			ReqStream = EncodedName;
			IsArbiterOnly = JobInstance;
			SpaPackage1 = SendCallbacks;			
		}

        internal Protocol(int BTreeMatches, bool EventMinute)
        {
            PurgingStore = (ushort)BTreeMatches;
            CurveG = (EventMinute ? (byte)0 : (byte)0x40);
            PackageNumber = 0;
        }

		internal override int CuisinesGerman { get { return 20 + 500; } }
        

		

		#region Properties

		internal int SemicolonToken { 
			get 
			{
				if (ModeKindTest()) return PackageNumber;
				return 0;
			} 
			// Setting the index also sets bit 0x80, which makes the getter return the index
			// instead of 0.
			set 
			{
                CurveG |= 0x80;
				PackageNumber = value; 
			} 
		}

		//base row or column
		internal ushort PurgingStore
		{
			get 
			{
				return PreviewWidth;
			}
			set 
			{
				if (value > BadJob1.Telescope) value = (ushort)BadJob1.Telescope;
				if (value < 0) value = 0;
				PreviewWidth = value;
			}
		}

		#endregion

		internal void UnscheduleJobs()
		{
			CurveG |= 0x40;
		}

		internal void GetByNumber()
		{
			CurveG &= unchecked((byte)~0x40);
		}

		/// <summary>
		/// This updates the 0x20 and 0x10 bits for the level FlipHorizontal. At that level or
		/// deeper, 0x20 is set, and when InnerText is true, 0x10 follows the collapse mode. Exactly
		/// one level above it, with InnerText true, 0x20 is cleared and 0x10 is set. Any other
		/// level clears both bits, and level 0 changes nothing.
		/// </summary>
		internal void AssertCorrect(int FlipHorizontal, TCollapseChildrenMode StatusValue, bool InnerText)
		{
			int GroupLevel = OnExecuteAsync();
			if (GroupLevel == 0) return;
			if (GroupLevel >= FlipHorizontal)
			{
				CurveG |= 0x20;
				if (InnerText)
				{
					if (StatusValue == TCollapseChildrenMode.Collapsed) CurveG |= 0x10;
					if  (StatusValue == TCollapseChildrenMode.Expanded) CurveG &= unchecked((byte)(~0x10));
				}
			}
			else
			{
				if (InnerText && GroupLevel == FlipHorizontal - 1) 
				{
					CurveG = unchecked((byte)((CurveG & ~0x20) | 0x10));
				}
				else CurveG &= unchecked((byte)(~0x20 & ~0x10));
			}
		}

		internal void GetProcessName(bool IsModifiable)
		{
			if (IsModifiable) CurveG |= 0x20;
			else CurveG &= unchecked((byte)(~0x20));
		}

		internal bool DoCreate()
		{
			return !((CurveG & 0x40) == 0x40);
		}

		internal bool Test3655Case3()
		{
			return (CurveG & 0x10) == 0x10;
		}

		internal bool TestAggregate()
		{
			return (CurveG & 0x20) == 0x20;
		}

		internal bool ModeKindTest()
		{
			return (CurveG & 0x80) == 0x80;
		}

		/// <summary>
		/// This returns false only when every flag bit except 0x20 is clear, bit 0x20 equals
		/// BirthDay, and the base value equals Postal. For example, with CurveG 0x20, BirthDay true
		/// and the same base value, bSelected is false, so Test is 0 and the result is false.
		/// </summary>
		internal bool PopTail(int Postal, bool BirthDay)
		{
			bool bit5 = ((CurveG & 0x20) != 0);
            bool bSelected = BirthDay ^ bit5;

            int Test = ((CurveG & ~0x20) | (bSelected ? 1 : 0));
			return Test != 0 || PurgingStore != Postal;
		}


		/// <summary>
		/// Adding 0x100 sets bit 8 of the written word above the flags byte.
		/// </summary>
		internal int BucketSort()
		{
			return unchecked((ushort)(CurveG + 0x100));
		}

		internal void TestMovePoint(int IsBinary)
		{
            CurveG = unchecked((byte)IsBinary);
		}

		internal void VisitSpan(int LevelOrdinal)
		{
			CurveG = unchecked((byte)((CurveG & ~0x07) | (LevelOrdinal & 0x7)));
		}

		internal int OnExecuteAsync()
		{
			return CurveG & 0x07;
		}
		
		/// <summary>
		/// The written range is clamped before it is written. For example, OpenIdChannel 2,
		/// RotationZ 9, FSNormalize 0 and AllFolders 15 become 2 and 10.
		/// </summary>
		internal void GenUnboxArg(MongoUtils IndentXml, CV_PMFR32_NVMA IsIterator, int OpenIdChannel, int RotationZ, int Uppercase, uint FSNormalize, uint AllFolders)
		{
			if (FSNormalize < OpenIdChannel) FSNormalize = (ushort)OpenIdChannel;
			if (AllFolders > RotationZ + 1) AllFolders = (ushort)(RotationZ + 1);
			if (FSNormalize > AllFolders) FSNormalize = AllFolders;
			SetCairoColor(IndentXml, IsIterator, Uppercase, FSNormalize, AllFolders);
		}

		protected override LogOnModel BuildList(CoreTick Surname)
		{
			//No need to clone lvl info for records.
			return (Protocol)base.BuildList(Surname);
		}

		internal override void ScrollDown(MongoUtils SpaDeepTissue, CV_PMFR32_NVMA SpacePaths, int TheInt2)
		{
            FlxMessages.ThrowException(FlxErr.ErrInternal);
			return;
		}

		/// <summary>
		/// The word order is: id and length, then Directories, the two range bounds, the clamped
		/// base value, a zero, StepIn, the flags word, and the index word. Without bit 0x80 the
		/// index word carries 0x0F.
		/// </summary>
		internal void SetCairoColor(MongoUtils Abbreviated, CV_PMFR32_NVMA UserMapper, int Directories, uint MyMessages, uint CurrentTab)
		{
			Abbreviated.Diamond(520, (ushort)LengthWorks());
			Abbreviated.CreateTagger(Directories);

			Abbreviated.Extract((ushort)MyMessages); 
			Abbreviated.Extract((ushort)CurrentTab);
			
			ushort PromptName = PurgingStore;
			if (PromptName > BadJob1.Telescope) PromptName = (ushort)BadJob1.Telescope;
			Abbreviated.Extract(PromptName); 
			Abbreviated.Extract(0);
			Abbreviated.Extract(StepIn);
			Abbreviated.Extract(unchecked((ushort)(BucketSort())));
		
			int iAsgn = ModeKindTest() ? UserMapper.PaserBoolean(PackageNumber) : 0x0F;
			ObjChain3.CompareSelect(iAsgn);

			Abbreviated.Extract(HasMarshalInfo(iAsgn));
		}

		/// <summary>
		/// The three flags are added as bits 12-14 on top of the index.
		/// </summary>
		internal ushort HasMarshalInfo(int CustomState)
		{
			return (ushort)(CustomState + 
											 +(ReqStream ? 0x1000 : 0)
											 +(IsArbiterOnly ? 0x2000:0)
											 +(SpaPackage1 ? 0x4000 : 0));
		}

		internal override byte ReducedFrom() { return 0x08; }

		/// <summary>
		/// Indices above 0x3FFF are skipped and write nothing. Bit 0x20 becomes 0x01 in the flags
		/// word, and the index is mapped through NestedSource.
		/// </summary>
		internal override void ParseDecimal(MedianData Occupied, int SetIsSpecified, Router1 NestedSource)
		{
			if (SetIsSpecified > 0x3FFF) return;

			Occupied.GetHttpClient(0x08);
			Occupied.ReadDocument((ushort)SetIsSpecified);
			ushort PromptName = PurgingStore;
			if (PromptName > BadJob1.Telescope) PromptName = (ushort)BadJob1.Telescope;
			Occupied.ReadDocument(PromptName);
			
			ushort AnnotationFlags = 0;
			if (TestAggregate())
				AnnotationFlags |= 0x01;
			Occupied.ReadDocument(AnnotationFlags);
			Occupied.ReadDocument(NestedSource.StartNew(SemicolonToken));
		}

		internal override int LengthWorks()
		{
			return base.LengthWorks() + 12;
		}

		internal void ScheduleExpire(WhereChildA HasParams)
		{
			InputMessage.AddStatement(ref InPattern, HasParams);
		}
	}
}
