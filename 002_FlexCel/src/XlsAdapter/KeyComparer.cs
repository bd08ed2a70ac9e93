/*
 * Holds one entry built from a 16-byte raw block, from explicit settings, or from an index alone.
 * Recipient packs a 3-bit level with option bits 0x10, 0x20, 0x40 and 0x80. Windows is a format
 * value that counts only while 0x80 is set, and Versions holds three more flags. IndexerAccess and
 * InitializeAll write the entry in two layouts. In the raw word at offset 14 and in TestNoLock's
 * output, the low 12 bits hold the format and bits 0x1000, 0x2000 and 0x4000 hold the three flags.
 */
using System;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    #region Variant
    internal class KeyComparer : StatusForDto
	{
        #region Private Variables
        internal ushort ArrayElements;
		internal ushort CommentsStack;
        private byte Recipient;
		private int Windows;
		private ClassWithGuid Versions;
		internal GenericArg SessionType;
		internal double StreamRevision;
		internal int Emails;
		internal int Repositories;
		internal int MemberList;
		internal int MutualAuth;
		#endregion

		#region Functions
		private void CreateAndMap(ClassWithGuid MaxStackSize, bool VarianceToken)
		{
			if (VarianceToken)
				Versions |= MaxStackSize;
			else
				Versions &= ~MaxStackSize;
		}

        /// <summary>
        /// 4095 masks the low 12 format bits; the next three are the flag bits above it.
        /// Max14BitValue, 16383, caps the 14-bit index.
        /// </summary>
        private const int HideContextMenuItem = 4095;
        private const int MyCheckFailed = 4096;
        private const int DefaultDestination = 8192;
        private const int PostWorkers = 16384;
        internal const int Max14BitValue = PostWorkers - 1;


		internal bool TokenIssuer
		{
			get { return (Versions & ClassWithGuid.AllLower) != 0; }
			set { CreateAndMap(ClassWithGuid.AllLower, value); }
		}

		internal bool AssertUser
		{
			get { return (Versions & ClassWithGuid.OldTextLength) != 0; }
			set { CreateAndMap(ClassWithGuid.OldTextLength, value); }
		}

		internal bool Counter1
		{
			get { return (Versions & ClassWithGuid.UselessOption2) != 0; }
			set { CreateAndMap(ClassWithGuid.UselessOption2, value); }
		}

		internal bool SetupState
		{
			get { return (Versions & ClassWithGuid.TrackingSpan) != 0; }
			set { CreateAndMap(ClassWithGuid.TrackingSpan, value); }
		}

		internal bool InnerContent
		{
			get { return (Versions & ClassWithGuid.Padding) != 0; }
			set { CreateAndMap(ClassWithGuid.Padding, value); }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Reads the index from offset 6 (masked to 14 bits, then clamped by ILRanges), a ushort at
		/// 10, Recipient at 12 and the flags word at 14. Recipient must be read before
		/// AsyncTerminate is checked. The format is kept raw when CanSet is null, mapped through
		/// CanSet when 0x80 is set, and 0 otherwise.
		/// </summary>
		internal KeyComparer(byte[] IfMatchETag, RegularTimeout CanSet)
		{
            ILRanges = (ushort)(BitConverter.ToUInt16(IfMatchETag, 6) & Max14BitValue);
			CommentsStack = BitConverter.ToUInt16(IfMatchETag, 10);
			Recipient = IfMatchETag[12];

			int RowFlagsHi = BitConverter.ToUInt16(IfMatchETag, 14);
            TokenIssuer = (RowFlagsHi & MyCheckFailed) != 0;
            AssertUser = (RowFlagsHi & DefaultDestination) != 0;
            Counter1 = (RowFlagsHi & PostWorkers) != 0;

			if (CanSet == null)
			{
				Windows = (RowFlagsHi & HideContextMenuItem);
			}
            else if (AsyncTerminate())
            {
                Windows = CanSet.CreateLayout(RowFlagsHi & HideContextMenuItem);
            }
            else
            {
                Windows = 0;
            }
		}

		/// <summary>
		/// Windows is kept only when ScrolledWindow is true and it fits in
		/// 0..TimeOfDay.CallLocation. The index is clamped to 0..TimeOfDay.Counter6. CommitAll
		/// keeps the low 3 bits of AsBsonSymbol, so 9 becomes level 1.
		/// </summary>
		internal KeyComparer(int WebRootUrl, bool ScrolledWindow, int RequiredArity, bool ResourceFiles, bool Tooltip, bool TypeCharacter, int AsBsonSymbol, bool FixedLength, bool IsForwarder, bool AccessTokenUrl)
		{
            if (WebRootUrl < 0 || WebRootUrl > TimeOfDay.CallLocation || !ScrolledWindow)
            {
                Windows = 0;
            }
            else
            {
                Windows = WebRootUrl;
            }

            if (RequiredArity < 0)
            {
                ILRanges = 0;
            }
            else if (RequiredArity > TimeOfDay.Counter6)
            {
                ILRanges = (ushort)TimeOfDay.Counter6;
            }
            else
            {
                ILRanges = (ushort)RequiredArity;
            }

			Recipient = (byte)((Tooltip ? 0x10 : 0) | (TypeCharacter ? 0x20 : 0) | (ResourceFiles ? 0x40 : 0) | (ScrolledWindow ? 0x80 : 0));
			CommitAll(AsBsonSymbol);
            TokenIssuer = IsForwarder;
			AssertUser = AccessTokenUrl;
			Counter1 = FixedLength;
		}

		internal KeyComparer(int Column1)
		{
			ILRanges = (ushort)Column1;
			Recipient = 0;
			Windows = 0;
		}

        internal override int Access
		{
			get
			{
				return 520;
			}
		}
		#endregion

		#region Get Set

		/// <summary>
		/// Reads 0 while bit 0x80 is clear; setting any value turns 0x80 on.
		/// </summary>
		internal int Repeatcount
		{
			get
			{
				if (AsyncTerminate())
				{
					return Windows;
				}
				return 0;
			}
			set
			{
                Recipient |= 0x80;
				Windows = value;
			}
		}
		
        internal ushort ILRanges
		{
			get
			{
				return ArrayElements;
			}
			set
			{
				if (value > TimeOfDay.Counter6)
					value = (ushort)TimeOfDay.Counter6;
				if (value < 0)
					value = 0;

				ArrayElements = value;
			}
		}

		internal void AddCssAsset()
		{
            Recipient |= 0x40;
		}

		internal void AddDistinct()
		{
            Recipient = (byte)(Recipient & ~0x40);
		}

		/// <summary>
		/// Sets bits 0x20/0x10 from the level compared with ClosingBracket; level 0 changes
		/// nothing. Example: level 2, ClosingBracket 3, HandlerEnd true gives 0x10 set and 0x20
		/// cleared, since &amp; binds tighter than | in (Recipient &amp; ~0x20 | 0x10).
		/// </summary>
		internal void SplitAfter(int ClosingBracket, TCollapseChildrenMode XmlEncode, bool HandlerEnd)
		{
			int bo = FromObjectGuid();
            if (bo == 0) return;

			if( ! (bo < ClosingBracket))
			{
                Recipient |= 0x20;

				if (HandlerEnd)
				{
					if (XmlEncode == TCollapseChildrenMode.Collapsed) Recipient |= 0x10;
					if (XmlEncode == TCollapseChildrenMode.Expanded) Recipient = (byte)(Recipient & ~0x10);
				}
			}
			else
			{
				if (HandlerEnd && bo == ClosingBracket - 1)
				{
                    Recipient = (byte)(Recipient & ~0x20 | 0x10);
				}
				else
				{
                    Recipient = (byte)(Recipient & ~0x20 & ~0x10);
				}
			}
		}

		internal void RunInThread(bool IconFile)
		{
            if (IconFile) Recipient |= 0x20;
            else Recipient = (byte)(Recipient  & ~0x20);
		}

		internal bool CheckEnough()
		{
            return ((Recipient & 0x40) != 0x40);
		}

		internal bool ToObject()
		{
            return (Recipient & 0x10) == 0x10;
		}

		internal bool GetListeners()
		{
            return (Recipient & 0x20) == 0x20;
		}

		internal bool AsyncTerminate()
		{
            return (Recipient & 0x80) == 0x80;
		}

		/// <summary>
		/// True when anything differs from the given defaults: any Recipient bit other than 0x20,
		/// bit 0x20 disagreeing with IsSynchronized, or ILRanges not equal to ActionMethod.
		/// </summary>
		internal bool GetPredicate(int ActionMethod, bool IsSynchronized)
		{
            var inParamsChanged = (Recipient & 0x20) != 0;
            var changedParamsCount = IsSynchronized ^ inParamsChanged;
            return ((Recipient & ~0x20) != 0 || changedParamsCount || !(ILRanges == ActionMethod));
        }

		/// <summary>
		/// Example: Recipient 0x85 gives 0x185.
		/// </summary>
		internal int SetByStream()
		{
			return (ushort)Recipient + 0x100;
		}

		internal void ParsePageRange(int Information)
		{
			Recipient = (byte)(Information & 0xFF);
		}

		internal void CommitAll(int Cancelled)
		{ 
			Recipient = (byte)((Recipient & ~7) | (Cancelled & 7));
		}

		internal int FromObjectGuid()
		{
			return Recipient & 7;
		}


        /// <summary>
        /// Clamps ABoolean up to LockStatistics and InitCount down to HasGetHashCode + 1, then
        /// keeps ABoolean ≤ InitCount. Example: 2, 5, ABoolean 0, InitCount 10 gives 2 and 6.
        /// </summary>
        internal void ParsePaths(LeafCmplx64 FormatterType, MarkerBookmark NewReference, int LockStatistics, int HasGetHashCode, int CounterHelp, uint ABoolean, uint InitCount)
		{
            if (ABoolean < LockStatistics) ABoolean = (ushort)LockStatistics;

            if (InitCount > HasGetHashCode + 1) InitCount = (ushort)(HasGetHashCode + 1);

			if (ABoolean > InitCount) ABoolean = InitCount;

            IndexerAccess(FormatterType, NewReference, CounterHelp, ABoolean, InitCount);
		}


        #region Clone
        protected override CSharpLanguage ResetBarrier(FloorFixture NotNullTwo)
		{
            return (KeyComparer)base.ResetBarrier(NotNullTwo);
        }
        #endregion
        #endregion

        #region Expressions
        #region IPtgToken Members
        internal override void UpdateJobData(LeafCmplx64 IsSetter, MarkerBookmark FeatureArgs, int IsSynthetic)
		{
			FlxMessages.ThrowException(FlxErr.ErrInternal);
			return;
		}
		#endregion
		#endregion

		#region Store / Load

		/// <summary>
		/// Writes the fields in a fixed order of ushorts after the header; the last word is the
		/// format (15 when 0x80 is clear) with the flag bits added by TestNoLock.
		/// </summary>
		internal void IndexerAccess(LeafCmplx64 ParentTreeView, MarkerBookmark ToPath, int NamespaceURI, uint ExcludedDates, uint TenantName)
		{
            ParentTreeView.AllTriggers(520, (ushort)Notify());

			ParentTreeView.SetMaxScan(NamespaceURI);

			ParentTreeView.DefineParam((ushort)ExcludedDates);
			ParentTreeView.DefineParam((ushort)TenantName);

			ushort HA8 = ILRanges;
			if (HA8 > TimeOfDay.Counter6) HA8 = (ushort)TimeOfDay.Counter6;
			ParentTreeView.DefineParam(HA8);

			ParentTreeView.DefineParam(0);

			ParentTreeView.DefineParam(CommentsStack);

            ParentTreeView.DefineParam((ushort)SetByStream());

			int RowFormat = AsyncTerminate() ? ToPath.TupleSelect(Windows) : 15;
			CaptureNode.ParseResult(RowFormat);
			ParentTreeView.DefineParam(TestNoLock(RowFormat));
		}

		/// <summary>
		/// Example: format 15 with only TokenIssuer set gives 0x100F.
		/// </summary>
		internal ushort TestNoLock(int RouteIterator)
		{			
			return (ushort)(RouteIterator + (TokenIssuer ? 0x1000 : 0)+ (AssertUser ? 0x2000 : 0) + (Counter1 ? 0x4000 : 0));
		}

		internal override byte HandleDragOver()
		{
			return 0x08;
		}

		/// <summary>
		/// Writes tag 0x08, ShouldIgnore, the clamped index, flag word bit 0 from 0x20, then the
		/// mapped Repeatcount.
		/// </summary>
		internal override void InitializeAll(ThingTwo ExtraParam, int ShouldIgnore, PowFunction JobInstance)
		{
			if (ShouldIgnore > Max14BitValue) return; //should not happen, but writing it to a file could write a bomb.

			ExtraParam.InvokeToString(0x08);

			ExtraParam.ArrayFields((ushort)ShouldIgnore);

			ushort HA8 = ILRanges;
			if (HA8 > TimeOfDay.Counter6) HA8 = (ushort)TimeOfDay.Counter6;
			ExtraParam.ArrayFields(HA8);

			ushort Flags = 0;
			if (GetListeners())
			{
				Flags |= 0x0001;
			}
			ExtraParam.ArrayFields(Flags);
			ExtraParam.ArrayFields(JobInstance.SimpleLinq(Repeatcount));
		}
	
        internal override int Notify()
		{
			return base.Notify() + 12;
		}

		#endregion

		#region Attached data


		internal void GetMetaInfo(OAuthStrings NSDiag)
		{
			GenericArg.SoftWait(ref SessionType, NSDiag);
		}

        #endregion
    }
    #endregion
}
