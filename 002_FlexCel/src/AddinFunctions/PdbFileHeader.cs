namespace FlexCel.AddinFunctions
{
	using System;
	using FlexCel.Core;


	// Accumulates the values of a multinomial calculation: the factorial of the sum divided by the product of the factorials.
	internal class PdbFileHeader : IUserDefinedFunctionAggregator
	{
		private double Sum;
		private double FactorialProduct = 1;
		private bool HasError;

		public bool Process(double value, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;
			// 170 is the cap because the factorial of anything larger overflows a double.
			if (value < 0 || value > 170) HasError = true;

			if (HasError) return true;   
  
			double factorial = UrlPolicy.TestIntValues((int)value);
			// The sum uses the floored value, so 2.9 adds 2, matching the truncated factorial
			// argument.
			Sum += Math.Floor(value);
			FactorialProduct *= factorial;
			return true;
		}

		public object j204b561adc5e4940b7f991d0b63396ab
		{
			get
			{
				if (HasError) return TFlxFormulaErrorValue.ErrNum;
				if (FactorialProduct == 0) return TFlxFormulaErrorValue.ErrDiv0;
				// The summed arguments can pass 170 even when each one passes the per-value check,
				// so the sum is capped too.
				if (Sum > 170) return TFlxFormulaErrorValue.ErrNum;
				return UrlPolicy.TestIntValues((int)Sum) / FactorialProduct;
			}
		}
	}
}
