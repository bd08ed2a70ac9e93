using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The protected ranges of a sheet (ranges users may edit with their own password while the sheet is
	/// protected), in the order they were added, as the xls and xlsx readers add them and the writers write
	/// them.
	/// </summary>
	internal class TProtectedRangeList
	{
		private readonly List<TProtectedRange> Ranges = new List<TProtectedRange>();

		/// <summary>
		/// The number of protected ranges.
		/// </summary>
		internal int ae5403e1b681f40cfad89c4849d6c1188
		{
			get { return Ranges.Count; }
		}

		/// <summary>
		/// Protected range index (0 based).
		/// </summary>
		internal TProtectedRange this[int index]
		{
			get { return Ranges[index]; }
		}

		/// <summary>
		/// Adds a protected range as the xls reader reads it from its record.
		/// </summary>
		internal void GetSizes(TProtectedRange range)
		{
			Ranges.Add(range);
		}

		/// <summary>
		/// Adds a protected range as the xlsx reader reads it.
		/// </summary>
		internal void GetCallback(TProtectedRange range)
		{
			Ranges.Add(range);
		}

		/// <summary>
		/// Removes every protected range.
		/// </summary>
		internal void GetSerializer()
		{
			Ranges.Clear();
		}

		/// <summary>
		/// A copy of the list with a copy of each range, for a copied sheet.
		/// </summary>
		internal TProtectedRangeList SerializeList()
		{
			TProtectedRangeList result = new TProtectedRangeList();
			for (int i = 0; i < Ranges.Count; i++)
			{
				result.Ranges.Add(Ranges[i] == null ? null : Ranges[i].Clone());
			}
			return result;
		}
	}
}
