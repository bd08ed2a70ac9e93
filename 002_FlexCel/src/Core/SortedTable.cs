using System;
using System.Collections.Generic;
#pragma warning disable 1591

namespace FlexCel.Core
{
    /// <summary>
    /// Virtually identical to Array.Sort, provided for devices that don't implement .NET CF 3.5
    /// 
    /// This has to be fast, so it will sort arrays, since lists are much slower to index.
    /// However, there is a special treatment for lists to avoid having to convert them.
    /// </summary>
    internal static class SortedTable
    {
        /// <summary>
        /// Stable merge sort in place on a List; items that compare equal keep their order. Sorting
        /// an empty list does nothing.
        /// </summary>
        public static void RShiftSByte<T>(List<T> a) where T : IComparable<T>
        {
            T[] aux = new T[a.Count];
            ToInputAsync<T>(a, aux, 0, a.Count);
        }

        //l is inclusive, r is exclusive
        internal static void ToInputAsync<T>(List<T> a, T[] aux, int l, int r) where T : IComparable<T>
        {
            if (r - l <= 1) return;

            // The midpoint of l and r: for l=0 and r=5, m=2, so the halves are [0,2) and [2,5).
            int m = (l + r) / 2;

            // Recursively sort halves of a into ax
            ToInputAsync<T>(a, aux, l, m);
            ToInputAsync<T>(a, aux, m, r);

            // Merge sorted halves into a
            ShowAsHex<T>(a, aux, l, m, r);
        }

        /// <summary>
        /// Merges a[l,m) and a[m,r) through aux[0..r-l) and copies the result back. Using &lt;=
        /// takes the left item on ties, which keeps the sort stable.
        /// </summary>
        private static void ShowAsHex<T>(List<T> a, T[] aux, int l, int m, int r) where T : IComparable<T>
        {
			int i,j;
			int k=i=j=0;
			int e=m-l;
			int g=r-m;
			while ((i<e)&&(j<g))
			{
                if (a[l + i].CompareTo(a[m + j]) <= 0)
				{
					aux[k]=a[l+i];
					i++;
				}
				else
				{
                    aux[k] = a[m + j];
					j++;
				}
				k++;
			}
			while (j<g) 
			{
                aux[k] = a[m + j];
				k++;
				j++;
			}
            // Only one of the two tail loops can still have items left after the main loop.
            for (; i < e; i++)
			{
				aux[k]=a[l+i];
				k++;
			}
			for (int idx = 0; idx < r - l; idx++) a[l + idx] = aux[idx];
		}
#pragma warning restore 1591

        /// <summary>
        /// Sorts with BinderHelper so null elements go first instead of throwing.
        /// </summary>
        public static void OnEndWrite<T>(T[] a) where T : IComparable<T>
        {
            T[] aux = new T[a.Length];
            CreateTypeList<T>(a, aux, 0, a.Length, new BinderHelper<T>());
        }

        public static void GetLong<T>(T[] a, IComparer<T> comparer)
        {
            T[] aux = new T[a.Length];
            CreateTypeList<T>(a, aux, 0, a.Length, comparer);
        }


        /// <summary>
        /// Same merge sort as ToInputAsync, but for arrays with an explicit comparer; aux must be
        /// at least r-l long.
        /// </summary>
        internal static void CreateTypeList<T>(T[] a, T[] aux, int l, int r, IComparer<T> c)
        {
            if (r - l <= 1) return;

            int m = (l + r) / 2;

            // Recursively sort halves of a into ax
            CreateTypeList<T>(a, aux, l, m, c);
            CreateTypeList<T>(a, aux, m, r, c);

            // Merge sorted halves into a
            InvertCase<T>(a, aux, l, m, r, c);
        }

        private static void InvertCase<T>(T[] a, T[] aux, int l, int m, int r, IComparer<T> c)
        {
            int i, j;
            int k = i = j = 0;
            int e = m - l;
            int g = r - m;
            while ((i < e) && (j < g))
            {
                // <= keeps equal items in input order, so the sort stays stable.
                if (c.Compare(a[l + i], a[m + j]) <= 0)
                {
                    aux[k] = a[l + i];
                    i++;
                }
                else
                {
                    aux[k] = a[m + j];
                    j++;
                }
                k++;
            }
            while (j < g)
            {
                aux[k] = a[m + j];
                k++;
                j++;
            }
            for (; i < e; i++)
            {
                aux[k] = a[l + i];
                k++;
            }
            for (int idx = 0; idx < r - l; idx++) a[l + idx] = aux[idx];
        }
    }
}
