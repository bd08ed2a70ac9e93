/*
 * Drawing-record objects that each hold one slot on a shared owner, plus an id table that hands
 * out numbers in blocks of 1024. NuGetPack, FermionTerm and BinderWrapper each claim a single slot
 * when they are built or copied, and throw if the slot is taken. Each releases its slot in
 * RemapBlockCopy. BinderWrapper keeps its table in UserOnly as a 16-byte header followed by 8-byte
 * entries of (owner number, used count). FermionTerm draws ids from that table, and QnAMakerModule
 * stores the id it is given when copied. ButtonMixin is a small value of one of five kinds whose
 * payload accessors throw when asked for the wrong kind.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.Render;
using System.Security;
using FlexCel.Parser;
using System.Diagnostics;
using FlexCel.Report;

namespace FlexCel.XlsAdapter
 {
	/// <summary>
	/// Its children in PageLocation are addressed by 1-based position in the methods below.
	/// </summary>
	internal class NuGetPack : NewsSkillState 
	{
		internal NuGetPack(StateMachine AsObjectId, TryFinally LockTime, Department TypeArgument, NewsSkillState ServerVersion) : base(AsObjectId, LockTime, TypeArgument, ServerVersion)
		{
			CleanDB(); 
		}

 
		/// <summary>
		/// Claims DarkenOp.LazyCollection and throws ErrBStoreDuplicated if another instance
		/// already holds it, so one owner has at most one instance until RemapBlockCopy frees the
		/// slot.
		/// </summary>
		private void CleanDB()
		{

			if (DarkenOp.LazyCollection != null)
			{
				XlsMessages.ThrowException(XlsErr.ErrBStoreDuplicated);
			}

			DarkenOp.LazyCollection = this;
		}

		/// <summary>
		/// The copy made by the base claims the slot on its own DarkenOp, so copying into an owner
		/// that already has one throws.
		/// </summary>
		protected override HardEncoder ThrowException(int UnderlyingList, int FinishTask, Department IsLiteral, TryFinally BlobString, MvxImageCache Evaluating)
		{
			NuGetPack Result = (NuGetPack)base.ThrowException(UnderlyingList, FinishTask, IsLiteral, BlobString, Evaluating);
			Result.CleanDB();
			return Result;
		}

		internal override void RemapBlockCopy()
		{
			base.RemapBlockCopy();

			// Cleared after base cleanup so that a new instance can later be registered on this
			// owner.
			DarkenOp.LazyCollection = null;
		}

		internal void HandleGrouping(int XapFile)
		{
			// The index is 1-based and valid from 1 to ViewportHeight: with 3 children, 3 maps to
			// PageLocation[2], while 0 or 4 throw ErrExcelInvalid. The child must be an
			// EndpointDriver or the cast throws.
			if (XapFile < 1 || XapFile > PageLocation.ViewportHeight) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			((EndpointDriver)PageLocation[XapFile - 1]).EnforceMerge();
		}

		internal void JsonOnly(int OutputCount)
		{
			// Same 1-based range check as HandleGrouping, calling GetFunctions instead of
			// EnforceMerge.
			if (OutputCount < 1 || OutputCount > PageLocation.ViewportHeight) XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			((EndpointDriver)PageLocation[OutputCount - 1]).GetFunctions();
		}

		/// <summary>
		/// Stores each child's 1-based position, the numbering HandleGrouping and JsonOnly accept.
		/// The stored values do not follow later changes to the list unless this is called again.
		/// </summary>
		internal void PutSetting()
		{
			for (int i = 0; i < PageLocation.ViewportHeight; i++)
			{
                ((EndpointDriver)PageLocation[i]).TagNoWrap = i + 1;
			}
		}

		internal override void AddMethod(PlainStylizer IsInstance, ProdTypeB Claims, DomainImplB FriendlyName)
		{
			base.AddMethod(IsInstance, Claims, FriendlyName);
		}

		/// <summary>
		/// Child count, which is the upper bound of the 1-based indexes.
		/// </summary>
		public int CreditText
		{
			get
			{
				return PageLocation.ViewportHeight;
			}
		}

	}

	internal struct QueryConstants
	{
		internal byte[] StateText;
		internal FlexCel.Core.TXlsImgType PoolSize;

		/// <summary>
		/// Deep copy: the result gets its own array, so writes to one do not reach the other, and a
		/// null array stays null.
		/// </summary>
		public QueryConstants TryDeserialize()
		{
			QueryConstants Result = new QueryConstants();

			Result.PoolSize = this.PoolSize;

			if (this.StateText != null)
			{
				Result.StateText = new byte[this.StateText.Length];
				this.StateText.CopyTo(Result.StateText, 0);
			}

			return Result;
		}
	}

	/// <summary>
	/// UserOnly holds two little-endian 32-bit fields: a count at offset 0 that IsDerivedFrom
	/// raises and ContentsEqual lowers, and at offset 4 the value handed to SizeAllocate.
	/// </summary>
	internal class FermionTerm: ReplDelegate
	{
		internal FermionTerm(StateMachine BookMeeting, TryFinally StockCount, Department ImplClassName, NewsSkillState InExpression)
			: base(BookMeeting, StockCount, ImplClassName, InExpression)
		{
			StringTest1();
		}

		/// <summary>
		/// Allows one instance per DynamicErasure and throws ErrDgDuplicated on a second.
		/// </summary>
		private void StringTest1()
		{

			if (DynamicErasure.VECTOR != null)
			{
				XlsMessages.ThrowException(XlsErr.ErrDgDuplicated);
			}

			DynamicErasure.VECTOR = this;
		}

		/// <summary>
		/// SubType goes above the low four bits of the first StateMachine argument, so 3 becomes
		/// 48. Offset 4 starts at SpaRoom13 + 1.
		/// </summary>
		internal FermionTerm(long ArrowVisible, int SubType, long SpaRoom13, TryFinally BoundType, Department ActionName, NewsSkillState Shortened)
			:
			base(new StateMachine((int)SubType << 4, 61448, 8), BoundType, ActionName, Shortened)
		{
			StringTest1();
			FlexCel.Core.LittleEndian.SetUInt32(UserOnly, 0, ArrowVisible);
			FlexCel.Core.LittleEndian.SetUInt32(UserOnly, 4, SpaRoom13 + 1);
			ReadLocalTime = WrappedObject;
		}

		internal override void RemapBlockCopy()
		{
			// Frees this instance's entries in NameDefault's table, keyed by NormalIf(), before
			// base cleanup. The VECTOR slot is cleared last.
			DarkenOp.NameDefault.IsBaseClass(NormalIf());

			base.RemapBlockCopy();

			DynamicErasure.VECTOR = null;
		}

		/// <summary>
		/// A copy gets fresh numbering from the target's NameDefault, which must exist. Its count
		/// is reset to 0, IsSeperator gives a new owner number (stored in Label6 above the low four
		/// bits) and the first id of a new block, and that id + 1 is stored at offset 4.
		/// </summary>
		protected override HardEncoder ThrowException(int UseSsl, int CommandScript, Department SpaceId, TryFinally FieldOfView, MvxImageCache ScrolledWindow)
		{
			FermionTerm Result = (FermionTerm)base.ThrowException(UseSsl, CommandScript, SpaceId, FieldOfView, ScrolledWindow);

			Result.StringTest1();

			FlexCel.Core.LittleEndian.SetUInt32(Result.UserOnly, 0, 0);

			int StrTypeId;
			long NextActionTime;
			Result.DarkenOp.NameDefault.IsSeperator(out StrTypeId, out NextActionTime);

			Result.Label6 = StrTypeId << 4;
			FlexCel.Core.LittleEndian.SetUInt32(Result.UserOnly, 4, NextActionTime + 1);

			return Result;
		}

		/// <summary>
		/// Bumps the count, passes the stored value to SizeAllocate and keeps the returned id, so
		/// the next call asks about the same block again.
		/// </summary>
		internal long IsDerivedFrom()
		{
			FlexCel.Core.LittleEndian.AddUInt32(UserOnly, 0, 1);
			long ActionTime = FlexCel.Core.LittleEndian.GetUInt32(UserOnly, 4);
			long Action = DarkenOp.NameDefault.SizeAllocate(NormalIf(), ActionTime);
			FlexCel.Core.LittleEndian.SetUInt32(UserOnly, 4, Action);
			return Action;
		}

		/// <summary>
		/// Undoes IsDerivedFrom's count increment and lowers NameDefault's total at its offset 8.
		/// </summary>
		internal void ContentsEqual()
		{
			FlexCel.Core.LittleEndian.AddUInt32(UserOnly, 0, -1);

			DarkenOp.NameDefault.SimpleTest2(NormalIf());
		}
	}

	/// <summary>
	/// Header fields: offset 0 holds one above the largest id handed out, 4 starts at 1 and grows
	/// with the table, 8 counts allocations, and 12 counts registered owners. Entries from offset
	/// 16 onward are 8 bytes each, one per block of 1024 ids.
	/// </summary>
	internal class BinderWrapper: ReplDelegate
	{
		internal BinderWrapper(StateMachine UnsavedValue, TryFinally IsUnrealized, Department CanAccept, NewsSkillState IsInProgress)
			: base(UnsavedValue, IsUnrealized, CanAccept, IsInProgress)
		{
			ReadText();
		}


		private void ReadText()
		{

			// Allows one table per DarkenOp and throws ErrDggDuplicated on a second.
			if (DarkenOp.NameDefault != null)
			{
				XlsMessages.ThrowException(XlsErr.ErrDggDuplicated);
			}

			DarkenOp.NameDefault = this;
		}

		internal BinderWrapper(TryFinally SignReturnTo, Department ReadingMode, NewsSkillState CompileUnits)
			:
			base(new StateMachine(0, 61446, 16), SignReturnTo, ReadingMode, CompileUnits)
		{
			// A fresh table has only the header (2, 1, 0, 0) and no entries, so ReadLocalTime is
			// 16.
			ReadText();
			FlexCel.Core.LittleEndian.SetUInt32(UserOnly, 0, 2);
			FlexCel.Core.LittleEndian.SetUInt32(UserOnly, 4, 1);
			FlexCel.Core.LittleEndian.SetUInt32(UserOnly, 8, 0);
			FlexCel.Core.LittleEndian.SetUInt32(UserOnly, 12, 0);
			ReadLocalTime = 16;
		}
		
		internal override void RemapBlockCopy()
		{
			base.RemapBlockCopy();
			DarkenOp.NameDefault = null;
		}

		protected override HardEncoder ThrowException(int KeyValue, int IsByteArray, Department IsReplicaSet, TryFinally IsEmptyChanged, MvxImageCache Schedule)
		{
			BinderWrapper Result = (BinderWrapper)base.ThrowException(KeyValue, IsByteArray, IsReplicaSet, IsEmptyChanged, Schedule);
			Result.ReadText();
			return Result;
		}

		/// <summary>
		/// Owners added by IsSeperator minus those released by IsBaseClass; WriteBlob tests it.
		/// </summary>
		private long IntValues
		{
			get
			{
				return FlexCel.Core.LittleEndian.GetUInt32(UserOnly, 12);
			}
			set
			{
				FlexCel.Core.LittleEndian.SetUInt32(UserOnly, 12, value);
			}
		}

		private void MakeBlack(ref int PaidDate, bool PlaParent, long NextActionTime, out long AsBsonValue)
		{
			// With PlaParent set, the owner number becomes one more than the largest owner in the
			// table (1 if none), and the first entry with owner 0 is taken.
			int NewPos = -1;
			if (PlaParent)
			{
				PaidDate = 1;
				for (int pos = 16; pos + 7 < UserOnly.Length; pos += 8)
				{
					long dt = FlexCel.Core.LittleEndian.GetUInt32(UserOnly, pos);
					if (NewPos < 0 && dt == 0) NewPos = pos;
					if (dt >= PaidDate) PaidDate = (int)(dt + 1);
				}
			}
			else
			{
				// With PlaParent clear, PaidDate is kept and the scan runs from the end. It takes
				// the free entry nearest the end, but only among those after this owner's last
				// entry, since the loop stops on reaching that entry.
				for (int pos = UserOnly.Length - 8; pos >= 16; pos -= 8)
				{
					long action = FlexCel.Core.LittleEndian.GetUInt32(UserOnly, pos);
					if (NewPos < 0 && action == 0) NewPos = pos;
					if (action == PaidDate) break;
				}
			}

			// With no free entry, the array grows by 8 bytes, the new entry is appended, both size
			// fields grow by 8, and header offset 4 is raised.
			if (NewPos < 0)
			{
				byte[] newStack = new byte[UserOnly.Length + 8];
				Array.Copy(UserOnly, 0, newStack, 0, UserOnly.Length);
				NewPos = UserOnly.Length;
				UserOnly = newStack;
				WrappedObject = this.WrappedObject + 8;
				ReadLocalTime = ReadLocalTime + 8;
				FlexCel.Core.LittleEndian.AddUInt32(UserOnly, 4, 1);
			}

			FlexCel.Core.LittleEndian.SetUInt32(UserOnly, NewPos, PaidDate);
			FlexCel.Core.LittleEndian.SetUInt32(UserOnly, NewPos + 4, NextActionTime);

			// Returns the block's first id: the entry at 16 gives 1024, and the entry at 40 gives
			// ((40-16)/8+1)*1024 = 4096.
			AsBsonValue = ((NewPos - 16) / 8 + 1) * 1024;
		}

		/// <summary>
		/// Registers a new owner: DefaultFilter receives its number and InputDateTime the first id
		/// of its block, whose used count starts at 0.
		/// </summary>
		internal void IsSeperator(out int DefaultFilter, out long InputDateTime)
		{
			DefaultFilter = -1;

			MakeBlack(ref DefaultFilter, true, 0, out InputDateTime);
			long num = this.IntValues;
			this.IntValues = num + 1L;			
		}

		/// <summary>
		/// Opens another block for an existing owner, with Subdomain as its starting used count.
		/// </summary>
		private void GetLines(int ResponseLength, long Subdomain, out long Int64Value)
		{
			MakeBlack(ref ResponseLength, false, Subdomain, out Int64Value);
		}


		/// <summary>
		/// Frees every entry of owner CanEvaluate by zeroing its owner field; the used count stays
		/// until MakeBlack reuses the entry. Entries are never removed, so the array never shrinks.
		/// </summary>
		internal void IsBaseClass(int CanEvaluate)
		{
			int pos;
			for (pos = 16; pos + 7 < UserOnly.Length; pos += 8)
			{
				if (FlexCel.Core.LittleEndian.GetUInt32(UserOnly, pos) == CanEvaluate)
				{
					FlexCel.Core.LittleEndian.SetUInt32(UserOnly, pos, 0);
				}
			}

			long num = this.IntValues;
			this.IntValues = num - 1L;
		}

		/// <summary>
		/// Finds the block of ReplyEmails: 2050 gives index 1, the entry at 24. If that entry
		/// belongs to PInvokeInfo and has fewer than 1024 used, the id is 2048 + used and used
		/// grows by 1. Values under 1024 give index -1, which fails the range check.
		/// </summary>
		internal long SizeAllocate(int PInvokeInfo, long ReplyEmails)
		{
			long NewLock = -1;
			int FreelistPos = (int)(ReplyEmails / 1024) - 1;
			int AttachedStyleStorage = 16 + FreelistPos * 8;
			if (AttachedStyleStorage >= 16 && AttachedStyleStorage <= UserOnly.Length - 8
				&& FlexCel.Core.LittleEndian.GetUInt32(UserOnly, AttachedStyleStorage) == PInvokeInfo && FlexCel.Core.LittleEndian.GetUInt32(UserOnly, AttachedStyleStorage + 4) < 1024)
			{
				NewLock = (FreelistPos + 1) * 1024 + FlexCel.Core.LittleEndian.GetUInt32(UserOnly, AttachedStyleStorage + 4);
				FlexCel.Core.LittleEndian.AddUInt32(UserOnly, AttachedStyleStorage + 4, 1);
			}

			if (NewLock < 0)
			{
				// Otherwise a new block opens with used count 1, and its first id is returned.
				GetLines(PInvokeInfo, 1, out NewLock);
			}

			// Raises the allocation count and keeps offset 0 one above the largest id returned.
			FlexCel.Core.LittleEndian.AddUInt32(UserOnly, 8, 1);
			long Head = FlexCel.Core.LittleEndian.GetUInt32(UserOnly, 0);
			if (NewLock + 1 > Head) FlexCel.Core.LittleEndian.SetUInt32(UserOnly, 0, NewLock + 1);

			return NewLock;
		}

		internal void SimpleTest2(int InfoMessages)
		{
			// Counterpart of SizeAllocate's increment at offset 8; only that counter changes.
			FlexCel.Core.LittleEndian.AddUInt32(UserOnly, 8, -1);
		}

		internal bool WriteBlob()
		{
			// True once as many owners have been released as were added.
			return IntValues <= 0;
		}
	}


    /// <summary>
    /// Keeps its id (LevelOrdinal) at offset 0 and option bits at offset 4.
    /// </summary>
    internal class QnAMakerModule: ReplDelegate
    {
        internal QnAMakerModule(StateMachine AsBsonSymbol, TryFinally ReflectedType, Department VimBufferData, NewsSkillState IsComplex)
            : base(AsBsonSymbol, ReflectedType, VimBufferData, IsComplex)
        {
            UpdateName();
        }

        private void UpdateName()
        {
            // Either target may be absent; a null target is skipped.
            if (DynamicErasure.ArgumentCount != null) DynamicErasure.ArgumentCount.ParseOptions(this);
            if (MemStreams != null) ((CecilLoader)MemStreams).PublicKey = this;
        }

        /// <summary>
        /// Bare instance with no StateMachine and no registration, whose 4-byte UserOnly holds only
        /// LevelOrdinal.
        /// </summary>
        internal QnAMakerModule(long TraceLevel): base(null, null, null, null)
        {
            UserOnly = new byte[4];
            LevelOrdinal = TraceLevel;
        }

        internal QnAMakerModule(int IssuedUtc, long Sensors, TryFinally SecretColumn, Department Mapped, NewsSkillState UnixEpoch,
            bool TimerService, bool BlargPlus3, bool Numbers, bool UrlPathSegment, bool KeysAsStrings, bool LastExtentSize)
            : base(new StateMachine(IssuedUtc, 61450, 8), SecretColumn, Mapped, UnixEpoch)
        {
            UpdateName();
            LevelOrdinal = Sensors;
            // Bits are set in a fixed order unlike the parameter order: TimerService 1, BlargPlus3
            // 2, Numbers 4, LastExtentSize 256, KeysAsStrings 512, UrlPathSegment 2048. For
            // example, TimerService plus UrlPathSegment gives 2049.
            int Options = 0;
            if (TimerService) Options |= 1;
            if (BlargPlus3) Options |= 2;
            if (Numbers) Options |= 4;
            if (LastExtentSize) Options |= 256;
            if (KeysAsStrings) Options |= 512;
            if (UrlPathSegment) Options |= 2048;

            FlexCel.Core.LittleEndian.SetUInt32(UserOnly, 4, Options);

            ReadLocalTime = 8;
        }

        internal override void RemapBlockCopy()
        {
            // After base cleanup, the drawing count is lowered, this is removed from Isvolatile
            // and, if its id is found, from ArgumentCount. PublicKey is cleared and WrapNoEncrypt
            // releases the id. Each step is skipped when its target is null.
            base.RemapBlockCopy();

            if (DynamicErasure.VECTOR != null) DynamicErasure.VECTOR.ContentsEqual();
            if (DynamicErasure.Isvolatile != null) DynamicErasure.Isvolatile.TestOneC(this);
            int AnActionId;
            if (DynamicErasure.ArgumentCount != null && DynamicErasure.ArgumentCount.GetDescription(LevelOrdinal, out AnActionId)) DynamicErasure.ArgumentCount.GetBinder(AnActionId);
            if (MemStreams != null) ((CecilLoader)MemStreams).PublicKey = null;
            if (DynamicErasure.WrapNoEncrypt != null) DynamicErasure.WrapNoEncrypt.ImageSections(LevelOrdinal);
        }

        protected override HardEncoder ThrowException(int Relevant, int Rights, Department Deletetrigger, TryFinally OAuthChannel, MvxImageCache CacheEnabled)
        {
            QnAMakerModule Result = (QnAMakerModule)base.ThrowException(Relevant, Rights, Deletetrigger, OAuthChannel, CacheEnabled);
            Result.UpdateName();
            // The copy takes a new id from the target's VECTOR, which must be set because it is
            // dereferenced without a check.
            Result.LevelOrdinal = Result.DynamicErasure.VECTOR.IsDerivedFrom();
            return Result;
        }

        internal long LevelOrdinal
        {
            get
            {
                return FlexCel.Core.LittleEndian.GetUInt32(UserOnly, 0);
            }
            set
            {
                FlexCel.Core.LittleEndian.SetUInt32(UserOnly, 0, value);
            }
        }

        internal long OptionalValue
        {
            get
            {
                return FlexCel.Core.LittleEndian.GetUInt32(UserOnly, 4);
            }
            set
            {
                FlexCel.Core.LittleEndian.SetUInt32(UserOnly, 4, value);
            }
        }

        /// <summary>
        /// The type sits above the low four bits of Label6, and the setter keeps those bits: Label6
        /// 0x25 reads as type 2, and setting 7 gives 0x75.
        /// </summary>
        internal TShapeType AstNodes
        {
            get
            {
                return (TShapeType)(Label6 >> 4);
            }
            set
            {
                this.Label6 = ((int)value << 4) | (this.Label6 & 15);
            }
        }

        internal override void AddMethod(PlainStylizer RequestedSeats, ProdTypeB InPath, DomainImplB BlobContext)
        {
            int OldJit = Label6;
            long OldFlags = OptionalValue;
            
            try
            {
                // Types from 1000 up are rewritten only for the base call, keeping the low four
                // bits. RightArrow is written as type 13 (208 >> 4), Trapezoid2007 as type 8 with
                // option bit 128 flipped, and any other as type 0.
                if ((int)AstNodes >= 1000)
                {
                    int OldJitRot = OldJit & 15;

                    switch (AstNodes)
                    {
                        case TShapeType.RightArrow:
                            Label6 = OldJitRot | 208;
                            break;

                        case TShapeType.Trapezoid2007:
                            Label6 = OldJitRot | 128;
                            if ((OptionalValue & 128) == 0) OptionalValue |= 128;
                            else OptionalValue &= ~128;
                            break;

                        default:
                            Label6 &= 15; //strips type info.
                            break;
                    }
                }

                base.AddMethod(RequestedSeats, InPath, BlobContext);
            }
            finally
            {
                // Restores both values even if base.AddMethod throws.
                Label6 = OldJit;
                OptionalValue = OldFlags;
            }
        }
    }



    /// <summary>
    /// YyFinal names the kind, and the matching fields hold its payload: a number, an
    /// EndpointDriver, or a byte array with a flag.
    /// </summary>
    internal class ButtonMixin
    {
        private readonly DropModel YyFinal;

        private readonly int LinqKeywords;
        private readonly byte[] Categories;
        private readonly EndpointDriver Effect;

        public ButtonMixin(bool ViewBag)
        {
            // The bool chooses between two kinds that carry no payload.
            if (ViewBag) YyFinal = DropModel.OwnerTree;
            else YyFinal = DropModel.INDENT;
        }

        public ButtonMixin(int ActualSize)
        {
            YyFinal = DropModel.MatchLength;
            LinqKeywords = ActualSize;
        }

        public ButtonMixin(EndpointDriver IsArbiter)
        {
            YyFinal = DropModel.CompileTasks;
            Effect = IsArbiter;
        }

        public ButtonMixin(bool Octoface, byte[] Variadic)
        {
            YyFinal = DropModel.CorAppDomain;
            Categories = Variadic;
            // The flag shares LinqKeywords with the number kind, stored as 1 or 0. The array is
            // kept as given, not copied.
            if (Octoface) LinqKeywords = 1;
            else LinqKeywords = 0;
        }

        /// <summary>
        /// Copies the array but shares the EndpointDriver.
        /// </summary>
        public ButtonMixin(ButtonMixin StreamsToSend)
        {
            YyFinal = StreamsToSend.YyFinal;
            LinqKeywords = StreamsToSend.LinqKeywords;
            Effect = StreamsToSend.Effect;
            if (StreamsToSend.Categories != null)
            {
                Categories = new byte[StreamsToSend.Categories.Length];
                StreamsToSend.Categories.CopyTo(Categories, 0);
            }
        }

        private void AddBreakOrigin(DropModel ContentPreview)
        {
            // Throws ErrValueIsNotOfType naming the requested kind and the held kind.
            if (YyFinal != ContentPreview)
                FlxMessages.ThrowException(FlxErr.ErrValueIsNotOfType, FlexCel.Core.KVPair.EnumGetName<DropModel>(ContentPreview), FlexCel.Core.KVPair.EnumGetName<DropModel>(YyFinal));
        }


        /// <summary>
        /// Builds a new instance on every read.
        /// </summary>
        public static ButtonMixin SpaDuration { get { return new ButtonMixin(true); } }

        public int ButtonToolTip
        {
            get
            {
                AddBreakOrigin(DropModel.MatchLength);
                return LinqKeywords;
            }
        }

        public EndpointDriver Component1
        {
            get
            {
                AddBreakOrigin(DropModel.CompileTasks);
                return Effect;
            }
        }

        public byte[] AskForAttendee
        {
            get
            {
                AddBreakOrigin(DropModel.CorAppDomain);
                return Categories;
            }
        }

        public bool IsDynamic
        {
            get
            {
                AddBreakOrigin(DropModel.CorAppDomain);
                // Reads the flag stored by the byte-array constructor.
                return LinqKeywords != 0;
            }
        }

        public bool IdentityInsert
        {
            get
            {
                return YyFinal == DropModel.MatchLength;
            }
        }

        public bool HourlyWage
        {
            get
            {
                return YyFinal == DropModel.CompileTasks;
            }
        }

        public bool UpdatedTime
        {
            get
            {
                return YyFinal == DropModel.CorAppDomain;
            }
        }

        public bool Friction
        {
            get
            {
                return YyFinal == DropModel.OwnerTree;
            }
        }

        /// <summary>
        /// Duplicates through the copy constructor, so the byte array is copied too.
        /// </summary>
        public ButtonMixin TestSatAndSun()
        {
            return new ButtonMixin(this);
        }

        public override bool Equals(object IsDeclared)
        {
            var TestCanonicaliseNode = IsDeclared as ButtonMixin;
            if (TestCanonicaliseNode == null) return false;

            // Kinds already match here; for the int, shape and byte-array kinds the payloads are
            // compared too.
            if (YyFinal != TestCanonicaliseNode.YyFinal) return false;
            switch (YyFinal)
            {
                case DropModel.INDENT:
                    return TestCanonicaliseNode.YyFinal == DropModel.INDENT;

                case DropModel.MatchLength:
                    return TestCanonicaliseNode.IdentityInsert && LinqKeywords == TestCanonicaliseNode.LinqKeywords;

                case DropModel.CompileTasks:
                    return TestCanonicaliseNode.HourlyWage && object.Equals(Effect, TestCanonicaliseNode.Effect);

                case DropModel.CorAppDomain:
                    return TestCanonicaliseNode.UpdatedTime && LinqKeywords == TestCanonicaliseNode.LinqKeywords && Categories == TestCanonicaliseNode.Categories;

                case DropModel.OwnerTree:
                    return TestCanonicaliseNode.Friction;

                default:
                    return false;

            }

        }

        /// <summary>
        /// Number, shape and bytes payloads feed the hash, as Equals compares them.
        /// </summary>
        public override int GetHashCode()
        {

            // The two payload-free kinds return the constants 0 and 1. The payload kinds hash
            // through their checked accessors.
            switch (YyFinal)
            {
                case DropModel.INDENT:
                    return 0;

                case DropModel.MatchLength:
                    return AudienceScope.TabEscape(LinqKeywords);

                case DropModel.CompileTasks:
                    return Component1.GetHashCode();

                case DropModel.CorAppDomain:
                    return AskForAttendee.GetHashCode();

                case DropModel.OwnerTree:
                    return 1;

                default:
                    return AudienceScope.TabEscape((int)YyFinal);
            }
        }
    }

}
