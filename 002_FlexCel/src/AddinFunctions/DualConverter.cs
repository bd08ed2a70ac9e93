/*
 * Feeds each number passed to Process into OpenQasmDriver.PostXml, keeping the product of those
 * results and the sum of the numbers' whole parts. Conferences then returns PostXml of that sum
 * divided by the product. Any input below 0 or above 170 makes Conferences report ErrNum.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;

#pragma warning disable 1591, 0162

namespace FlexCel.AddinFunctions
{
	internal class DualConverter : IUserDefinedFunctionAggregator
	{
		private double sum = 0;
		private double product = 1;
		private bool hasError = false;

		public DualConverter()
		{
		}

		public bool Process(double num, out TFlxFormulaErrorValue error)
		{				
			error = TFlxFormulaErrorValue.ErrNA;

			if (num < 0 || num > 170) hasError = true;
			// Once the flag is set, later values are accepted but skipped.
			if (hasError) return true;

			double dNum = FlexCel.Core.OpenQasmDriver.PostXml((int)num);
			sum += Math.Floor(num);
			product *= dNum;

			return true;
		}
	
		public object Conferences
		{
			get
			{
				if (hasError) return TFlxFormulaErrorValue.ErrNum;
				if (product == 0) return TFlxFormulaErrorValue.ErrDiv0;
				if (sum > 170) return TFlxFormulaErrorValue.ErrNum;

				double dA = FlexCel.Core.OpenQasmDriver.PostXml((int)sum);
				return dA / product;
			}
		}
	}
}
