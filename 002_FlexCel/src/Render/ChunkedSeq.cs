namespace FlexCel.Render
{
	using System;
	using FlexCel.Core;

	/// <summary>
	/// A struct to hold a position in the data and the category.
	/// </summary>
	internal struct ChunkedSeq: IComparable
	{
		internal int TableTriggers;
		internal double Eclass;

		internal ChunkedSeq(int Symbols, double CustomState)
		{
			TableTriggers = Symbols;
			Eclass = CustomState;
		}

		/// <summary>
		/// Ordering uses only Eclass; two items with equal values compare equal whatever their
		/// TableTriggers.
		/// </summary>
		public int CompareTo(object GivenName)
		{
			return Eclass.CompareTo(((ChunkedSeq)GivenName).Eclass);
		}
	}
}
