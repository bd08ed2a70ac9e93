using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region JContainer
	/// <summary>
	/// Base class for collections of items.
	/// </summary>
	/// <typeparam name="T">PageBreak type.</typeparam>
	internal class JContainer<T> : SqlCeDialect where T : FloatAuto
	{
		#region Private Fields
		protected bool Mappings;
		protected List<T> TriggerField;

		#endregion
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="JContainer&lt;T&gt;"/> class.
		/// </summary>
		internal JContainer()
		{
			// An empty list counts as sorted, so lookups skip the sort until something is added.
			Mappings = true;

			TriggerField = new List<T>();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Adds a new PageBreak to the collection.
		/// </summary>
		/// <param name="pageBreak">PageBreak to add.</param>
		internal void OtherMethod(T pageBreak)
		{
			TriggerField.Add(pageBreak);
			// The hook gets the position after the append, which is always the last index.
			GetBodyBytes(pageBreak, TriggerField.Count - 1);
			if (Mappings)
			{
				// An append may break the order, so the next lookup has to sort again.
				Mappings = false; 
				
			}
		}
		/// <summary>
		/// Inserts a PageBreak on the given place.
		/// </summary>
		/// <param name="index">Insertion point.</param>
		/// <param name="pageBreak">PageBreak to insert.</param>
		internal void CalculateSize(int index, T pageBreak)
		{
			TriggerField.Insert(index, pageBreak);
			GetBodyBytes(pageBreak, index);
		}

		/// <summary>
		/// Used to set a PageBreak at a given place. Will overwrite any existing PageBreak.
		/// </summary>
		protected void VerifyISeqCons(T pageBreak, int index)
		{
			// A null slot is overwritten without calling the delete hook.
			if (TriggerField[index] != null)
				DisableLogging(TriggerField[index], index);

			TriggerField[index] = pageBreak;
			// Overwriting a slot may break the order, so the list is marked unsorted.
			Mappings = false;

			if (pageBreak != null)
				GetBodyBytes(pageBreak, index);
		}

		/// <summary>
		/// Gets a PageBreak at a given index.
		/// </summary>
		/// <param name="index">Index of the element to get.</param>
		/// <returns>PageBreak at the given index, or null if no PageBreak was set.</returns>
		internal T this[int index]
		{
			get
			{
				return TriggerField[index];
			}
			set
			{
				VerifyISeqCons(value, index);
			}
		}

		/// <summary>
		/// Deletes a PageBreak. This method is useful for descendants.
		/// </summary>
		/// <param name="index">PageBreak to delete.</param>
		internal virtual void PushColor(int index)
		{
			DisableLogging(TriggerField[index], index);
			TriggerField.RemoveAt(index);
		}

		/// <summary>
		/// Called when a PageBreak is inserted on the list. Useful if you need to do something else with the new PageBreak.
		/// </summary>
		/// <param name="pageBreak">PageBreak to be inserted.</param>
		/// <param name="index">Position where pageBreak was inserted.</param>
		internal virtual void GetBodyBytes(T pageBreak, int index)
		{
		}

		/// <summary>
		/// Called when a PageBreak is deleted from the list.
		/// </summary>
		/// <param name="pageBreak">PageBreak to be deleted.</param>
		/// <param name="index">Position of pageBreak</param>
		internal virtual void DisableLogging(T pageBreak, int index)
		{
		}
		#endregion

		/// <summary> 
		/// Gets the number of elements actually contained in the list.
		/// </summary>
		internal int ThreadPoolType
		{
			get
			{
				return TriggerField.Count;
			}
		}

		/// <summary>
		/// Clears the collection. Calls DisableLogging for every element.
		/// </summary>
		public virtual void GetMember()
		{
			// Hooks run from the last element down, while indices still match the list.
			for (int i = ThreadPoolType - 1; i >= 0; i--)
				DisableLogging(TriggerField[i], i);

			TriggerField.Clear();
		}

		internal virtual void WithState()
		{
			// Sorting uses the default comparer of T, so T has to be comparable with itself.
			TriggerField.Sort();
			Mappings = true;
		}

		internal void TestOneAddress()
		{
			if (!Mappings)
				WithState();
		}

		internal bool GetLines4(T key, ref int index)
		{			
			if (!Mappings)
				WithState();

			// A negative result is the bitwise complement of the position where key would be
			// inserted.
			index = TriggerField.BinarySearch(0, TriggerField.Count, key, null);

			bool found = index >= 0;
			if (index < 0)
				index = ~index;

			return found;
		}

		protected virtual T IsDefined(T pb, DomainBase newWorkBook)
		{
			return (T)FloatAuto.GetItem(pb, newWorkBook);
		}

		internal virtual void Compute(JContainer<T> pageBreaks, DomainBase newWorkbook)
		{
			// Copying a list into itself would keep growing it while it is read, so it is reported
			// as an internal error.
			if (pageBreaks != null && pageBreaks.TriggerField == TriggerField) SimpleJob1.FromUnixTime(XlsErr.ErrInternal);
			if (pageBreaks != null)
			{
				TriggerField.Capacity += pageBreaks.ThreadPoolType;
				Mappings = false;
				for (int i = 0; i < pageBreaks.ThreadPoolType; i++)
				{
					T pb = IsDefined(pageBreaks[i], newWorkbook);
					TriggerField.Add(pb);
					// The hook gets the new position of the item in this list.
					GetBodyBytes(pb, TriggerField.Count - 1);
				}
			}
		}

		internal virtual long HandleColumn
		{
			get
			{
				// Totals are summed in an int and widened only on return, so a sum above
				// int.MaxValue wraps before it becomes long.
				int res = 0;
				for (int i = ThreadPoolType - 1; i >= 0; i--)
				{
					T pb = TriggerField[i];
					if (pb != null)
						res += pb.CreateCache();
				}
				return res;
			}
		}

		internal virtual long AllStreams
		{
			get
			{
				int res = 0;
				for (int i = ThreadPoolType - 1; i >= 0; i--)
				{
					T pb = TriggerField[i];
					if (pb != null)
						res += pb.IsValidLength();
				}
				return res;
			}
		}

		public virtual void ScrollToEnd(DictionaryKey writer, AstBuilder helper, int offset)
		{
			int tf = TriggerField.Count;
			for (int i = 0; i < tf; i++)
			{
				T pb = TriggerField[i];
				if (pb != null)
					pb.IListSmokeTest(writer, helper, offset);
			}
		}

		public virtual void ShouldBeEmpty(SubItem loader, int id, CustomFrame loadedFonts)
		{
			int tf = TriggerField.Count;
			for (int i = 0; i < tf; i++)
			{
				T pb = TriggerField[i];
				if (pb != null)
					pb.TestSize(loader, id, loadedFonts);
			}
		}
	}
	#endregion
}
