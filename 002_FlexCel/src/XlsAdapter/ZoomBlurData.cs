/*
 * Holds a list of items, tracks whether the list is sorted, and reports each item added or removed
 * to subclasses through two virtual hooks, WriteTraceLog and ArrayBoolean, which do nothing here.
 * Appending or replacing an item marks the list unsorted. Lookups by value first sort it with T's
 * default comparison and then binary search. Whole-list operations copy another list's items, sum
 * two per-item sizes, or forward calls to each non-null item in order.
 */
using System;
using System.Collections.Generic;


namespace FlexCel.XlsAdapter
{
    internal class ZoomBlurData<T> : BsonMinKey
        where T : SensorData
    {
        /// <summary>
        /// True while the list is known to be sorted; it starts true for the empty list.
        /// </summary>
        protected bool Ampersand;
        private readonly List<T> CanonicalXri;

        internal ZoomBlurData()
        {
            Ampersand = true;
            CanonicalXri = new List<T>();
        }

        /// <summary>
        /// Appends, reports the new last index to WriteTraceLog, and marks the list unsorted.
        /// </summary>
        internal void RunCommandRaw( T DataForSpan)
        {
            CanonicalXri.Add(DataForSpan);
            WriteTraceLog(DataForSpan, StartingFrom - 1);
            
            if(Ampersand) Ampersand = false;
        }

        /// <summary>
        /// Inserting at a caller-chosen index leaves the sorted flag as it is, so the caller must
        /// keep the order when it matters.
        /// </summary>
        internal void SpinCpu(int IsStaticCall, T ReaderType)
        {
            CanonicalXri.Insert(IsStaticCall, ReaderType); 
            WriteTraceLog(ReaderType, IsStaticCall);
        }

        /// <summary>
        /// Backs the indexer setter: the old item, if any, is reported as removed, then the new one
        /// is stored and, if not null, reported as added at the same index.
        /// </summary>
        protected void StringTest1(T IsUnsafe, int AString)
        {
            if (CanonicalXri[AString] != null) 
                ArrayBoolean(CanonicalXri[AString], AString);

            CanonicalXri[AString] = IsUnsafe;
            Ampersand = false;
            if (IsUnsafe != null)
                WriteTraceLog(IsUnsafe, AString);
        }

        internal T this[int Language]
        {
            get { return CanonicalXri[Language]; }
            set { StringTest1(value, Language); }
        }

        internal virtual void CalculateSize(int IsStartTag)
        {
            ArrayBoolean(CanonicalXri[IsStartTag], IsStartTag);
            CanonicalXri.RemoveAt(IsStartTag);
        }

        internal virtual void WriteTraceLog(T JobStore, int JobType)
        {
        }

        internal virtual void ArrayBoolean(T DateTime2, int DirectlyToMe)
        {
        }

        internal int StartingFrom { get { return CanonicalXri.Count; }}

        /// <summary>
        /// Reports every item, null ones included, as removed from last to first, then clears the
        /// list.
        /// </summary>
        public virtual void LoadPublicKey()
        {
            for (int CookLang = StartingFrom - 1; CookLang >= 0; CookLang--)
            {
                ArrayBoolean(CanonicalXri[CookLang], CookLang);
            }

            CanonicalXri.Clear();
        }



        /// <summary>
        /// Sorting moves items without calling either hook.
        /// </summary>
        internal virtual void LoadChildren()
        {
            CanonicalXri.Sort();
            Ampersand = true;
        }

        internal void NameConflict3()
        {
            if (!Ampersand)
                LoadChildren();
        }

        /// <summary>
        /// Sorts if needed, then binary searches with the default comparer. OpenRecent is the match
        /// index or, when there is no match, the insertion point; with items 3 and 8, searching for
        /// 5 returns false with index 1.
        /// </summary>
        internal bool DisplaySetting(T UniqueId, out int OpenRecent)
        {
            if (!Ampersand)
                LoadChildren();

            OpenRecent = CanonicalXri.BinarySearch(0, CanonicalXri.Count, UniqueId, null);
            bool Founded = OpenRecent >= 0;
            if (OpenRecent < 0) OpenRecent = ~OpenRecent;

            return Founded;
        }

        virtual protected T AsBlock(T Descrption, YamlParseUtil FoundRoutes)
        {
            return (T)SensorData.GetModuleKind(Descrption, FoundRoutes);
        }

        /// <summary>
        /// Appends copies of another list's items made by AsBlock. A shared backing list is
        /// reported as ErrInternal, because the loop re-reads the source count and adding to the
        /// same list would keep growing it. Capacity is raised once up front.
        /// </summary>
        internal virtual void CompareTo1( ZoomBlurData<T> DateTimeValue, YamlParseUtil ValueString)
        {
            if (DateTimeValue != null) 
            {
                if (DateTimeValue.CanonicalXri == CanonicalXri)
                    ClientType.NewObjectId(XlsErr.ErrInternal);

                CanonicalXri.Capacity += DateTimeValue.StartingFrom;
                Ampersand = false;

                for (int Total_writes = 0; Total_writes < DateTimeValue.StartingFrom; Total_writes++)
                {
                    var LoadString = AsBlock(DateTimeValue[Total_writes], ValueString);
                    CanonicalXri.Add(LoadString);
                    WriteTraceLog(LoadString, StartingFrom - 1);
                }
            }
        }

        /// <summary>
        /// Sums CreateFileW over non-null items; the total is kept in an int and widened on return.
        /// </summary>
        internal virtual long HasOutModifier
        {
            get
            {
                int InnerTempDate = 0;
                for (int LoadString = StartingFrom - 1; LoadString >= 0; LoadString--)
                {
                    var CreateFileW = CanonicalXri[LoadString];
                    if (CreateFileW != null) InnerTempDate += CreateFileW.CreateFileW();
                }
                return InnerTempDate;
            }
        }

        /// <summary>
        /// Same sum as HasOutModifier, using SetCaretPos instead.
        /// </summary>
        internal virtual long OptionName
        {
            get
            {
                int InnerTempDate = 0;
                for (int LoadString = StartingFrom - 1; LoadString >= 0; LoadString--)
                {
                    var CreateFileW = CanonicalXri[LoadString];
                    if (CreateFileW != null) InnerTempDate += CreateFileW.SetCaretPos();
                }
                return InnerTempDate;
            }
        }

        /// <summary>
        /// Forwards the arguments to each non-null item in list order; the count is read once
        /// before the loop.
        /// </summary>
        public virtual void CommandRan2(SparkleRepo AllHidden, Consts MyList, int IsSuccess)
        {
            int DelegateEventAppeared = CanonicalXri.Count;
            for (int LoadString = 0; LoadString < DelegateEventAppeared; LoadString++)
            {
                var CreateFileW = CanonicalXri[LoadString];
                if (CreateFileW != null) CreateFileW.ToIterator(AllHidden, MyList, IsSuccess);
            }
        }

        /// <summary>
        /// Same pattern as CommandRan2, passing the three arguments to each non-null item in order.
        /// </summary>
        public virtual void SetTextLength(FileInfoHelper LearnMoreLink, int MsGraphToken, GuidParser InstanceCache)
        {
            int DelegateEventAppeared = CanonicalXri.Count;
            for (int LoadString = 0; LoadString < DelegateEventAppeared; LoadString++)
            {
                var CreateFileW = CanonicalXri[LoadString];
                if (CreateFileW != null) CreateFileW.DecompileEvent(LearnMoreLink, MsGraphToken, InstanceCache);
            }
        }
    }
}
