using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{ 
	/// <summary>
	/// A sorted list of MyLoggers. Adds and removes are cheap (unsorted), but it automatically sorts when it is searched.
	/// </summary>
	internal abstract class ProjectedList<T> : BaseEntity where T: MyLogger
	{
        /// <summary>
        /// Cap on how many items are counted and written. Items beyond it stay in the list but are
        /// never written.
        /// </summary>
        protected int SettingsStream;
        protected int NonDBFile;
		protected bool V20TypeUris;
        protected List<T> ColumnStrProp2;

        public abstract void OnLoggingIn(int ConferenceName, int AdditionalKeys, int SelectedIndex, bool NoDefaultValue);

		/// <summary>
		/// Reused as the search key in ChangePassword, so it must be assigned before any search
		/// runs.
		/// </summary>
		protected T CacheOrder = null;

		/// <summary>
		/// Creates a new ProjectedList.
		/// </summary>
		/// <param name="ScrollMode">The last index we want to include.</param>
		internal ProjectedList(int ScrollMode)
		{
			SettingsStream = ScrollMode;

			// False means the list may be unsorted. Searches sort it first.
			V20TypeUris = false;

            ColumnStrProp2 = new List<T>();
		}

        protected void CreateLocation(T CellEditor, int InnerScheduler)
		{
            ColumnStrProp2[InnerScheduler] = CellEditor;
			// Replacing an item can break the order, so the next search has to sort again.
			V20TypeUris = false;
		}

        #region IList Members
		/// <summary>
		/// Accesses the item at the given position directly.
		/// </summary>
        internal T this[int CanInvoke]
		{
			get
			{
                return ColumnStrProp2[CanInvoke];
			}
			set
			{
				CreateLocation(value, CanInvoke);
			}		
		}
        #endregion

		/// <summary>
		/// Returns an Item with the given Position without returning the internal object.
		/// </summary>
		/// <param name="OnceProp">Position in the ProjectedList.</param>
        public MyLogger TryFindColumn(int OnceProp)
		{
            return (MyLogger)ColumnStrProp2[OnceProp];
		}

		/// <summary>
		/// Complete count of the list.
		/// </summary>
		public int EatWhitespace()
		{
            return ColumnStrProp2.Count;
		}

		/// <summary>
		/// Returns the count of this list. If this list has more items than the ScrollMode, it will return the ScrollMode indicating the
		/// last it. Otherwise it will return the actual count.
		/// </summary>
		public int ContainsGetter()
		{
            // Clamped to the cap. With a cap of 1026 and 1100 items, this returns 1026.
            if (ColumnStrProp2.Count >= SettingsStream) return SettingsStream;

            return ColumnStrProp2.Count;
		}

		/// <summary>
		/// Returns true if we are in an LargeAddresses ProjectedList, where MaxRow is lesser than the actual count.
		/// </summary>
		public bool GetAllValues()
		{
            return ColumnStrProp2.Count > SettingsStream;
		}

		#region IList Members
		internal void PlusRegister1()
		{
            ColumnStrProp2.Clear();
		}
		#endregion

		/// <summary>
		/// Will sort the list if needed.
		/// </summary>
		internal void ReadUsingInfo()
		{
            ColumnStrProp2.Sort();
			V20TypeUris = true;
		}

		/// <summary>
		/// Finds the closes index that have this value.
		/// If there is no such index, returns a negative value that is the complement of the index of the next posisitve index.
		/// </summary>
		internal bool ChangePassword(int LastIndexSize, ref int EventParsing)
		{
			// BinarySearch only gives correct results on a sorted list, so an unsorted list is
			// sorted first.
			if (!V20TypeUris) ReadUsingInfo();

			CacheOrder.Decimal1 = LastIndexSize;
            EventParsing = ColumnStrProp2.BinarySearch(0, ColumnStrProp2.Count, CacheOrder, null); 

			bool Found = EventParsing >= 0;

			// A negative result is the complement of the insertion point. After this, EventParsing
			// always holds a usable index, and Found tells the two cases apart.
			if (EventParsing < 0) EventParsing = ~EventParsing;
			return Found;
		}

        private void CreateSeats(BsonObjectId OnKeyword, BsonBinaryType EnumProperty, int AssetFilenames, int UpdateUrl) 
		{
			// An empty range writes no record at all, not even a header.
			if (UpdateUrl > 0)
			{
				ReadUsingInfo();
				int CodeElements = UpdateUrl;

				// The record length is the 2-byte count plus one fixed-size entry per item.
				OnKeyword.OrdinalTest((ushort)NonDBFile, (ushort)(2+UpdateUrl*MyLogger.IsConnected));
				OnKeyword.AsToggleValue((ushort)CodeElements);

				// Writes UpdateUrl items starting at AssetFilenames. The caller must keep this
				// window inside the list.
				for (int IdentityColumn = AssetFilenames; IdentityColumn < AssetFilenames + UpdateUrl; IdentityColumn++)
				{
					OnKeyword.CaptureCookies(ColumnStrProp2[IdentityColumn].ReadLocals(), MyLogger.IsConnected);
				}
			}
		}

        protected virtual void MarkType(FlexCel.Core.TXlsCellRange OptionalList, ref int CanEvaluate, ref int BaseStream)
        {
            ReadUsingInfo();
            // The base version leaves the count at zero, so CreateSeats writes nothing. Overrides
            // supply the real start and count for a range.
            CanEvaluate = -1;
        }
		

		internal static long Percent1(int UseDBLocks)
		{
			// Zero items means no record, so it takes no bytes.
			if (UseDBLocks == 0) return 0;
			// 6 covers the record header plus the count field, and each item adds
			// MyLogger.IsConnected bytes.
			return 6 + UseDBLocks*MyLogger.IsConnected;
		}

        internal void PutBlobImpl(BsonObjectId IsBuiltIn, BsonBinaryType IsInReplace, FlexCel.Core.TXlsCellRange EntityType)
		{
			if (EntityType == null)
			{
                ClearSetting(IsBuiltIn, IsInReplace);
			}
			else
			{
                CreateIterator(IsBuiltIn, IsInReplace, EntityType);
			}
		}

        internal void ClearSetting(BsonObjectId QueueCount, BsonBinaryType IncludeLinks) 
		{
            // Too many items is only reported here. The write below is still clamped to the cap.
            if (EatWhitespace() > SettingsStream)
            {
                if (IncludeLinks.Throttle) TypeDefProps.ResetEnum(XlsErr.ErrTooManyPageBreaks);
                if (FlexCelTrace.Enabled) FlexCelTrace.VarWrapsVar(new TXlsTooManyPageBreaksError(TypeDefProps.AsTypes(XlsErr.ErrTooManyPageBreaks), QueueCount.FavoriteFlavor));
            }

            CreateSeats(QueueCount, IncludeLinks, 0, ContainsGetter());
		}

        internal void CreateIterator(BsonObjectId RootUsingScope, BsonBinaryType SourceId, FlexCel.Core.TXlsCellRange SubscriptionId)
		{
			int Sample1X = 0;
			int Sample1Y = 0;
            MarkType(SubscriptionId, ref Sample1X, ref Sample1Y);

            if (Sample1Y > SettingsStream)
            {
                // In the Throttle mode the overflow is raised as an error. Otherwise the count is
                // clamped to the cap and writing goes on.
                if (SourceId.Throttle) TypeDefProps.ResetEnum(XlsErr.ErrTooManyPageBreaks);
                else Sample1Y = SettingsStream;

                if (FlexCelTrace.Enabled) FlexCelTrace.VarWrapsVar(new TXlsTooManyPageBreaksError(TypeDefProps.AsTypes(XlsErr.ErrTooManyPageBreaks), RootUsingScope.FavoriteFlavor));
            }

            CreateSeats(RootUsingScope, SourceId, Sample1X, Sample1Y);
		}


        internal long StripNamespace(FlexCel.Core.TXlsCellRange PostProperty)
		{
			// A null range means the whole list, sized the same way ClearSetting writes it.
			if (PostProperty == null) return AddAttribute();

            return IsNamespace(PostProperty);
		}


		internal long AddAttribute()
		{
			return Percent1(ContainsGetter());
		}
		
		internal long IsNamespace(FlexCel.Core.TXlsCellRange ActiveText)
		{
			int Sample1X = 0;
			int Sample1Y = 0;
            MarkType(ActiveText, ref Sample1X, ref Sample1Y);

			// Clamped the same way as in CreateIterator, so the size matches the bytes actually
			// written.
			if (Sample1Y > SettingsStream) Sample1Y = SettingsStream;
			return Percent1(Sample1Y);
		}

	}
}
