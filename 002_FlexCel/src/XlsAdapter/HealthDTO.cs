/*
 * Holds items of one kind in a list and tracks two flags: whether the list is sorted by IdlePool
 * and whether it has changed. Adding, inserting, replacing, sorting and removing set the changed
 * flag, and appending clears the sorted flag. ReadModule and FileModified pass row and column
 * changes to each item in list order.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A list of objects that are saved together in the stream.
	/// </summary>
	internal class HealthDTO<T> where T: MyBinaryWriter
	{
		protected List<T> Importer;
		/// <summary>
		/// Comparer for GetColorPoints; while it is null, List.Sort uses T's default ordering.
		/// </summary>
		protected IComparer<T> IdlePool;
		/// <summary>
		/// Sorted flag, set only by GetColorPoints and cleared by VisitDocument.
		/// </summary>
		protected bool Calendars;
		/// <summary>
		/// Changed flag; nothing in this class clears it.
		/// </summary>
		protected bool SourceType;

		internal HealthDTO()
		{
			Calendars = false;
			Importer = new List<T>();
		}

		internal void VisitDocument(T val)
		{
			Importer.Add(val);
			Calendars = false;
			SourceType = true;
		}

		internal void AddSameSign(int index, T val)
		{
			Importer.Insert(index, val);
			SourceType = true;
		}

		protected void RequestRestart(T value, int index)
		{
			Importer[index] = value;
			SourceType = true;
		}

		internal T this[int index]
		{
			get { return Importer[index]; }
			set { RequestRestart(value, index);}
		}

        internal int SomeStrings { get { return Importer.Count; } }

		internal void ReadModule(TXlsCellRange range, int insertRows, int deletecols, PersonRaw record, bool preFormulas)
		{
		    for (int i = 0; i < SomeStrings; i++)
		    {
                this[i].VaryByPolicies(range, insertRows, deletecols, record, preFormulas);               
            }
		}

        internal void FileModified(TXlsCellRange range, int insertRows, int deletecols, PersonRaw aDeps)
		{
            for (int i = 0; i < SomeStrings; i++)
            {
                this[i].IdsAre(range, insertRows, deletecols, aDeps);
            }
        }

		internal void GetColorPoints()
		{
			Importer.Sort(IdlePool);
			Calendars = true;
			SourceType = true;
		}

		internal void GetBufferSize(int index)
		{
			Importer.RemoveAt(index);
			SourceType = true;
		}

		/// <summary>
		/// Removing by value sets the changed flag when an item is removed, like removing by index.
		/// </summary>
		internal void ViewFactory(T obj)
		{
			// List.Remove takes out only the first equal item.
			if (Importer.Remove(obj)) SourceType = true;
		}

	}
	
}
