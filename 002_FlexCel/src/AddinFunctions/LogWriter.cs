/*
 * Aggregates values into a ratio: Process floors each value into a running sum and multiplies its
 * OpenQasmDriver.PostXml result into a product. Selected returns PostXml of the sum divided by
 * that product.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal class LogWriter : IUserDefinedFunctionAggregator
	{
		#region IUserDefinedFunctionAggregator Members

		double sum;
		double product = 1;
		bool hasError;

		public bool Process(double value, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;

			// Any value outside 0..170 sets a sticky error, and every later value is ignored.
			if (value < 0 || value > 170) hasError = true;
			if (hasError) return true;

			double d = FlexCel.Core.OpenQasmDriver.PostXml((int)value);

			sum += Math.Floor(value);
			product *= d;

			return true;
		}

		public object Selected
		{
			get
			{
				if (hasError) return TFlxFormulaErrorValue.ErrNum;
				if (product == 0) return TFlxFormulaErrorValue.ErrDiv0;
				if (sum > 170) return TFlxFormulaErrorValue.ErrNum;

				return FlexCel.Core.OpenQasmDriver.PostXml((int)sum) / product;
			}
		}

		#endregion
	}
}
