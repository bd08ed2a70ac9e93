using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// A tree where we can look for other objects.
	/// </summary>
	internal abstract class FooLayout: TRecordListBase<TBaseRecord>
	{
		/// <summary>
		/// Creates an empty tree of the same kind for the given events holder.
		/// </summary>
		internal abstract FooLayout GetRVA(TypeManager allocator);

		/// <summary>
		/// Return the last instance of type T found in the list that this recordata belongs to, or default(T) if not found.
		/// </summary>
		/// <typeparam name="T">Type of the node we are trying to look for</typeparam>
		/// <param name="br">The Object found.</param>
		/// <returns>True if found, false otherwise</returns>
		internal bool ReadMethodBody<T>(out T br) where T:TChartRecord
		{
			// The search runs from the end, so when several records match, the last one wins.
			for (int i = h3afd4e0c73584368a0ef42f3ce351f21 - 1; i >= 0; i--)
			{
				br = this[i] as T;
				if (br != null)
					return true;
			}

			br = default(T);
			return false;
		}

		/// <summary>
		/// Looks in the list for an object and returns its index, or -1 if not found.
		/// </summary>
		/// <typeparam name="T">Type of the object we are trying to look for</typeparam>
		/// <returns>The index of the object in the list where this RecordData belongs to or -1 if not found.</returns>
		internal int ShortAndInt<T>() where T:TChartRecord
		{
			// The search runs backwards, like ReadMethodBody, so this returns the index of the
			// last match.
			for (int i = h3afd4e0c73584368a0ef42f3ce351f21 - 1; i >= 0; i--)
			{
				if (this[i] as T != null)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Returns all nodes of the specified type in this FooLayout.
		/// </summary>
		/// <returns>A list with all the nodes of the specified type.</returns>
		internal List<T> ToStreamHead<T>() where T:TChartRecord
		{
			List<T> ret = new List<T>();
			// Unlike the searches above, this loop runs forward, so the result keeps the order of
			// the list.
			for (int i = 0; i < h3afd4e0c73584368a0ef42f3ce351f21; i++)
			{
				T item = this[i] as T;
				if (item != null)
					ret.Add(item);
			}

			return ret;
		}


		/// @exclude
		protected FooLayout(): base()
		{}


	}
}
