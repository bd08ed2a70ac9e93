/*
 * Adds Val * Base^(Rate + k*Pmt) for the k-th processed value, counting from zero. For example,
 * with Base 2, Rate 1, Pmt 1 and values 1 and 1, the result is 2 + 4 = 6.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Implements the sum of a power series.
	/// </summary>
	internal class SeriesSumAggregator: IUserDefinedFunctionAggregator
	{
		double Base;
		double Rate;
		double Pmt;
		double Processed = 0;
		double Pv = 0;


		public SeriesSumAggregator(double Base, double Rate, double Pmt)
		{
			this.Base = Base;
			this.Rate = Rate;
			this.Pmt = Pmt;
		}

		#region IUserDefinedFunctionAggregator Members

		public bool Process(double Val, out TFlxFormulaErrorValue ErrorValue)
		{
			ErrorValue = TFlxFormulaErrorValue.ErrNA;

			double d = Val * Math.Pow(Base, Rate + Processed * Pmt);
			// A NaN term counts as zero but still advances the exponent.
			if (double.IsNaN(d)) d = 0;
			Pv += d;
			Processed++;
			return true;
		}

		public object Result
		{
			get
			{
				// #N/A when no value was processed.
				if (Processed == 0) return TFlxFormulaErrorValue.ErrNA;
				return Pv;
			}
		}
		#endregion
	}
}
