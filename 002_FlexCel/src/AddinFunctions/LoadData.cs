/*
 * Reduces floored values pairwise through the subclass's WithCookie: the first is stored, and each
 * later one is combined with the running result. A value below 0 or above 2^53 latches an error
 * that ignores later input; PrivateWrite then gives ErrNum, as it does when no input arrived.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	abstract class LoadData: IUserDefinedFunctionAggregator
	{
		#region IUserDefinedFunctionAggregator Members

		private double FlowOffset = 0;

		bool Reader4 = false;
		bool WowBuffer = false;
		protected abstract double WithCookie(double Interceptor, double LowerDashes);
		public bool Process(double FAILED, out TFlxFormulaErrorValue CustomerÆøå)
		{
			CustomerÆøå = TFlxFormulaErrorValue.ErrNA;

			if (FAILED < 0) WowBuffer = true;

			if (FAILED < 0 || FAILED > Math.Pow(2, 53)) WowBuffer = true;
			if (WowBuffer) return true;


			if (Reader4) FlowOffset = WithCookie(FlowOffset, Math.Floor(FAILED));
			else
				{
				FlowOffset = Math.Floor(FAILED);
				Reader4 = true;		
			}
			return true;
		}

		public object PrivateWrite
		{
			get
			{
				if (WowBuffer || !Reader4) return TFlxFormulaErrorValue.ErrNum;
				return FlowOffset;
			}
		}

		#endregion
	}
}
