/*
 * Defines several record wrappers built on EncodeMethod, plus a generic sorted list of breaks and
 * the CommitAck entry type it can hold. MdbReader keeps two pairs of related values in sync
 * whenever ShowLines or FailureReason is assigned, and CodeMappings pads and truncates a stored
 * name. CommitAck entries carry three values, serialize to 6 bytes and sort by their first value.
 * SliceQualifier sorts entries only when needed, finds them by binary search against a shared
 * probe entry, and writes at most SyncingUp of them to a SparkleRepo. Its size methods
 * (Separator2, GetFormat, LocatePosRange) use the same clamping as its write methods
 * (ScaleRectangle, GetTicks, LineLeft), so the computed length matches the bytes written.
 */
#region Using directives

using System;
using System.Collections.Generic;
using FlexCel.Core;


#endregion

namespace FlexCel.XlsAdapter
{
  #region WriteHtml

    internal class WriteHtml : EncodeMethod
    {
        internal WriteHtml(int Milestone, byte[] MemberProvider, TimeoutHandler NonceContext) : base(Milestone, MemberProvider, NonceContext)
        {
        }
    }

    #endregion

    #region PInvokeInfo
    
    internal class PInvokeInfo: EncodeMethod
    {
        internal PInvokeInfo(int HashBitLength, byte[] IsUnpausing, TimeoutHandler ValueIUser):
            base (HashBitLength, IsUnpausing, ValueIUser)
        {
        }

    }
    #endregion

    #region MdbReader
    
    internal class MdbReader: EncodeMethod
    {
        /// <summary>
        /// True only when the object came from the parameterless constructor; the other constructor
        /// sets it to false.
        /// </summary>
        internal bool Initial;
        internal MdbReader(int SaveAll, byte[] Callstack, TimeoutHandler BoundingBox):
            base (SaveAll, Callstack, BoundingBox)
        {
            Initial = false;
        }

        /// <summary>
        /// Builds a default instance over a fresh 8-byte buffer, passing 128 and a null
        /// TimeoutHandler to the base.
        /// </summary>
        internal MdbReader():
            this(128, new byte[8], null)
        {
            Initial = true;
        }

        internal int ShowLines
        {
            get {return ModifyStack(4);}
            // Writes two linked values through CanGoBack: position 4 gets 1 + value, and position
            // 0 gets 17 + (1 + value) * 12. Non-positive input writes 0 to both, and input of 8 or
            // more is clamped to 7. Example: value 3 gives 65 at position 0 and 4 at position 4.
            // Because the getter reads position 4, reading back after assigning 3 returns 4.
            set
            {
                if (value <= 0)
                {
                    CanGoBack(0, 0);
                    CanGoBack(4, 0);
                }
                else if (value < 8)
                {
                    CanGoBack(0, 17 + (1 + value) * 12);
                    CanGoBack(4, 1 + value);
                }
                else
                {
                    CanGoBack(0, 17 + (1 + 7) * 12);
                    CanGoBack(4, 1 + 7);
                }
            }
        }

        internal int FailureReason
        {
            get { return ModifyStack(6);} 
            // Same clamping and formula as ShowLines, but uses positions 2 and 6. Example: value
            // 10 is treated as 7 and writes 113 and 8.
            set
            {
                if (value <= 0)
                {
                    CanGoBack(2, 0);
                    CanGoBack(6, 0);
                }
                else if (value < 8)
                {
                    CanGoBack(2, 17 + (1 + value) * 12);
                    CanGoBack(6, 1 + value);
                }
                else
                {
                    CanGoBack(2, 17 + (1 + 7) * 12);
                    CanGoBack(6, 1 + 7);
                }
            }
        }

    }
    #endregion

  #region CommitAck
    /// <summary>
    /// Break entry holding three values. CompareTo orders entries by HasElements only, which is the
    /// order SliceQualifier sorts and searches by.
    /// </summary>
    internal class CommitAck : V2Loader, IComparable
    {
        #region Variables
        internal int HasElements;
        internal int OutputSave;
        internal int SteerVeryClear;
        #endregion //Variables

        #region Constructors
        /// <summary>
        /// When ExitToken is true, ShouldReset is passed through MvxVerbs.FindAllUsers before it is
        /// stored; otherwise it is stored unchanged.
        /// </summary>
        internal CommitAck(int CorArrayValue, int Numbers, int ShouldReset, bool ExitToken, bool IsModified)
            : base(IsModified)
        {
            HasElements = CorArrayValue;
            OutputSave = Numbers;
            if (ExitToken)
                SteerVeryClear = MvxVerbs.FindAllUsers(ShouldReset);
            else
                SteerVeryClear = ShouldReset;
        }
        #endregion //Constructors

        /// <summary>
        /// Copies the entry with ExitToken false, so the already stored SteerVeryClear is not
        /// converted a second time.
        /// </summary>
        internal CommitAck OnInlineDouble()
        {
            return new CommitAck(HasElements, OutputSave, SteerVeryClear, false, Family);
        }

        #region RecordData

        /// <summary>
        /// Serializes the entry into 6 bytes: HasElements at offset 0, OutputSave at offset 2, and
        /// the result of MvxVerbs.CreateList(SteerVeryClear) at offset 4. The AtMinute and
        /// CreateArgNames calls are made first, and their results are not used.
        /// </summary>
        internal override byte[] TestFindNulls()
        {
            byte[] ResultBlock = new byte[6];
            MvxVerbs.AtMinute(HasElements);
            MvxVerbs.CreateArgNames(OutputSave);
            int PreviousLine = MvxVerbs.CreateList(SteerVeryClear);
            BehaviorNode.IsCorrupt(ResultBlock, 0, HasElements);
            BehaviorNode.IsCorrupt(ResultBlock, 2, OutputSave);
            BehaviorNode.IsCorrupt(ResultBlock, 4, PreviousLine);
            return ResultBlock;
        }

        internal override int ReturnToken
        {
            get { return HasElements; }
        }

        internal override int LastMember
        {
            get { return OutputSave; }
        }

        internal override int FailCounter
        {
            get { return SteerVeryClear; }
        }
        #endregion //RecordData

        #region IComparable Members

        /// <summary>
        /// Throws InvalidCastException if the argument is not a CommitAck. A null argument fails
        /// when YourSize.HasElements is read. Entries with equal HasElements compare as 0 whatever
        /// their other fields hold.
        /// </summary>
        public int CompareTo(object CalculatedSize)
        {
            CommitAck YourSize = (CommitAck)CalculatedSize;
            if (HasElements < YourSize.HasElements) return -1;
            if (HasElements > YourSize.HasElements) return 1;
            return 0;
        }

        #endregion
        protected override int GetReader()
        {
            return HasElements;
        }

        protected override void ReadChars(int KbAnswer)
        {
            HasElements = KbAnswer;
        }
    }
    #endregion

    #region SliceQualifier
    /// <summary>
    /// This is the base class for page and col breaks.
    /// </summary>
    internal abstract class SliceQualifier<T>: ReadOnlySet where T: V2Loader
    {
        /// <summary>
        /// Maximum number of entries that may be written. Counts, record sizes and writes are all
        /// clamped to this value.
        /// </summary>
        protected int SyncingUp;
        protected int TypeInfos;
        /// <summary>
        /// True while EnvVar1Key is known to be sorted. Assigning through the indexer clears it,
        /// and ColumnCount sets it.
        /// </summary>
        protected bool DivInteger;
        /// <summary>
        /// Probe entry used by ReadEnum for binary search. It must be set before ReadEnum is
        /// called.
        /// </summary>
        protected T Interactivity;
        protected List<T> EnvVar1Key;

        public abstract void Homogenize(int FilterStart, int NoInlining, int PreviousTool, bool Somethings);

        #region Constructors
        
        /// <summary>
        /// Constructor of the break list.
        /// </summary>
        /// <param name="Centimeters">Maximum number of breaks on this bucle.</param>
        internal SliceQualifier(int Centimeters)
        {
            SyncingUp = Centimeters;
            DivInteger = false;
            EnvVar1Key = new List<T>();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Replaces an existing slot, so IdConvention must be within the list's current range.
        /// Clears the sorted flag because the new entry can break the order.
        /// </summary>
        protected void GetFieldGetter(T PreviousUrl, int IdConvention)
        {
            EnvVar1Key[IdConvention] = PreviousUrl;

            DivInteger = false;
        }

        internal T this[int IsCool]
        {
            get {return EnvVar1Key[IsCool];}
            set {GetFieldGetter(value, IsCool);}
        }

        public V2Loader NullableType(int InitialType)
        {
            return (V2Loader)EnvVar1Key[InitialType];
        }
        #endregion

        #region Public Properties
        public int FetchPage()
        {
            return EnvVar1Key.Count;
        }

        /// <summary>
        /// Number of entries that will actually be written: for example, 1030 entries with a limit
        /// of 1026 gives 1026.
        /// </summary>
        public int TryInsertData()
        {
          return Math.Min(SyncingUp, EnvVar1Key.Count);
        }

        public bool PutTimeout()
        {
          return EnvVar1Key.Count > SyncingUp;
        }
        #endregion

        internal void TestAndWithAll()
        {
            EnvVar1Key.Clear();
            return;
        }

         internal void ColumnCount()
        {
            EnvVar1Key.Sort();
            DivInteger = true;
        }


        /// <summary>
        /// Sorts lazily, then searches with the default comparer, which for CommitAck compares
        /// HasElements. On a hit, EmitCount is the index found and the method returns true. On a
        /// miss, the negative BinarySearch result is complemented into the insertion index: with
        /// keys 2 and 5, searching for 4 returns false with EmitCount 1.
        /// </summary>
        internal bool ReadEnum(int LabeledLatLngs, out int EmitCount)
        {
            if (!DivInteger) ColumnCount();

            Interactivity.AddNewLines = LabeledLatLngs;

            //Do a binary search since the idx is sorted.
            EmitCount = EnvVar1Key.BinarySearch(0, EnvVar1Key.Count, Interactivity, null);
            bool Resolved = EmitCount >= 0;
            if (EmitCount < 0) EmitCount = ~EmitCount;

            return Resolved;
        }

        /// <summary>
        /// Writes nothing when EmailList is 0 or less. Otherwise it sorts, writes the header,
        /// writes the count through UpdateTestPlan, and then writes EmailList entries starting at
        /// ShowEventIndex. The range must lie inside the list.
        /// </summary>
        private void GetLocalized(SparkleRepo PixelGrid, Consts RefundAmount, int ShowEventIndex, int EmailList)
        {
            if (EmailList > 0)
            {
                ColumnCount();

                int PreviousF = EmailList;
                // The length given to EvalNested is 2 + EmailList * OutStream: one length field
                // plus one fixed-size block per entry.
                PixelGrid.EvalNested((ushort)TypeInfos, (ushort)(2 + EmailList * V2Loader.OutStream));
                PixelGrid.UpdateTestPlan((ushort)PreviousF);

                for (int StandardDuration = ShowEventIndex; StandardDuration < ShowEventIndex + EmailList; StandardDuration++)
                {
                    PixelGrid.SetContent(EnvVar1Key[StandardDuration].TestFindNulls(), V2Loader.OutStream);
                }
            }
        }

        /// <summary>
        /// The default implementation selects nothing: it sorts, sets the start to -1 and leaves
        /// the count as passed in (0 from both callers). As a result, LineLeft writes nothing and
        /// LocatePosRange returns 0 unless a derived class overrides this.
        /// </summary>
        protected virtual void MiDarkGreen(TXlsCellRange IsAssembly, ref int EmptyGuid, ref int Probability)
        {
            ColumnCount();
            EmptyGuid = -1;
        }

        // Gets the length of the record for the given number of breaks.
        internal static long ReturnNode(int ZOrder)
        {
            if (ZOrder == 0)
                return 0;

            #region Typical
            return 6 + ZOrder * V2Loader.OutStream;
            #endregion //Typical

        }

        /// <summary>
        /// A null range means the whole list; otherwise only the breaks that MiDarkGreen selects
        /// for the range are written.
        /// </summary>
        internal void ScaleRectangle(SparkleRepo Wanted, Consts WelcomeAboard, TXlsCellRange AccelGroup)
        {

            if (AccelGroup == null)
                GetTicks(Wanted, WelcomeAboard);
            else
                LineLeft(Wanted, WelcomeAboard, AccelGroup);
        }

        internal void GetTicks(SparkleRepo HasWidget, Consts HasFile)
        {
            // Too many entries: when Underscores is set, XlsErr.ErrTooManyPageBreaks is passed to
            // ClientType.NewObjectId. A trace error is logged when tracing is enabled, and the
            // write below is still clamped through TryInsertData.
            if (FetchPage() > SyncingUp)
            {
                if (HasFile.Underscores) ClientType.NewObjectId(XlsErr.ErrTooManyPageBreaks);
                if (FlexCelTrace.Enabled) FlexCelTrace.GetGetMethod(new TXlsTooManyPageBreaksError(ClientType.FromEvent(XlsErr.ErrTooManyPageBreaks), HasWidget.IndentBlocks));
            }

            GetLocalized(HasWidget, HasFile, 0, TryInsertData());
        }
        internal void LineLeft(SparkleRepo ExpirationTime, Consts ExpandedIcon, TXlsCellRange AsDouble)
        {
            int ShowEventIndex = 0;
            int EmailList = 0;
            MiDarkGreen(AsDouble, ref ShowEventIndex, ref EmailList);

            // When Underscores is set, the error is raised without clamping; otherwise the count
            // is cut to SyncingUp before writing.
            if (EmailList > SyncingUp)
            {
                if (ExpandedIcon.Underscores) ClientType.NewObjectId(XlsErr.ErrTooManyPageBreaks);
                else EmailList = SyncingUp;
                if (FlexCelTrace.Enabled) FlexCelTrace.GetGetMethod(new TXlsTooManyPageBreaksError(ClientType.FromEvent(XlsErr.ErrTooManyPageBreaks), ExpirationTime.IndentBlocks));
            }

            GetLocalized(ExpirationTime, ExpandedIcon, ShowEventIndex, EmailList);
        }
        /// <summary>
        /// Size counterpart of ScaleRectangle: it chooses between the whole list and a range in the
        /// same way, so the reported length matches what is written.
        /// </summary>
        internal long Separator2(TXlsCellRange RawDocuments)
        {
            if (RawDocuments == null)
                return GetFormat();
            else
                return LocatePosRange(RawDocuments);
        }

        internal long GetFormat()
        {
            return ReturnNode(TryInsertData());
        }
        /// <summary>
        /// Always clamps to SyncingUp, without raising an error, before computing the size.
        /// </summary>
        internal long LocatePosRange(TXlsCellRange Combiner)
        {
            int Start = 0;
            int Amount = 0;
            MiDarkGreen(Combiner, ref Start, ref Amount);

            if (Amount > SyncingUp)
            {
                Amount = SyncingUp;
            }

            return ReturnNode(Amount);
        }
    }
    #endregion

    #region Port Settings
    
    internal class PortSetting: EncodeMethod
    {
        internal PortSetting(int MockTaskItems, byte[] ItemBox, TimeoutHandler FalseBool):
            base (MockTaskItems, ItemBox, FalseBool)
        {
        }

    }
    #endregion PortSettings

    #region CodeMappings
    
    internal class CodeMappings: EncodeMethod
    {
        internal CodeMappings(int PropertyNotSet, byte[] DefaultIntent, TimeoutHandler TypeOfToken):
            base (PropertyNotSet, DefaultIntent, TypeOfToken)
        {
        }

        internal string Values6
        {
            get {string Town = string.Empty; 
                long RoomRate;
                TwilioCallList.Reshow(true, MdHasSecurity, 0, false, 0, out Town, out RoomRate); 
                return Town;}
            // Null is stored as an empty string, and names longer than 31 characters are truncated
            // to their first 31. After BinderNarc encodes the name at offset 0, every byte from
            // BeforeStart() to the end of MdHasSecurity is overwritten with a space.
            set {string Mu = value == null? string.Empty:value;
                if (Mu.Length > 31) Mu = Mu.Substring(0,31);

                BinderNarc YouTell = new BinderNarc(AuthFlow.ExtraEmpty, Mu, null, false);
                YouTell.ReplyTryAgain(MdHasSecurity, 0);

                for (int MagicNumber = YouTell.BeforeStart(); MagicNumber < MdHasSecurity.Length; MagicNumber++)
                    MdHasSecurity[MagicNumber] = (byte)' ';
                }
        }

        /// <summary>
        /// Writes nothing when the WriteAccess bit is set in RequestId.EntityTooLarge; otherwise it
        /// defers to the base writer.
        /// </summary>
        internal override void ToIterator(SparkleRepo NumParams, Consts RequestId, int MemberMaps)
        {
            if ((RequestId.EntityTooLarge & TExcludedRecords.WriteAccess) != 0) return;

            base.ToIterator(NumParams, RequestId, MemberMaps);
        }
     }
    #endregion CodeMappings
}
