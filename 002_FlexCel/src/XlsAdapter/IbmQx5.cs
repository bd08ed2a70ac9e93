/*
 * Keeps a list of items that is sorted lazily. Adding or replacing items marks it unsorted, and
 * lookups sort it on demand using the items' default ordering. Items entering the list are
 * reported to TestHexData with their index, and items leaving it are reported to Test2x2, so
 * subclasses can track them. It can also copy items from another list, sum two per-item counts,
 * and pass two write calls on to every non-null item.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A sortable list that can sort the underlying items.
	/// </summary>
	/// <exclude/>
	internal class IbmQx5<T>: PanoramaGroup where T:OrderDtoString
	{
		#region Variables
		/// <summary>
		/// If False, we have dirty items and must sort again before accesing the elements.
		/// </summary> 
        protected bool TopicClient;
        /// <summary>
        /// Backing store; the indexes passed to the hooks are positions in this list.
        /// </summary>
        private readonly List<T> ProgramEnd;
		#endregion

		internal IbmQx5(): base()
		{
            TopicClient = true;
			ProgramEnd = new List<T>();
		}

		/// <summary>
		/// Adds an element to the list. O(1)
		/// </summary>
		internal void IListRemoveAt(T AnItem)
		{
			ProgramEnd.Add(AnItem);
			// Called after Add, so PropertyList - 1 is the new item's index.
			TestHexData(AnItem, PropertyList - 1);

            if (TopicClient)
			{
                TopicClient = false;
			}
		}

		/// <summary>
		/// Inserts an element in the list. O(n)
		/// </summary>
		internal void TestStructName(int i, T AnItem)
		{
			ProgramEnd.Insert(i, AnItem);

            TestHexData(AnItem, i);
		}

		/// <summary>
		/// Replaces an item in the list.
		/// </summary>
		protected void Splice(T AnItem, int i)
		{
			// The old item is reported before it is overwritten. A null old item or a null new
			// item skips its hook.
			if (ProgramEnd[i] != null) Test2x2(ProgramEnd[i], i);

			ProgramEnd[i] = AnItem;

            TopicClient = false;

			if (AnItem != null) TestHexData(AnItem, i);
		}

		/// <summary>
		/// List of T
		/// </summary>
		internal T this[int i]
		{
			get 
			{
				return ProgramEnd[i];
			}
			set 
			{
				Splice(value, i);
			}
		}

		internal virtual void HasDefinition(int idx)
		{
			// The hook runs before RemoveAt, so it still sees the item at its index.
			Test2x2(ProgramEnd[idx], idx);

			ProgramEnd.RemoveAt(idx);
		}

		internal virtual void TestHexData(T ANew, int idx)
		{
		}

		internal virtual void Test2x2(T AnOld, int I)
		{
		}

		#region Properties
		internal int PropertyList
		{
			get {return ProgramEnd.Count;}
		}
		#endregion

		public virtual void InSearch2()
		{
			// Every slot, null ones included, is reported to Test2x2 before the list is emptied.
			for (int i = PropertyList - 1; i >= 0; i--)
			{
				Test2x2(ProgramEnd[i], i);
			}
			ProgramEnd.Clear();
		}

		internal virtual void TryReadBoolean()
		{
			// Sort with no comparer uses the default comparer, so items need a default ordering.
			ProgramEnd.Sort();
            TopicClient = true;
		}

		/// <summary>
		/// Sorts the list if needed.
		/// </summary>
		internal void AliasedType()
		{
            if (!TopicClient)
			{
				TryReadBoolean();
			}
		}

		internal bool ReleaseChunk(T AnItem, out int up)
		{
            if (!TopicClient)
			{
				TryReadBoolean();
			}
			// A negative result is the complement of the insertion point. With items ordered 2, 5,
			// 9, a search for 6 gives -3, so up becomes 2 and the method returns false.
			up = ProgramEnd.BinarySearch(0, ProgramEnd.Count, AnItem, null);
			bool Returnvalue = up >= 0;
			if (up < 0) up = ~up;
			return Returnvalue;
		}

		protected virtual T SetRenderers(T ACopiedItem, TConditionalFormatList AStreamPersistake)
		{
			return (T)OrderDtoString.WithDefault(ACopiedItem, AStreamPersistake);
		}

		internal virtual void GoToFile2(IbmQx5<T> AList, TConditionalFormatList AStreamPersistake)
		{
			if (AList != null)
			{
                // Copying a list onto itself is refused, because the loop rereads
                // AList.PropertyList on each pass and the list would keep growing.
                if (AList.ProgramEnd == ProgramEnd)
                    XlsMessages.ThrowException(XlsErr.ErrInternal, new object[0]);

				// Capacity is raised once so the adds below do not reallocate repeatedly.
				ProgramEnd.Capacity += AList.PropertyList;
				for (int i = 0; i < AList.PropertyList; i++)
				{
                    // Each item is copied through SetRenderers, which by default calls
                    // OrderDtoString.WithDefault with the given list.
                    T CopiedItem = SetRenderers(AList[i], AStreamPersistake);
					ProgramEnd.Add(CopiedItem);
					TopicClient = false;
					
                    // The index passed here is the new position in this list.
                    TestHexData(CopiedItem, PropertyList - 1);
				}


			}
		}

		internal virtual long HasOutModifier
		{
			get
			{
				// Null slots are skipped in this total and in ImageName.
				int Result = 0;
				for (int n = PropertyList - 1; n >= 0; n--)
				{
					T Sp = ProgramEnd[n];
					if (Sp != null) Result = Result + Sp.OnToolAdded();
				}
				return Result;
			}
		}

		internal virtual long ImageName
		{
			get
			{
				int Result = 0;
				for (int n = PropertyList - 1; n >= 0; n--)
				{
					T Sp = ProgramEnd[n];
					if (Sp != null) Result = Result + Sp.SetFlag();
				}
				return Result;
			}
		}

		public virtual void CreateWithTag(OemSymbol Stream, LogEnabler ANewEvent, int FormulasAreEmpty)
		{
			// The count is read once, so items added during the calls are not visited.
			for (int StreamCount = ProgramEnd.Count, i = 0; i < StreamCount; i++)
			{
				T Sp = ProgramEnd[i];
				if (Sp != null) Sp.AddRange(Stream, ANewEvent, FormulasAreEmpty);
			}
		}

		public virtual void WriteIntFixed(JsonFormatter StyleColor, int FormulasAreEmpty, LeafFriendFcn AStreamPersistake)
		{
			for (int StreamCount = ProgramEnd.Count, i = 0; i < StreamCount; i++)
			{
				T Sp = ProgramEnd[i];
				if (Sp != null) Sp.CreateEdge(StyleColor, FormulasAreEmpty, AStreamPersistake);
			}
		}

    }
}
