/*
 * Holds five unsigned values, and its ordering looks at SpinOutHigh alone.
 */
using System;



namespace FlexCel.Pdf

{

	internal class CsrfFixture: IComparable

	{

		internal uint DocumentsList;

		internal uint SpinOutHigh;

		internal uint DefaultHeight;

		internal uint CurrentName;

		internal uint MatchDocument;



		internal CsrfFixture(uint documentsList, uint spinOutHigh, uint pastLimit, uint renewalDate, uint declarators)

		{

			DocumentsList = documentsList;

			SpinOutHigh = spinOutHigh;

			DefaultHeight = pastLimit;

			CurrentName = renewalDate;

			MatchDocument = declarators;

		}



		#region IComparable Members



		/// <summary>
		/// Only SpinOutHigh decides the order, so entries that differ elsewhere compare equal; any
		/// non-CsrfFixture sorts as -1.
		/// </summary>
		public int CompareTo(object obj)

		{

			var other = obj as CsrfFixture;

			if (other == null) return -1;



			return SpinOutHigh.CompareTo(other.SpinOutHigh);

		}

		#endregion

	}



}
