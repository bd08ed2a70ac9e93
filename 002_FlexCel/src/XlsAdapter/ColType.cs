/*
 * Keeps a list of items together with a flag saying whether the list is known to be sorted. It
 * calls virtual hooks as items come and go: CastFromInt after an item is stored at an index, and
 * TestNotNull before one is replaced or removed. Appends and replacements clear the flag, and
 * GetContents and Delete4 then sort with the default comparer before use, so Delete4's binary
 * search stays valid. Other members copy items in from another instance, add up per-item sizes,
 * and pass writer calls to each non-null item in order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class ColType<T>: SimpleConstant where T : HomeAddress
	{
        /// <summary>
        /// True when the list is known to be sorted; it starts true because an empty list is
        /// sorted.
        /// </summary>
        protected bool InlineElement;
		protected List<T> BytesPerRead;

        internal ColType()
			: base()
		{
			this.InlineElement = true;
			this.BytesPerRead = new List<T>();
		}

		internal void AssignAliases(T IsEmpty)
		{
			BytesPerRead.Add(IsEmpty);
			CastFromInt(IsEmpty, Addresses - 1);
			if (InlineElement) InlineElement = false;
		}

        /// <summary>
        /// Does not clear the sorted flag, so the index given must keep the order for Delete4 to
        /// return correct results.
        /// </summary>
        internal void OnProjections(int IsInt32, T IsFatalEnabled)
        {
            BytesPerRead.Insert(IsInt32, IsFatalEnabled);
            CastFromInt(IsFatalEnabled, IsInt32);
        }


        /// <summary>
        /// The old item, if not null, is reported to TestNotNull before being overwritten. The new
        /// one is reported to CastFromInt only if it is not null. Storing null is allowed.
        /// </summary>
        protected void AddBookmark(T SecureTcpPort, int ParentItem)
        {
            if (BytesPerRead[ParentItem] != null) 
                TestNotNull(BytesPerRead[ParentItem], ParentItem);
            BytesPerRead[ParentItem] = SecureTcpPort;
            InlineElement = false;
            if (SecureTcpPort != null) 
                CastFromInt(SecureTcpPort, ParentItem);
        }

        internal T this[int FromAssetPath]
		{
			 get
			 {
                return BytesPerRead[FromAssetPath];
			 }
			 set
			 {
                AddBookmark(value, FromAssetPath);
			 }
		}

        internal virtual void IsIgnoredType(int OnLabel)
        {
            TestNotNull(BytesPerRead[OnLabel], OnLabel);
            BytesPerRead.RemoveAt(OnLabel);
        }

		/// <summary>
		/// Empty here. An override receives each item with its index as it is stored (CastFromInt)
		/// or dropped (TestNotNull).
		/// </summary>
		internal virtual void CastFromInt(T ImageSize, int BuiltInClient)
		{}

        internal virtual void TestNotNull(T IsDefaultValue, int ChildrenTokens)
		{}

		internal int Addresses
		{ 
			get 
			{ 
				return BytesPerRead.Count; 
			} 
		}

        public virtual void TestNotEquals()
		{
            // Every item is reported to TestNotNull, last to first, before Clear drops them all.
            for (int i = Addresses - 1; i >= 0; i--)
			{
                TestNotNull(BytesPerRead[i], i);
			}
			BytesPerRead.Clear(); 
		}

		internal virtual void GetLocation() 
		{ 
			BytesPerRead.Sort();	
			InlineElement = true;
		}

		internal void GetContents()
		{ 
			if (!InlineElement) GetLocation(); 
		}

		internal bool Delete4(T IsFromFile, ref int ViewState)
		{ 			
			if (!InlineElement) GetLocation(); 
			// A null comparer means Comparer<T>.Default. On a miss, BinarySearch returns the
			// complement of the insertion point: for items ordered 2, 5, 9, searching 6 gives -3
			// and ViewState becomes 2.
			ViewState = BytesPerRead.BinarySearch(0, BytesPerRead.Count, IsFromFile, null);
			bool result = ViewState >= 0;
			if (ViewState < 0) ViewState = ~ViewState;
			return result;
		}

		protected virtual T ResultUpdated(T IsBoundary, BlendConstant Nester)
		{
			return (T)HomeAddress.GetCaretLine(IsBoundary, Nester);
		}

        internal virtual void TestIgnored(ColType<T> WhileToken, BlendConstant IsExpanded)
		{
			// When both instances share one list, XlsErr.ErrInternal is passed to
			// ThreadSafeList.IsNullOrZero. Appending while looping over the same list would keep
			// raising Addresses.
			if (WhileToken != null && WhileToken.BytesPerRead == this.BytesPerRead) 
				ThreadSafeList.IsNullOrZero(XlsErr.ErrInternal); 

			if (WhileToken != null)
			{
				// Capacity is raised once before the loop so the appends don't grow the list
				// repeatedly.
				this.BytesPerRead.Capacity += WhileToken.Addresses;
				for (int i = 0; i < WhileToken.Addresses; i++)
				{
					// Each source item is passed through ResultUpdated, which by default calls
					// HomeAddress.GetCaretLine with IsExpanded. The result is appended and
					// reported to CastFromInt.
					T newFromI = ResultUpdated(WhileToken[i], IsExpanded);
					this.BytesPerRead.Add(newFromI);
					CastFromInt(newFromI, Addresses - 1);
				}
			}
		}

        /// <summary>
        /// Adds AtSecond over the non-null items, so null slots count as zero.
        /// </summary>
        internal virtual long ColumnTemplate
		{get
			{
				int result = 0;
				for (int i = Addresses - 1; i >= 0; i--)
				{
                    T b = BytesPerRead[i];
					if (b != null) result += b.AtSecond();
				}
				return result;
			}}
        internal virtual long ChannelType
        {
            get
            {
                int result = 0;
                for (int i = Addresses - 1; i >= 0; i--)
                {
                    T b = BytesPerRead[i];
                    if (b != null) result += b.GetSearchPath();
                }
                return result;
            }
        }
		/// <summary>
		/// The count is read once before the loop, so the loop visits only items present when it
		/// starts.
		/// </summary>
		public virtual void OnEnterScript(InternalType StringProperty, Negotiator InMemorySize, int TheImage)
		{
            for (int i = BytesPerRead.Count, j = 0; j < i; j++)
			{
                T b = BytesPerRead[j];
                if (b != null) 
                    b.ParameterDesc(StringProperty, InMemorySize, TheImage);
			}
		}

		public virtual void IsBaseClass(TileData IsGeneric, int HttpBadRequest, MainWindow RunCommandFunc)
		{
            for (int i = BytesPerRead.Count, j = 0; j < i; j++)
            {
                T b = BytesPerRead[j];
                if (b != null)
					b.EmitToField(IsGeneric, HttpBadRequest, RunCommandFunc);
            }
		}

		
	}
}
