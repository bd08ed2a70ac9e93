/*
 * Pairs two ints and orders by RetReg only; DataChunkBulk does not affect sorting, and null or
 * other types compare as -1.
 */
using System;

namespace FlexCel.Pdf
{
	internal class StepOutCommand : IComparable
	{
		internal int RetReg;
		internal int DataChunkBulk;

		internal StepOutCommand(int IsOther, int Iterators)
		{
			RetReg = IsOther;
			DataChunkBulk = Iterators;
		}
		#region IComparable Members

		public int CompareTo(object LastExtent)
		{
			StepOutCommand sso = LastExtent as StepOutCommand;
			if (sso == null) return -1;
			return RetReg.CompareTo(sso.RetReg);
		}

		#endregion
	}
}
