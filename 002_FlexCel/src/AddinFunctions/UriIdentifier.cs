/*
 * Sums y times x raised to n + k·m over the values passed to Process, where k is each value's
 * 0-based position. For x=2, n=1, m=1 and values 3 and 4, that is 3·2 + 4·4 = 22.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;

#pragma warning disable 1591, 0162

namespace FlexCel.AddinFunctions
{
	internal class UriIdentifier : IUserDefinedFunctionAggregator
	{
		private double x;
		private double n;
		private double m;

		private double sum;
		private double count;
		
		public UriIdentifier(double x, double n, double m)
		{
			this.x = x;
			this.n = n;
			this.m = m;
		}

		public bool Process(double y, out TFlxFormulaErrorValue error)
		{
			error = TFlxFormulaErrorValue.ErrNA;

			double t = y * Math.Pow(x, n + count * m);
			// A NaN term adds nothing, but the position still advances for the next value.
			if (double.IsNaN(t)) t = 0;
			sum += t;
			count++;
			return true;
		}

		public object InKeyword
		{
			get
			{
				if (count == 0) return TFlxFormulaErrorValue.ErrNA;
				return sum;
			}
		}
	}
}
