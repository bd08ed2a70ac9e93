using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;



#pragma warning disable 1591

	namespace FlexCel.XlsAdapter
	{
    /// <summary>
    /// A list of objects that are saved in records as cell pseudo heaps.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    abstract internal class CompileLess<T> : MergeEntity where T:RatPack
    {
        #region Variables
        /// <summary>
        /// Maximum items that can exist in the list.
        /// </summary>
	protected int Ldelema;
        /// <summary>
        /// Record id written as the header of the saved record; it is cast to ushort on write.
        /// </summary>
        protected int TAKING;
        /// <summary>
        /// True when the list is sorted.
        /// </summary>
        protected bool MockContext;

        /// <summary>
        /// List of items in a clustered list.
        /// </summary>
        protected List<T> StateSelected;

        /// <summary>
        /// Derived lists implement this to add an entry for the given values; the shown code never
        /// calls it.
        /// </summary>
        public abstract void CreateIfNeeded(int NewMember, int DataSize, int CompletionData, bool MaxLines);

	/// <summary>
        /// A pool of T to avoid new allocations on LoadFromPackage
        /// </summary>
        protected T Preferred32Bit = default(T);
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new TXlsCellHeap list with no data.
        /// </summary>
        /// <param name="MarshalInfo">Maximum number of items the list will contain. Items added more than MaxItems will be ignored.</param>
        internal CompileLess(int MarshalInfo)
        {
            // Count above this cap is clipped on save and measurement, not on add.
            this.Ldelema = MarshalInfo;
            MockContext = false;
            StateSelected = new List<T>();
        }
        #endregion

        #region Indexer
        /// <summary>
        /// Sets the object at position SourceFilePath.
        /// </summary>
        protected void ShowBalloonTip(T ParseUseMaster, int SourceFilePath)
        {
            StateSelected[SourceFilePath] = ParseUseMaster;
            // Any write through the setter clears the sorted flag so the next search sorts again
            // first.
            MockContext = false; //We cannot assume the list will remain sorted.
        }

        /// <summary>
        /// Gets or sets the object at position RunTicks.
        /// </summary>
	internal T this[int RunTicks]
	{
	    get
	    {
		return StateSelected[RunTicks];
	    }
	    set
	    {
		ShowBalloonTip(value, RunTicks);
	    }
	}

 	/// <summary>
        /// The same as RunTicks accesor, but may work on other lists (when this one inherits from another list.
        /// </summary>
	public RatPack GetSaveSize(int Writes)
	{
	    return (RatPack)StateSelected[Writes];
	}
	
        /// <summary>
        /// Number of items in the list.
        /// </summary>
        public int StartReaders()
        {
            return StateSelected.Count;
        }
        #endregion

        /// <summary>
        /// Number of items in the list, limited to the maximum allowed.
        /// </summary>
        internal int Member4
        {
            get
            {
                if (StateSelected.Count >= Ldelema) return Ldelema;
                return StateSelected.Count;
            }
        }

        /// <summary>
        /// Removes all the items in the list.
        /// Resulting count will be 0.
        /// </summary>
	internal void RemoveAll()
        {
            StateSelected.Clear();
        }

        /// <summary>
        /// Call this method after you finish adding items.
        /// Data will be sorted.
        /// </summary>
	internal void NoCache()
        {
            StateSelected.Sort();
            MockContext = true;
        }

        /// <summary>
        /// Returns if an instance of the object is in the list, and RawBytes is the nearest zero based range to that item.
        /// </summary>
        /// <param name="ImportsClauses">Item to search</param>
        /// <param name="RawBytes">Nearest item to <paramref name="ImportsClauses"/> found.</param>
        internal bool LoadOptions(int ImportsClauses, ref int RawBytes)
        {
            // Binary search needs sorted data, so an unsorted list is sorted before searching.
            if (!MockContext) NoCache();

            // The pooled item is reused as the search key, so a derived class must set
            // Preferred32Bit before any search.
            Preferred32Bit.IsUnrealized = ImportsClauses;
	    RawBytes = StateSelected.BinarySearch(0, StateSelected.Count, this.Preferred32Bit, null);

            bool result = RawBytes >= 0; 

            // On a miss, BinarySearch returns the complement of the insertion point, so RawBytes
            // becomes the index where the item would go.
            if (RawBytes < 0) RawBytes = ~RawBytes;

            return result;
        }

        #region Read & Write
        /// <summary>
        /// Writes BinaryValue items starting at LeaseStatus as one record; with zero or fewer items
        /// nothing is written, not even the header.
        /// </summary>
        private void AddFormField(QueryOperator RefireCount, TChartDataRecord PreviousChar, int LeaseStatus, int BinaryValue)
        {
            if (BinaryValue > 0)
            {
                NoCache();

                int ABinaryValue = (int)BinaryValue;

                // Record length is 2 bytes for the count plus one fixed-size entry per item, e.g.
                // 3 items give 2 + 3 * PrivateData.
                RefireCount.GetMarshalInfo((ushort)TAKING, (ushort)(2 + BinaryValue * RatPack.PrivateData));
                RefireCount.MapField((ushort)ABinaryValue);

                // The list is sorted just above, so entries go out in sorted order.
                for (int i = LeaseStatus; i < LeaseStatus + BinaryValue; i++)
                {
                    RefireCount.GetHTMLLog(StateSelected[i].BuildTrie(), RatPack.PrivateData);
                }
            }
        }
        #endregion

        /// <summary>
        /// Default selects nothing: MinimumItems of -1 with a count of 0 means no record is
        /// written.
        /// </summary>
        virtual protected void AddDefaultItem(TXlsCellRange Notifications, ref int MinimumItems, ref int Abbreviated)
        {
            NoCache();
            MinimumItems = -1;
        }

        /// <summary>
        /// Size of the whole record: 4 header bytes plus the 2-byte count plus the entries, e.g. 10
        /// items give 6 + 10 * PrivateData; an empty list takes no bytes.
        /// </summary>
        static internal long Homogenize(int NoSpellCheck)
        {
            if (NoSpellCheck == 0)
                return 0;

            return 6 + (NoSpellCheck) * RatPack.PrivateData; 
        }

        internal void SetRequest(QueryOperator DeliveryDate, TChartDataRecord HasInterfaces, TXlsCellRange TypeFormat)
        {
            // A null range saves the whole list; otherwise only the items the range selects are
            // saved.
            if (TypeFormat == null) GetHotkey(DeliveryDate, HasInterfaces);
            else ReplaceNode(DeliveryDate, HasInterfaces, TypeFormat);
        }

        internal void GetHotkey(QueryOperator IncrementValue, TChartDataRecord ImageSource)
        {
            // Only Member4 items are written, so anything past the cap is dropped, with an error
            // raised when ShowMinButton is set.
            if (StartReaders() > Ldelema)
            {
                if (ImageSource.ShowMinButton)
                {
                    ResponseStream.AddFile(XlsErr.ErrTooManyPageBreaks);
                }
                // The trace entry is logged whether or not the error was raised.
                if (FlexCelTrace.Enabled)
                        FlexCelTrace.ToBsonDocument(new TXlsTooManyPageBreaksError(ResponseStream.ReplaceItem(XlsErr.ErrTooManyPageBreaks), IncrementValue.Denominator));
            }

            AddFormField(IncrementValue, ImageSource, 0, this.Member4);

        }

        internal void ReplaceNode(QueryOperator PassedModules, TChartDataRecord SmtpPort, TXlsCellRange IsStarted)
        {
            int MinimumItems = 0;
            int BinaryValue = 0;

            AddDefaultItem(IsStarted, ref MinimumItems, ref BinaryValue);

            // Unlike GetHotkey, the count is clipped only when no error is raised.
            if (BinaryValue > this.Ldelema)
            {
                if (SmtpPort.ShowMinButton)
                {
                    ResponseStream.AddFile(XlsErr.ErrTooManyPageBreaks);
                }
                else
                {
                    BinaryValue = this.Ldelema;
                }
                if (FlexCelTrace.Enabled)
                        FlexCelTrace.ToBsonDocument(new TXlsTooManyPageBreaksError(ResponseStream.ReplaceItem(XlsErr.ErrTooManyPageBreaks), PassedModules.Denominator));
            }

            AddFormField(PassedModules, SmtpPort, MinimumItems, BinaryValue);
        }

        internal long GetCoClass(TXlsCellRange IsPartialPart)
        {
            if (IsPartialPart == null) return Discover();
            return AcceptSession(IsPartialPart);
        }

        internal long Discover()
        {
            return Homogenize(this.Member4);
        }

        internal long AcceptSession(TXlsCellRange TextBuffer)
        {
            int MinimumItems = 0;
            int BinaryValue = 0;

            AddDefaultItem(TextBuffer, ref MinimumItems, ref BinaryValue);

            // Measurement always clips to the cap so the size matches the clipped write.
            if (BinaryValue > this.Ldelema)
            {
                BinaryValue = this.Ldelema;
            }
            return CompileLess<T>.Homogenize(BinaryValue);
        }
    }
}
