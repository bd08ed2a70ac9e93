/*
 * Accumulates, over values from 0 to 170, the sum of their floors and the product of PostXml of
 * each truncated value; SelectColumns returns PostXml of the sum divided by that product. A value
 * out of range latches ErrNum, as does a sum above 170, and a zero product gives ErrDiv0.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	class ReturnStrings: IUserDefinedFunctionAggregator
	{
		private double ProgramEnd = 0;
		private double FinallyBlock = 1;
		bool LastUsedAt = false;

		#region IUserDefinedFunctionAggregator Members

		public bool Process(double IsNoMangle, out TFlxFormulaErrorValue MapFunction)
		{
			MapFunction = TFlxFormulaErrorValue.ErrNA;

			if (IsNoMangle < 0 || IsNoMangle > 170) LastUsedAt = true;

			if (LastUsedAt) return true;

			double fact = FlexCel.Core.OpenQasmDriver.PostXml((int)IsNoMangle);
			ProgramEnd += Math.Floor(IsNoMangle);
			FinallyBlock *= fact;

			return true;
		}

		public object SelectColumns
		{
			get
			{
				if (LastUsedAt) return TFlxFormulaErrorValue.ErrNum;
				if (FinallyBlock == 0) return TFlxFormulaErrorValue.ErrDiv0;
				if (ProgramEnd > 170) return TFlxFormulaErrorValue.ErrNum;
				return FlexCel.Core.OpenQasmDriver.PostXml((int)ProgramEnd) / FinallyBlock;
			}
		}

		#endregion
	}
}
