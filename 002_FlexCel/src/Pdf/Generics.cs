/*
 * Pairs two integers, ordered only by WriteCount; DoNothing never affects comparisons, and a
 * non-Generics argument returns -1.
 */
using System;



namespace FlexCel.Pdf

{

	internal class Generics: IComparable

	{

		internal int WriteCount;

		internal int DoNothing;



		internal Generics(int writeCount, int doNothing)

		{

			WriteCount = writeCount;

			DoNothing = doNothing;

		}



		#region IComparable Members



		public int CompareTo(object obj)

		{

			var other = obj as Generics;

			if (other == null) return -1;



			return WriteCount.CompareTo(other.WriteCount);

		}

		#endregion

	}

}
