/*
 * Sums the series c_i * x^(n + i*m), where i counts processed coefficients from 0. With x=2, n=1,
 * m=1 and coefficients 3 and 4, the total is 6 + 16 = 22.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal class Organization : IUserDefinedFunctionAggregator
	{
		double x;
		double n;
		double m;
		double sum;
		double count;

		public Organization(double aX, double aN, double aM)
		{
			x = aX;
			n = aN;
			m = aM;
		}

		#region IUserDefinedFunctionAggregator Members

		public bool Process(double coefficient, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;
			double v = coefficient * Math.Pow(x, n + count * m);
			// A NaN term adds 0 but still advances the exponent.
			if (double.IsNaN(v)) v = 0;
			sum += v;
			count++;
			return true;
		}

		public object CopiedFiles
		{
			get 
			{
				if (count == 0) return TFlxFormulaErrorValue.ErrNA;
				return sum;
			}
		}
		#endregion
	}
}
