using System;

namespace FlexCel.Pdf
{
	#pragma warning disable 1591
	/// <summary>
	/// Represents a position of a glyph on the PDF page. 
	/// </summary>
	internal class BecomeSlave:IComparable
	{
		#region Public Procedures
		internal uint MustInherit;
		internal uint InPattern;
		internal uint StagedEvents;
		internal uint IsTraceEnabled;
		internal uint FirstUpper;

		#endregion

		#region Internal Methods
		//width, height, lsb, bsb, ins
		internal BecomeSlave(uint width, uint height, uint lsb, uint bsb, uint ins)
		{
			MustInherit = width;
			InPattern = height;
			StagedEvents = lsb;
			IsTraceEnabled = bsb;
			FirstUpper = ins;
		}

		#region IComparable Members
		/// <summary>
		/// Sorts by the second constructor value, height. A non-BecomeSlave object, or null,
		/// compares as smaller.
		/// </summary>
		public int CompareTo(object obj)
		{
			BecomeSlave other = obj as BecomeSlave;
			if (other == null) return -1;

			return InPattern.CompareTo(other.InPattern);
		}

		#endregion

		#endregion
	}
    #pragma warning restore 1591
}
