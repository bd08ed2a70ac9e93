/*
 * Holds a list of T and lets subclasses react to changes. TestRemoveAt runs after an item is added
 * or stored, and ClearPages runs before an item is removed or overwritten; both are empty here.
 * CorType marks the list as sorted, and PushEach and Parens sort it first when it is not. The
 * remaining members copy items from another list, sum AsSerialized or MakeRed over non-null items,
 * or pass calls on to each non-null item.
 */
using System;


namespace FlexCel.XlsAdapter
{
	internal class EffectData<T>: XapRunner where T: BsonClassMap
		
		{

		#region Fields
		protected bool CorType;
		protected System.Collections.Generic.List<T> Granted;
		#endregion

		#region Constructors
		internal EffectData():base()
			{
			CorType = true;
			Granted = new System.Collections.Generic.List<T>();
			}
		#endregion

		#region Methods

		internal void ReadX86Image(T ListingContext)
			{
			Granted.Add(ListingContext);
			// The new item's index is the last one, IsSane - 1, read after Add.
			TestRemoveAt(ListingContext, IsSane-1);
			if (CorType) CorType = false;
			}

		internal void ToByteArray(int FieldCount, T NodeValue)
			{
			Granted.Insert(FieldCount, NodeValue);
			TestRemoveAt(NodeValue, FieldCount);		
			}

		protected void GetVisible(T DefaultStatus, int Iterations)
			{
			// The old item is released before its slot is overwritten, and a null new value gets
			// no TestRemoveAt.
			if (Granted[Iterations] != null) ClearPages(Granted[Iterations], Iterations);
			Granted[Iterations] = DefaultStatus;
			CorType = false;
			if (DefaultStatus != null) TestRemoveAt(DefaultStatus, Iterations);
			}


		internal T this[int CurrentValue]
			{
			get
				{
				return Granted[CurrentValue];
				}
			set
				{
				GetVisible(value, CurrentValue);
				}
			}


		internal virtual void CharTest1(int CurrentHealth)
			{
			ClearPages(Granted[CurrentHealth], CurrentHealth);
			Granted.RemoveAt(CurrentHealth);
			}

		internal virtual void TestRemoveAt(T TagSets, int UrlCategory)
			{
			}

		internal virtual void ClearPages(T RootUrl, int HttpRequest)
			{
			}
		
		internal int IsSane
			{
			get {return Granted.Count;}
			}

		public virtual void DoResolveBase()
			{
			// Runs ClearPages from the last item to the first, then empties the list.
			for (int i = IsSane - 1; i >= 0; i--)
				{
				ClearPages(Granted[i], i);
				}

            Granted.Clear();
           }


		internal virtual void TestIdentifier()
			{
			Granted.Sort();
			CorType = true;
			}

		internal void Parens()
			{
			if (!CorType)
				TestIdentifier();
			}

		internal bool PushEach(T DatabaseReset, ref int Yellow)
			{
			if (!CorType)
				TestIdentifier();

			// Passing null as the comparer uses the default comparison of T, the same order that
			// Sort produces.
			int ItemIndex = Granted.BinarySearch(0, Granted.Count, DatabaseReset, null);
			bool found = (ItemIndex >= 0);
			if (ItemIndex < 0) ItemIndex = ~ItemIndex;
			Yellow = ItemIndex;

			return found;
			}

		protected virtual T SetKeyColumn(T RequestCountry, Wrapper3 LastCheckpoint)
			{
			return (T)BsonClassMap.GoToTab(RequestCountry, LastCheckpoint);
			}

		internal virtual void ComputeAlign(EffectData<T> ListItemValue, Wrapper3 Centimeters)
			{
			// Copying a list into itself is rejected through PartitionKind.ForMember with
			// ErrInternal.
			if (ListItemValue != null && ListItemValue.Granted==Granted)
				PartitionKind.ForMember(XlsErr.ErrInternal);

			if (ListItemValue != null)
				{
				// Capacity grows once for all the new items instead of on each Add.
				Granted.Capacity += ListItemValue.IsSane;
				for (int i = 0; i < ListItemValue.IsSane; i++)
					{
					T NewItem = SetKeyColumn(ListItemValue[i], Centimeters);
					Granted.Add(NewItem);
					CorType = false;
					TestRemoveAt(NewItem, IsSane-1);
					}
				}
			}


		internal virtual long MessageVersion
			{
			get
				{
				// The sum is kept in an int and widened to long on return; an empty list gives 0.
				int mc = 0;
				for (int i = IsSane-1; i >= 0; i--)
					{
					T c = Granted[i];
					if (c != null) mc += c.AsSerialized();
					}
				
				return mc;
				}
			}

		internal virtual long HasEquals
			{
			get
				{
				int mc = 0;
				for (int i = IsSane-1; i >= 0; i--)
					{
					T c = Granted[i];
					if (c != null) mc += c.MakeRed();
					}

				return mc;
				}
			}

		public virtual void ETagHeader(TypeTuple Boolean2, HostLogger ClassOrder, int Frames)
			{
			// The count is read once, so items added during the calls are not visited.
			int n = Granted.Count;
            for (int i = 0; i < n; i++)
                {
				T c = Granted[i];
				if (c != null) c.AllWord(Boolean2, ClassOrder, Frames);
				}
			}

		public virtual void GetDocumentId(Animal ConnectionType, int IsComplete, GroupByInfo Acknowledged)
			{
			int n = Granted.Count;
			for (int i = 0; i < n; i++)
				{
				T c = Granted[i];
				if (c != null) c.TestDecode(ConnectionType, IsComplete, Acknowledged);
				}
			}
		#endregion
		}
}
