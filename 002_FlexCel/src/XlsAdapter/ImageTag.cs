/*
 * Wraps a list of items and reports each placement and removal through two virtual hooks, so
 * subclasses can keep side indexes in step. AddTime(item, index) runs after an item lands at an
 * index, and StartReceiving(item, index) runs before one leaves it. Replacing through the indexer
 * fires the removal hook for the old item, then the add hook for the new one, skipping either when
 * it is null. The base hooks do nothing.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	internal class ImageTag<T> : DatabaseRunner where T: ItemsSample
	{
#region Private Variables
		protected readonly List<T> DirectoryRoot;
#endregion
#region Private Methods
		internal ImageTag()
		{
			DirectoryRoot = new List<T>();
		}

		internal void UpdateRules(T FSNormalize)
		{
			DirectoryRoot.Add(FSNormalize);
            AddTime(FSNormalize, RestCMD - 1);
		}

		/// <summary>
		/// Items after FirstChild shift up by one, but only the inserted item is reported.
		/// </summary>
		internal void SetContent(int FirstChild, T AllFoldings)
		{
			DirectoryRoot.Insert(FirstChild, AllFoldings);
			AddTime(AllFoldings, FirstChild);
		}

		protected void SetFlag(T IdHack, int SnapshotAge)
		{
			if (DirectoryRoot[SnapshotAge] != null)
            {
                StartReceiving(DirectoryRoot[SnapshotAge], SnapshotAge);
            }
            DirectoryRoot[SnapshotAge] = IdHack;
			if (IdHack != null) 
				AddTime(IdHack, SnapshotAge);
		}

        internal T this[int ErrorReason] 
        {
            get 
            {
                return DirectoryRoot[ErrorReason];
            }
            set 
            {
                SetFlag(value, ErrorReason);
            }
        }
        
        /// <summary>
        /// The hook runs while the item is still at its index.
        /// </summary>
        internal virtual void Restore(int LogOnMode)
        {
            StartReceiving(DirectoryRoot[LogOnMode], LogOnMode);
            DirectoryRoot.RemoveAt(LogOnMode);
        }

        internal virtual void AddTime(T Uptime, int IsSharedKey){}

        internal virtual void StartReceiving(T DocumentSize, int OnSerializing){}

		internal int RestCMD
		{
			get
			{
				return DirectoryRoot.Count;
			}
		}

		/// <summary>
		/// Reports every item from the last index down, then empties the list in one step. The
		/// count does not drop while the hooks run.
		/// </summary>
		public virtual void TestBsonMaxKey()
		{
            for (int i = RestCMD - 1; i >= 0; i--)
            {
                StartReceiving(DirectoryRoot[i], i);
            }
			DirectoryRoot.Clear();
		}

		/// <summary>
		/// Makes each copy that AppendHeader adds; subclasses can override how an item is copied.
		/// </summary>
		protected virtual T TryFocusImpl(T RootUsingScope, CreateBug FormattingType)
		{
			return (T)ItemsSample.CreateMatch(RootUsingScope, FormattingType);
		}

		/// <summary>
		/// Appends copies of every item of another list, reporting each at its new last index. A
		/// null source is ignored. Passing this same list raises an internal error, because the
		/// loop bound would grow with every item added.
		/// </summary>
		internal virtual void AppendHeader(ImageTag<T> AcceptTypes, CreateBug CurrentQueue)
		{
			if (AcceptTypes != null)
			{
				if (AcceptTypes.DirectoryRoot == DirectoryRoot)
				{
					//Copying from my self???...
					XlsMessages.ThrowException(XlsErr.ErrInternal);
				}

				// Reserves room for all incoming items up front.
				DirectoryRoot.Capacity += AcceptTypes.RestCMD;
				for (int i = 0; i < AcceptTypes.RestCMD; i++)
				{
					T item = TryFocusImpl(AcceptTypes[i], CurrentQueue);
					DirectoryRoot.Add(item);
					AddTime(item, RestCMD - 1);
				}
			}
		}

        /// <summary>
        /// Sums InitToolbar over the non-null items. The total builds in an int and becomes a long
        /// only on return.
        /// </summary>
        internal virtual long HasSymbols
        {
            get
            {
                int ret = 0;

                for (int i = RestCMD - 1; i >= 0; i--)
                {
                    T curr = DirectoryRoot[i];
                    if (curr != null)
                        ret += curr.InitToolbar();
                }

                return ret;
            }
        }

        /// <summary>
        /// Same as HasSymbols, but sums GetTsiToken.
        /// </summary>
        internal virtual long CatchToken
        {
            get
            {
                int ret = 0;

                for (int i = RestCMD - 1; i >= 0; i--)
                {
                    T curr = DirectoryRoot[i];
                    if (curr != null)
                        ret += curr.GetTsiToken();
                }

                return ret;
            }
        }
		public virtual void Tailoff(MessageOpcode CreatesType, AMapEntry FilePattern, int Jobdatamap)
		{
			// The count is read once, so the loop relies on GetProfile not changing the list size.
			int cnt = DirectoryRoot.Count;
			for (int i = 0; i < cnt; i++)
				if (DirectoryRoot[i] != null) DirectoryRoot[i].GetProfile(CreatesType, FilePattern, Jobdatamap);

		}

		public virtual void ConstructType(DailyCalendar AllNames, int RenewalDate, AttributeBlock TileWidth)
		{
			int cnt = DirectoryRoot.Count;
			for (int i = 0; i < cnt; i++)
				if (DirectoryRoot[i] != null) DirectoryRoot[i].FindAssemblies(AllNames, RenewalDate, TileWidth);		
		}
#endregion
	}
}
