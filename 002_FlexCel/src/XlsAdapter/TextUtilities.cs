/*
 * Keeps a capped, sortable list of entries and writes them out as one length-prefixed record. Two
 * entry classes share the abstract base. Each holds three integers, orders itself by its first
 * value and packs into six little-endian bytes, with its third value passed through a helper both
 * when built and when packed. The generic container sorts lazily using a sorted flag that indexed
 * replacement clears, and it binary-searches by writing the key into a shared probe entry. Writing
 * covers either the whole list or a sub-range chosen by an overridable hook, and the size methods
 * use the same counts and clamping so the measured length matches what is written.
 */
using System;
using System.Collections.Generic;
using System.Text;

using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Base for one packed entry; LineId exposes the sort key for reading and writing so list code
    /// can set a probe's key without knowing the subclass.
    /// </summary>
    internal abstract class MinifyAssets
    {
        /// <summary>
        /// Set from the constructor flag; the copy methods in both subclasses pass it on unchanged.
        /// </summary>
        internal bool CaretData;

        internal MinifyAssets(bool IsRuntime) 
        {
            CaretData = IsRuntime;
        }

        /// <summary>
        /// Byte size of one packed entry, matching the six-byte buffers both subclasses fill; list
        /// sizing and writing multiply the entry count by it.
        /// </summary>
        internal static int IsConfigurable
        {
            get
            {
                return 3 * 2;
            }
        }

        /// <summary>
        /// Routes through the subclass hooks; in both subclasses it is the same field CompareTo
        /// orders by, which WithAnnotation relies on when it sets the probe's key.
        /// </summary>
        internal int LineId 
        {
            get
            {
                return ThunkField();
            }
            set 
            { 
                MinimiseClick(value);
            }
        }

        internal abstract byte[] IsIPv6Loopback();
        protected abstract int ThunkField();
        protected abstract void MinimiseClick(int IndentEnumBody);

        internal abstract int WatermarkText { get; }

        internal abstract int SpaPackage3 { get; }
        internal abstract int ValidatorType { get; }
    }
    
    internal class BindingConfig : MinifyAssets, IComparable
    {
        internal int TakeCheckpoint;
        internal int LiveUntil;
        internal int StateExecuting;

        /// <summary>
        /// With ToFormat true the third value is converted through OpenIdStrings.GetHexNumber;
        /// otherwise it is stored as given.
        /// </summary>
        internal BindingConfig(int IgnoredIfNull, int CommandMode, int IndexFilePath, bool ToFormat, bool VirtualMember)
            : base(VirtualMember)
        {
            TakeCheckpoint = IgnoredIfNull;
            LiveUntil = CommandMode;
            if (ToFormat)
                StateExecuting = OpenIdStrings.GetHexNumber(IndexFilePath);
            else
                StateExecuting = IndexFilePath;
        }

        /// <summary>
        /// Passes ToFormat as false so the already converted third value is not converted again.
        /// </summary>
        internal BindingConfig WithIdentity()
        {
            return new BindingConfig(TakeCheckpoint, LiveUntil, StateExecuting, false, CaretData);
        }

        internal override byte[] IsIPv6Loopback()
        {
            byte[] buff = new byte[6];

            OpenIdStrings.ForETag(TakeCheckpoint);
            OpenIdStrings.AddTaskAsync(LiveUntil);
            // The third value is capped at 255 before conversion, so 300 is passed as 255;
            // SetUInt16 then fills the two-byte slots at offsets 0, 2 and 4.
            int md = OpenIdStrings.JoinTest(StateExecuting <= 255 ? StateExecuting : 255);
            FlexCel.Core.LittleEndian.SetUInt16(buff, 0, TakeCheckpoint);
            FlexCel.Core.LittleEndian.SetUInt16(buff, 2, LiveUntil);
            FlexCel.Core.LittleEndian.SetUInt16(buff, 4, md);
            return buff;
        }

        protected override int ThunkField()
        {
            return TakeCheckpoint;
        }

        protected override void MinimiseClick(int LogUserName)
        {
            TakeCheckpoint = LogUserName;
        }

        /// <summary>
        /// The three getters return the stored values in constructor order; ValidatorType gives the
        /// stored third value, not the one packed by IsIPv6Loopback.
        /// </summary>
        internal override int WatermarkText { get { return TakeCheckpoint; } }

        internal override int SpaPackage3
        {
            get { return LiveUntil; }
        }

        internal override int ValidatorType
        {
            get { return StateExecuting; }
        }


        #region IComparable Members


        /// <summary>
        /// Orders by TakeCheckpoint alone, so entries with equal first values compare equal. A null
        /// argument returns -1, while an object of another type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public int CompareTo(object PropertyA)
        {
            BindingConfig rec = (BindingConfig)PropertyA;
            if (rec == null) return -1;
            if (TakeCheckpoint < rec.TakeCheckpoint) return -1;
            if (TakeCheckpoint > rec.TakeCheckpoint) return 1;
            return 0;
        }

        #endregion
    }

    internal class AllEventsSlice : MinifyAssets, IComparable
    {
        internal int CbSaveRegs;
        internal int HmacSha256;
        internal int ShiftLeftRole;

        /// <summary>
        /// Same shape as BindingConfig, but the optional conversion of the third value uses
        /// OpenIdStrings.GetHistory.
        /// </summary>
        internal AllEventsSlice(int ModulePath, int IsolationLevel, int DefaultLabel, bool TargetPath, bool MessageVersion) : base(MessageVersion)
        {
            CbSaveRegs = ModulePath;
            HmacSha256 = IsolationLevel;
            if (TargetPath)
                ShiftLeftRole = OpenIdStrings.GetHistory(DefaultLabel);
            else
                ShiftLeftRole = DefaultLabel;
        }

        internal AllEventsSlice ReplaceText()
        {
            return new AllEventsSlice(CbSaveRegs, HmacSha256, ShiftLeftRole, false, CaretData);
        }

        internal override byte[] IsIPv6Loopback()
        {
            // Same layout as BindingConfig, except the third value goes through ExpectedLength
            // without being capped first.
            byte[] buff = new byte[3 * 2];

            OpenIdStrings.AddTaskAsync(CbSaveRegs);
            OpenIdStrings.ForETag(HmacSha256);
            int nd3 = OpenIdStrings.ExpectedLength(ShiftLeftRole);
            FlexCel.Core.LittleEndian.SetUInt16(buff, 0, CbSaveRegs);
            FlexCel.Core.LittleEndian.SetUInt16(buff, 2, HmacSha256);
            FlexCel.Core.LittleEndian.SetUInt16(buff, 4, nd3);
            return buff;
        }

        internal override int WatermarkText { get { return CbSaveRegs; } }

        internal override int SpaPackage3
        {
            get { return HmacSha256; }
        }

        internal override int ValidatorType
        {
            get { return ShiftLeftRole; }
        }

        #region IComparable Members


        /// <summary>
        /// Uses as, so a null or differently typed argument returns -1 instead of throwing;
        /// ordering is by CbSaveRegs alone.
        /// </summary>
        public int CompareTo(object BagType)
        {
            AllEventsSlice rec =BagType as AllEventsSlice;
            if (rec == null) return -1;
            if (CbSaveRegs < rec.CbSaveRegs) return -1;
            if (CbSaveRegs > rec.CbSaveRegs) return 1;
            return 0;
        }

        #endregion

        protected override int ThunkField()
        {
            return CbSaveRegs;
        }

        protected override void MinimiseClick(int FieldSelection)
        {
            CbSaveRegs = FieldSelection;
        }
    }

    /// <summary>
    /// TheService must be set before WithAnnotation is called, since that method writes into it;
    /// DispatchType is the first value passed to InitAttributes when writing.
    /// </summary>
    internal abstract class TextUtilities<T>: ArraySeq_char where T: MinifyAssets
    {
        /// <summary>
        /// Cap on how many entries are written and counted in sizes.
        /// </summary>
        protected int GoodbyeMessage;
        protected int DispatchType;

        /// <summary>
        /// True only between a MarkTaskTest sort and the next replacement through the indexer.
        /// </summary>
        protected bool Discovery;

        protected T TheService;

        protected List<T> DotSym;

        internal TextUtilities(int SendCalls)
        {
            GoodbyeMessage = SendCalls;
            Discovery = false;
            DotSym = new List<T>();
        }

        /// <summary>
        /// A replaced entry may be out of order, so the sorted flag is cleared to force a re-sort
        /// before the next search.
        /// </summary>
        protected void AsDecimal(T BufferState, int SelectedFolder)
        {
            DotSym[SelectedFolder] = BufferState;
            Discovery = false;
        }

        #region Abstract
        public abstract void RebuildCache(int Boolean2, int Tasklist, int HasFields, bool ResetEmailSent);

        #endregion

        internal T this[int CalculatedSize]
        {
            set { AsDecimal(value, CalculatedSize); }
            get { return DotSym[CalculatedSize]; }
        }

        public MinifyAssets ReadTokenFrom (int ThirdItem)
        {
            return DotSym[ThirdItem];
        }


        public int CreateImpl()
        {
            return DotSym.Count;
        }

        /// <summary>
        /// Entry count capped at GoodbyeMessage; for example, five entries with a cap of 3 give 3.
        /// </summary>
        public int AddEndpoint()
        {
            if (DotSym.Count >= GoodbyeMessage) return GoodbyeMessage;
            return DotSym.Count;
        }

        public bool TestReconnect()
        {
            return (DotSym.Count > GoodbyeMessage);
        }

        internal void ApplyConneg()
        {
            DotSym.Clear();
        }

        internal void MarkTaskTest()
        {
            DotSym.Sort();
            Discovery = true;
        }

        /// <summary>
        /// On a miss BinarySearch returns the complement of the insertion point, which is flipped
        /// back here. For keys 2, 5, 9, searching 6 yields ~2, so OtherIds becomes 2 and the method
        /// returns false.
        /// </summary>
        internal bool WithAnnotation(int ValidationData, out int OtherIds)
        {
            if (!Discovery) MarkTaskTest();
            TheService.LineId = ValidationData;
            OtherIds = DotSym.BinarySearch(0, DotSym.Count, TheService, null);
            bool Found = (OtherIds >= 0);
            if (OtherIds < 0)
                OtherIds = ~OtherIds;
            return Found;
        }


        /// <summary>
        /// Writes a header whose length is 2 + MultiMedia * 6, then the count, then MultiMedia
        /// sorted entries starting at IsExecuting; three entries give a length of 20. The checked
        /// casts throw OverflowException above 65535, and a zero or negative count writes nothing.
        /// </summary>
        void ForJob(PlainStylizer SchedulerType, ProdTypeB QueueLimit, int IsExecuting, int MultiMedia)
        {
            if (MultiMedia > 0)
            {
                MarkTaskTest();
                int nPageBreaks = MultiMedia;
                checked { SchedulerType.InitAttributes((ushort)DispatchType, (ushort)(2 + MultiMedia * MinifyAssets.IsConfigurable)); }		
                SchedulerType.MakeUsingScope(checked((ushort)(nPageBreaks)));

                for (int i = IsExecuting; i < IsExecuting + MultiMedia; i++)
                {
                    SchedulerType.GetLastLine2(DotSym[i].IsIPv6Loopback(), MinifyAssets.IsConfigurable);
                }
            }
        }

        /// <summary>
        /// Default hook: sorts and sets the start to -1 but leaves the count at the caller's 0, so
        /// nothing is written; overrides supply the start index and count for the range.
        /// </summary>
        protected virtual void GetNextBatch (TXlsCellRange SystemState, ref int Nullreal, ref int SpaRoom11)
        {
            MarkTaskTest();
            Nullreal = -1;
        }

        /// <summary>
        /// Six fixed bytes plus six per entry, so 3 entries give 24; zero entries give 0, matching
        /// ForJob writing nothing. The multiplication is checked and throws on int overflow.
        /// </summary>
        internal static long CreateTypeface(int TextLines)
        {
            if (TextLines == 0) return 0;
            
            return checked(6 + TextLines * MinifyAssets.IsConfigurable);
        }

        /// <summary>
        /// A null range writes the whole list; otherwise GetNextBatch picks the part.
        /// IncludeMethods branches the same way, so measured and written sizes agree.
        /// </summary>
        internal void ConvertType(PlainStylizer ConfigLock, ProdTypeB Issued, TXlsCellRange BinaryData)
        {
            if (BinaryData == null)
            {
                AddWriter(ConfigLock, Issued);
            }
            else
            {
                EnsureStopped(ConfigLock, Issued, BinaryData);
            }
        }

        /// <summary>
        /// Over the cap, throws if FirstRecord is set; otherwise it traces the error when tracing
        /// is enabled and writes only the first GoodbyeMessage entries through AddEndpoint.
        /// </summary>
        internal void AddWriter(PlainStylizer AutoFlush, ProdTypeB PrimaryColor)
        {
            if (CreateImpl() > GoodbyeMessage)
            {
                if (PrimaryColor.FirstRecord) XlsMessages.ThrowException(XlsErr.ErrTooManyPageBreaks, new object[]{});
                if (FlexCelTrace.Enabled) FlexCelTrace.Write(new TXlsTooManyPageBreaksError(XlsMessages.GetString(XlsErr.ErrTooManyPageBreaks, new object[]{}), AutoFlush.Endtime));
            }

            ForJob(AutoFlush, PrimaryColor, 0, AddEndpoint());
        }

        /// <summary>
        /// Same over-cap handling as AddWriter, but the hook's count must be clamped here because
        /// it does not come from AddEndpoint.
        /// </summary>
        internal void EnsureStopped(PlainStylizer IsWin32, ProdTypeB Configurates, TXlsCellRange TimeType)
        {
            int mIndex = 0;
            int nBreaks = 0;
            GetNextBatch(TimeType, ref mIndex, ref nBreaks);

            if (nBreaks > GoodbyeMessage)
            {
                if (Configurates.FirstRecord) XlsMessages.ThrowException(XlsErr.ErrTooManyPageBreaks, new object[]{});
                else nBreaks = GoodbyeMessage;
                if (FlexCelTrace.Enabled) FlexCelTrace.Write(new TXlsTooManyPageBreaksError(XlsMessages.GetString(XlsErr.ErrTooManyPageBreaks, new object[]{}), IsWin32.Endtime));
            }

            ForJob(IsWin32, Configurates, mIndex, nBreaks);
        }

        internal long IncludeMethods(TXlsCellRange OrderbyToken)
        {
            if (OrderbyToken == null) return ReadRecordType();

            return ToAssembly(OrderbyToken);
        }

        /// <summary>
        /// Uses AddEndpoint so the size reflects the same cap AddWriter applies.
        /// </summary>
        internal long ReadRecordType()
        {
            return CreateTypeface(AddEndpoint());
        }

        /// <summary>
        /// Clamps the hook's count without raising the error, matching what EnsureStopped writes
        /// when it does not throw.
        /// </summary>
        internal long ToAssembly(TXlsCellRange HandlerFactory)
        {
            int mIndex = 0;
            int nBreaks = 0;

            GetNextBatch(HandlerFactory, ref mIndex, ref nBreaks);
            if (nBreaks > GoodbyeMessage) nBreaks = GoodbyeMessage;
            return CreateTypeface(nBreaks);
        }
    }
}
