/*
 * Wraps a list of records with two hooks: TranslateAny runs after an item takes an index, and
 * CreateThread runs before one leaves, so subclasses can keep derived state in step. OnMethod
 * records whether the list is known to be sorted. Appends and replacements clear it, and searches
 * sort on demand. Size totals and writing walk the items in order and skip nulls.
 */
namespace FlexCel.XlsAdapter
{
	internal class RegistryImport<T> : LinearBase where T: RopeTextSource
	{
		/// <summary>
		/// True when the list is known to be sorted. InsertMany sets it; appends and replacements
		/// clear it.
		/// </summary>
		protected bool OnMethod;
		private readonly System.Collections.Generic.List<T> Items;

		internal RegistryImport()
		{
            OnMethod = true;
			Items = new System.Collections.Generic.List<T>();
		}

        internal void AsyncContinue(T Item)
		{
            Items.Add(Item);
            // After Add, the new item sits at OuterSelector - 1.
            TranslateAny(Item, OuterSelector - 1);

            if (OnMethod) OnMethod = false;
		}

        internal void AddNamespace(int Index, T Item)
		{
            Items.Insert(Index, Item);
            TranslateAny(Item, Index);
		}

		protected void PeekLast(T Item, int Index)
		{
            // The old item is released through CreateThread before the new item, which may be
            // null, takes its place. A null item gets no TranslateAny call.
            if (Items[Index] != null) CreateThread(Items[Index], Index);

            Items[Index] = Item;
            OnMethod = false;

            if (Item != null) TranslateAny(Item, Index);
		}


        internal T this[int Index]
		{
            get { return Items[Index]; }
			set { PeekLast(value, Index); }
		}

		internal virtual void NotifyResumed(int Index)
        {
            CreateThread(Items[Index], Index);
            Items.RemoveAt(Index);
        }

        internal virtual void TranslateAny(T Item, int Index) {}
		internal virtual void CreateThread(T Item, int Index) { }

        internal int OuterSelector
		{
			get { return Items.Count;} }


		public virtual void ParseTrue()
		{
			// Releases items from the end so the indexes passed to CreateThread stay valid, then
			// empties the list.
			for (int i = OuterSelector - 1; i >= 0; i--) CreateThread(Items[i], i);
			Items.Clear();
		}

        internal virtual void InsertMany()
        {
            Items.Sort();
            OnMethod = true;
        }

        internal void CreateAbout()
        {
            if (!OnMethod) InsertMany();
        }

        internal bool AddTaskAsync(T Item, out int Index)
        {
            if (!OnMethod) InsertMany();
            // Sorts first if needed. Returns whether Item is present, and sets Index to its
            // position or to the position where it would be inserted.
            Index = Items.BinarySearch(0, Items.Count, Item, null);
            bool ret = Index >= 0;
            if (Index < 0) Index = ~Index;
            return ret;
        }
        
        protected virtual T EnterBusy(T Item, MessageSender Sender)
		{
			return (T) RopeTextSource.GetSpaces(Item, Sender);
		}

		internal virtual void AssertNotNull(RegistryImport<T> Source, MessageSender Sender)
		{
			if (Source != null)
			{
                // Copying a list into itself is reported as an internal error.
                if (Source.Items == Items)
					RESTCommand.GetSubSystem(XlsErr.ErrInternal);

                Items.Capacity += Source.OuterSelector;
                OnMethod = false;

				for (int i = 0; i < Source.OuterSelector; i++)
				{
					// Each source item is cloned through EnterBusy and then appended, so the two
					// lists hold separate objects.
					T O = EnterBusy(Source[i], Sender);
                    Items.Add(O);
                    TranslateAny(O, OuterSelector - 1);
				}
			}
		}

		internal virtual long DateTimeLocal
		{
			get
			{
				int Count = 0;
				for (int i = OuterSelector - 1; i >= 0; i--)
				{
					T O = Items[i];
					// Sums the sizes that include record headers, whereas ArrivalTime sums payload
					// sizes only.
					if (O != null) Count += O.PrintByteArray();
				}
				return Count;
			}
		}

		internal virtual long ArrivalTime
		{
			get
			{
				int Count = 0;
				for (int i = OuterSelector - 1; i >= 0; i--)
				{
					T O = Items[i];
					if (O != null) Count += O.Described();
				}
				return Count;
			}
		}

		public virtual void DeleteFromAEL(ProductsModule Writer, DockToolButton SaveData, int Row)
		{
			int Count = Items.Count;

            for (int i = 0; i < Count; i++)
            {
            	T O = Items[i];
				O?.FindKey(Writer, SaveData, Row);
            }
		}

        public virtual void CollectEvents(TextAnalysis Target, int Index, CaptureNetwork Context)
		{
			int Count = Items.Count;

            for (int i = 0; i < Count; i++)
			{
                T O = Items[i];
				O?.BatchInsertAPM(Target, Index, Context);
			}
		}
	}
}
