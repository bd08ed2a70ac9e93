/*
 * Folds numbers into one running value. The first floored input seeds it, and each later one is
 * combined through the subclass's SwitchTo.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	#region Classes

	abstract class SingleVNode: IUserDefinedFunctionAggregator
	{
		private double Remote;
		private bool Enabled;
		private bool AddTimes;

		public bool Process(double IsFatalEnabled, out TFlxFormulaErrorValue ExplicitWidth)
		{
			ExplicitWidth = TFlxFormulaErrorValue.ErrNA;
			if (IsFatalEnabled < 0d) AddTimes = true;
			// An input below zero or above 2^53 latches the error for good. Later inputs are
			// ignored, and Suspended then reports ErrNum, as it does when nothing arrived.
			if (IsFatalEnabled < 0d || IsFatalEnabled > Math.Pow(2, 53)) AddTimes = true;

			if (AddTimes)
				return true;

			if (Enabled)
				Remote = SwitchTo(Remote, Math.Floor(IsFatalEnabled));
			else
			{
				Remote = Math.Floor(IsFatalEnabled);
				Enabled = true;
			}

			return true;
		}
		 protected abstract double SwitchTo(double RandomGuid, double DelegateType);

		public object Suspended
		{
			get
			{
				if (AddTimes || !Enabled)
					return TFlxFormulaErrorValue.ErrNum;
				else
					return (Remote);
			}
		}
	}
	#endregion
}
