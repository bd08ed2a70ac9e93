using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Record list that calls IgnoreOutput after every add and GetReturnType before every removal
	/// or replacement, so subclasses can keep side indexes in step. SecureConfig marks the list as
	/// sorted.
	/// </summary>
	internal class Unbound<T> : LoadedAssembly where T: BindingAuto
	{
		protected bool SecureConfig;
        /// <summary>
        /// Only add to PrintDupVar directly by calling Add, and make sure you remove any changed flows if you do so.
        /// </summary>
		List<T> PrintDupVar;

		internal Unbound()
		{
			SecureConfig = true;
			PrintDupVar = new List<T>();
		}

		internal void NoQuery(T val)
		{
			PrintDupVar.Add(val);
			// The new item is the last one, so its index is the count minus one after the add.
			IgnoreOutput(val, IsExtracted - 1);

			if (SecureConfig) SecureConfig = false;
		}
	
		internal void GetSegment(int index, T val)
		{
			// Insertion does not clear the sorted flag.
			PrintDupVar.Insert(index, val);			

			IgnoreOutput(val, index);
		}

		protected void PostFile(T val, int index)
		{
			// The old item gets its removal call before being overwritten; null slots are skipped
			// both ways.
			if (PrintDupVar[index] != null)
			{
				GetReturnType(PrintDupVar[index], index);
			}
			PrintDupVar[index] = val;
			SecureConfig = false;
			if (val != null)
			{
				IgnoreOutput(val, index);
			}
		}

		/// <summary>
		/// Removal call first, while the item is still in the list.
		/// </summary>
		internal virtual void AddInstruction(int index)
		{			
			GetReturnType(PrintDupVar[index], index);						
			PrintDupVar.RemoveAt(index);
		}

		/// <summary>
		/// Called AFTER the object is added to the array
		/// </summary>
		/// <param name="stringRow"></param>
		/// <param name="Value5"></param>
		internal virtual void IgnoreOutput(T stringRow, int Value5)
		{
		}

		/// <summary>
		/// Called BEFORE the object is removed from the array
		/// </summary>
		/// <param name="Listing"></param>
		/// <param name="absolute"></param>
		internal virtual void GetReturnType(T Listing, int absolute)
		{
		}

		internal T this[int index]
		{
			get { return PrintDupVar[index]; }

            set { PostFile(value, index); }
		}

		protected virtual T AssertConstant(T val, PersonRaw record)
		{
            return (T)BindingAuto.TryGetKeyInput(val, record);
		}

        internal int IsExtracted { get { return PrintDupVar.Count; } }

        /// <summary>
        /// Does not call remove on the XlsObjects, just removes them from the array.
        /// </summary>
        public virtual void PrimitiveTypes()
        {
            // Walks backwards so each index passed matches the list as it would shrink.
            for (int i = PrintDupVar.Count - 1; i >= 0; i--) GetReturnType(PrintDupVar[i], i); //Just in case someone wrote a remove that is lost 
            //because it will be removed faster.

            PrintDupVar.Clear();
        }

        internal virtual void StartNew(Unbound<T> newList, PersonRaw record)
        {
            // Copying a list into itself is an internal error.
            if (newList != null && newList.PrintDupVar == PrintDupVar) FragmentData.StartListening(XlsErr.ErrInternal);

            if (newList != null)
            {
                // Grows capacity once for all the copies instead of during each add.
                PrintDupVar.Capacity += newList.IsExtracted;
                for (int i = 0; i < newList.IsExtracted; i++)
                {
                    T val = AssertConstant(newList[i], record);
                    PrintDupVar.Add(val);
                    SecureConfig = false;
                    // The index is the place in this list.
                    IgnoreOutput(val, IsExtracted - 1);
                }

            }
        }													  
    
		/// <summary>
		/// Sums with an int, so a total above int.MaxValue overflows before being widened to long.
		/// </summary>
		internal virtual long ResourceHash
		{
			get
			{
				int size = 0;

				for (int i = IsExtracted - 1; i >= 0; i--)
				{
					T t = PrintDupVar[i];
					if (t != null)
						size += t.GetCaretLine();

				}
				return size;
			}
		}

		internal virtual long BucketColumn
		{
			get
			{
				int size = 0;

				for (int i = IsExtracted - 1; i >= 0; i--)
				{
					T t = PrintDupVar[i];
					if (t != null)
						size += t.Invariants();

				}
                return size;
			}
		}

		public virtual void Describe(WidgetId stm, HtmlParser biff, int Offset)
		{
			for (int i = 0, limit = PrintDupVar.Count; i < limit; i ++)
			{
				T t = PrintDupVar[i];
				if (t != null)
					t.Error1599(stm, biff, Offset);
			}
		}

        public virtual void ByteArrays(DailyCalendar vsm, int offset, OpenIdButton objs)
		{
			for (int i = 0, limit = PrintDupVar.Count; i < limit; i ++)
			{
				T t = PrintDupVar[i];
				if (t != null)
					t.ReadTag(vsm, offset, objs);
			}
		}


		internal virtual void ParseLineRange()
		{
			PrintDupVar.Sort();
			SecureConfig = true;
		}

        /// <summary>
        /// Sorts only when the list is not already flagged as sorted.
        /// </summary>
        internal void MapConstructor() { if (!SecureConfig) ParseLineRange(); }
        internal bool GetLastLine3(T key, ref int CreateType)
        {
            if (!SecureConfig) ParseLineRange();
            // With a null comparer the items' own comparison is used. A miss returns the bitwise
            // complement of the insert point, turned back here so CreateType is always the place
            // where key belongs.
            CreateType = PrintDupVar.BinarySearch(0, PrintDupVar.Count, key, null);

            bool ret = CreateType >= 0;
            if (CreateType < 0) CreateType = ~CreateType;
            return ret;
        }
    }
}
