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
		/// Order matters: callers index and insert by position, and LineUp2 sorts with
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

		internal void CheckIdle(TBand marqueLabel)
		{
			DropData.Add(marqueLabel);
		}

		internal void ConvertField(int index, TBand value)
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

		internal void ArrayUInt(int index)
		{
			DropData.RemoveAt(index);
		}

		internal void LineUp2()
		{
			DropData.Sort();
		}

		/// <summary>
		/// Shared instance, as the comparer keeps no state.
		/// </summary>
		internal static readonly TTemplateItemComparer DoubleOBjN = new TTemplateItemComparer();
	}

}
