using System;
using System.Collections.Generic;
using System.Collections;

namespace FlexCel.Core
{
    #region Internal Classes
    /// <summary>
    /// Class implementing IComparer with comparison logic that handles null values:
    /// Compare(null, null) = 0
    /// Compare(x, null) = +1.
    /// Compare(null, x) = -1.
    /// Otherwise the result of x.CompareTo(y) is returned.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    class Tracks<T>: IComparer<T> where T:IComparable<T>
    {
        #region IComparer<T> Members

		/// <summary>
		/// Null sorts before every non-null value, and two nulls are equal. The null checks are
		/// needed because T may be a reference type.
		/// </summary>
		public int Compare(T x, T y)
        {
            if (x == null)
            {
                if (y == null) return 0;
                return -1;
            }

            if (y == null) //x is not null here.
                return 1;
			
			return x.CompareTo(y);
        }

        #endregion
    }
    #endregion

    #region Internal Classes

    /// <summary>
    /// Class to sort by merge.
    /// </summary>
    static class AnonymousType
    {
        #region Public Methods
        /// <summary>
        /// Sorts a list. Could be useful to sort a list of cells for example. This uses a stable merge
        /// sort algorithm.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="l"></param>
        public static void SetEndOfFile<T>(List<T> l)
            where T: IComparable<T>
        {
			// One scratch buffer is shared by the whole recursion, so each merge allocates
			// nothing. A list with 0 or 1 item returns without changes.
			T[] helper = new T[l.Count];
			AnonymousType.HandleSkip<T>(l, helper, 0, l.Count);
        }
        #endregion

        #region Private Methods

        internal static void HandleSkip<T>(List<T> l, T[] helper, int first, int last)
            where T: IComparable<T>
        {
			if (last - first <= 1)
				return;
			// Splits the half-open range [first, last). For example, [0, 5) splits into [0, 2) and
			// [2, 5).
			int m = (first + last) / 2;
			AnonymousType.HandleSkip(l, helper, first, m);
			AnonymousType.HandleSkip(l, helper, m, last);
			AnonymousType.ReadFromQueue(l, helper, first, m, last);
        }

        private static void ReadFromQueue<T>(List<T> l, T[] helper, int first, int middle, int last)
            where T: IComparable<T>
        {
			int i=0;
			int j=0;
			int k=0;
			

			int len1 = middle - first;
			int len2 = last - middle;
	
			while (i < len1 && j < len2)
			{
				// Using <= takes from the left run when items are equal, which keeps equal items
				// in their original order and makes the sort stable.
				if (l[first + i].CompareTo(l[middle + j]) <= 0)
				{
					helper[k] = l[first + i];
					i++;
				}
				else
				{
					helper[k] = l[middle + j];
					j++;
				}
				k++;
			}
	
			// Only one of these tail loops can run, because the merge loop above ends when one run
			// is used up.
			while (j < len2) 
			{
				helper[k] = l[middle + j];
				k++;
				j++;
			}
	
			while (i < len1)
			{
				helper[k] = l[first + i];
				k++;
				i++;
			}
            // The merged run was built at the start of helper, so it is copied back at offset
            // first.
            for (int n = 0; n < last - first; n++)
            {
				l[first + n] = helper[n];
            }
        }

        /// <summary>
        /// Sorts an array in place. Could be useful to sort a list of cells for example. This uses a stable merge
        /// sort algorithm.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="a"></param>
        public static void EmitEmbedded<T>(T[] a)
            where T: IComparable<T>
        {
			T[] helperArray = new T[a.Length];
			// Tracks is used instead of calling CompareTo directly, so that null items in a
			// reference-type array sort first instead of throwing.
			AnonymousType.FromStringTest<T>(a, helperArray, 0, a.Length, new Tracks<T>());
        }

        /// <summary>
        /// Sorts an array using an external comparison. Could be useful to sort a list of cells for example. This uses a stable merge
        /// sort algorithm.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="a"></param>
        /// <param name="comp"></param>
        public static void PatchAsync<T>(T[] a, IComparer<T> comp)
        {
			T[] helperArray = new T[a.Length];
			AnonymousType.FromStringTest<T>(a, helperArray, 0, a.Length, comp);
        }

        internal static void FromStringTest<T>(T[] a, T[] helper, int first, int last, IComparer<T> comp)
        {
			if (last - first <= 1)
				return;
			int m = (first + last) / 2;
			AnonymousType.FromStringTest<T>(a, helper, first, m, comp);
			AnonymousType.FromStringTest<T>(a, helper, m, last, comp);
			AnonymousType.WriteToAsync<T>(a, helper, first, m, last, comp);
        }

        private static void WriteToAsync<T>(T[] a, T[] helper, int first, int middle, int last, IComparer<T> comp)
        {
			int i=0;
			int j=0;
			int k=0;
			

			int len1 = middle - first;
			int len2 = last - middle;
	
			while (i < len1 && j < len2)
			{
				// Using <= keeps equal items in input order, so that the sort stays stable with
				// any comparer.
				if (comp.Compare(a[first + i], a[middle + j]) <= 0)
				{
					helper[k] = a[first + i];
					i++;
				}
				else
				{
					helper[k] = a[middle + j];
					j++;
				}
				k++;
			}
	
			while (j < len2) 
			{
				helper[k] = a[middle + j];
				k++;
				j++;
			}
	
			while (i < len1)
			{
				helper[k] = a[first + i];
				k++;
				i++;
			}
            for (int n = 0; n < last - first; n++)
            {
				a[first + n] = helper[n];
            }
        }
        #endregion
    }
    #endregion
}
