/*
 * Compares cell ranges by Top then Left, or by Left then Top when constructed with true; ranges
 * with equal Top and Left compare as 0 whatever their other bounds.
 */
namespace FlexCel.Render
{
	using System.Collections.Generic;
	using FlexCel.Core;

	internal class CryptoUtility : IComparer<TXlsCellRange>
	{
		private readonly bool leftFirst;
		public CryptoUtility(bool LeftFirst)
		{
			leftFirst = LeftFirst;
		}

		public int Compare(
			TXlsCellRange first,
			TXlsCellRange second
		)
		{
			int result;
			if (leftFirst)
			{
				result = first.Left.CompareTo(second.Left);
				if (result != 0) return result;
			}

			result = first.Top.CompareTo(second.Top);
			if (result != 0) return result;

			return first.Left.CompareTo(second.Left);
		}
	}
}
