/*
 * Holds a small hour and fraction pair, a comparer that puts nulls first, and stable top-down
 * merge sorts for List<T> and arrays. Each sort allocates one scratch array the size of the input
 * and reuses it at every recursion level. Each merge fills the scratch array from index 0 and
 * copies it back before the next merge runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace FlexCel.Core
{
	internal struct CodeAssert
	{
		public int StartHour;
		public long Frac;
		
		public CodeAssert(int aHour, long aFrac)
		{
			StartHour = aHour;
			Frac = aFrac;
		}

	}
	/// <summary>
	/// Comparer for comparable values, with nulls sorted first.
	/// </summary>
	internal class ProxyBehavior<T> : System.Collections.Generic.IComparer<T> where T : IComparable<T>
	{
		/// <summary>
		/// For value types T, x and y are never null, so only CompareTo decides.
		/// </summary>
		public int Compare(T x, T y)
		{
			if (x == null)
			{
				return (y == null ? 0 : -1);
			}
			else
			{
				if (y == null) return 1;
			}
			return x.CompareTo(y);
		}
	}

	internal static class Supplier
	{
		#region MaxXMergeSort
		public static void WithGeolocator<T>(List<T> Values) where T : IComparable<T>
		{
			// The scratch array is shared by the whole recursion and must hold at least
			// Values.Count items.
			T[] Copy = new T[Values.Count];
			TestCleanup<T>(Values, Copy, 0, Values.Count);
		}

		//sort is inclusive on low, exclusive on high
		internal static void TestCleanup<T>(List<T> Values, T[] Copy, int low, int high) where T : IComparable<T>
		{
			if ((high - low) <= 1) return;
			// Example: low 0 and high 5 give middle 2, so [0, 2) and [2, 5) are sorted and then
			// merged.
			int middle = (low + high) / 2;
			TestCleanup<T>(Values, Copy, low, middle);
			TestCleanup<T>(Values, Copy, middle, high);
			ReadInput(Values, Copy, low, middle, high);
		}

		//merge the two halves of A to form a list that is twice as large
		private static void ReadInput<T>(List<T> Values, T[] Copy, int startIndex, int middleIndex, int endIndex) where T : IComparable<T>
		{
			int leftindex = 0;
			int rightindex = 0;
			int completeindex = 0;
			int l = middleIndex - startIndex;
			int r = endIndex - middleIndex;
			// On a tie, <= takes the left element, which keeps equal items in their original
			// order.
			while (leftindex < l && rightindex < r)
				if (Values[startIndex + leftindex].CompareTo(Values[middleIndex + rightindex]) <= 0)
					Copy[completeindex++] = Values[startIndex + leftindex++];
				else
					Copy[completeindex++] = Values[middleIndex + rightindex++];
			// At most one of these two tail loops copies anything, because the main loop stops
			// only when one side is used up.
			while (rightindex < r)
				Copy[completeindex++] = Values[middleIndex + rightindex++];
			while (leftindex < l)
				Copy[completeindex++] = Values[startIndex + leftindex++];

			CopyBack(Values, Copy, startIndex, endIndex);
		}

		/// <summary>
		/// Takes IList&lt;T&gt; so that both the List&lt;T&gt; merge and the array merge can share
		/// it.
		/// </summary>
		private static void CopyBack<T>(IList<T> Values, T[] Copy, int startIndex, int endIndex)
		{
			for (int i = 0; i < endIndex - startIndex; i++)
				Values[startIndex + i] = Copy[i];//copy back
		}



		#endregion

		#region MaxXMergeSortT[] IComparable
		public static void SetInModule<T>(T[] Values) where T : IComparable<T>
		{
			T[] Copy = new T[Values.Length];
			// ProxyBehavior is what lets null entries sort first in this array overload.
			AcceptsAny<T>(Values, Copy, 0, Values.Length, new ProxyBehavior<T>());
		}
		#endregion

		#region MaxXMergeSort T[] IComparer
		public static void TestYearChange<T>(T[] Values, IComparer<T> Comparer)
		{
			T[] Copy = new T[Values.Length];
			AcceptsAny<T>(Values, Copy, 0, Values.Length, Comparer);
		}

		//sort is inclusive on low, exclusive on high
		internal static void AcceptsAny<T>(T[] Values, T[] Copy, int low, int high, IComparer<T> Comparer)
		{
			// Same recursion as TestCleanup, but ordered by the given comparer instead of
			// CompareTo.
			if ((high - low) <= 1) return;
			int middle = (low + high) / 2;
			AcceptsAny<T>(Values, Copy, low, middle, Comparer);
			AcceptsAny<T>(Values, Copy, middle, high, Comparer);
			PercentEncode(Values, Copy, low, middle, high, Comparer);
		}

		//merge the two halves of A to form a list that is twice as large
		private static void PercentEncode<T>(T[] Values, T[] Copy, int startIndex, int middleIndex, int endIndex, IComparer<T> Comparer)
		{
			int leftindex = 0;
			int rightindex = 0;
			int completeindex = 0;
			int l = middleIndex - startIndex;
			int r = endIndex - middleIndex;
			while (leftindex < l && rightindex < r)
				if (Comparer.Compare(Values[startIndex + leftindex], Values[middleIndex + rightindex]) <= 0)
					Copy[completeindex++] = Values[startIndex + leftindex++];
				else
					Copy[completeindex++] = Values[middleIndex + rightindex++];
			while (rightindex < r)
				Copy[completeindex++] = Values[middleIndex + rightindex++];
			while (leftindex < l)
				Copy[completeindex++] = Values[startIndex + leftindex++];

			CopyBack(Values, Copy, startIndex, endIndex);
		}
		#endregion
	}
}
