using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
	/// <summary>
	/// A list of assignments.
	/// </summary>
	internal class TBandList
	{
		/// <summary>
		/// Order matters: callers index and insert by position, and Sort orders them with
		/// TBand.CompareTo.
		/// </summary>
		protected List<TBand> DropData;

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		internal TBandList()
		{
			DropData = new List<TBand>();
		}

		internal void Add(TBand marqueLabel)
		{
			DropData.Add(marqueLabel);
		}

		internal void Insert(int index, TBand value)
		{
			DropData.Insert(index, value);
		}

		internal TBand this[int index]
		{
			get
			{
				return DropData[index];
			}
			set
			{
				DropData[index] = value;
			}
		}

		internal int Count
		{
			get
			{
				return DropData.Count;
			}
		}

		internal void RemoveAt(int index)
		{
			DropData.RemoveAt(index);
		}

		internal void Sort()
		{
			DropData.Sort();
		}

		/// <summary>
		/// Shared instance, as the comparer keeps no state.
		/// </summary>
		internal static readonly TTemplateItemComparer DoubleOBjN = new TTemplateItemComparer();
	}

}
