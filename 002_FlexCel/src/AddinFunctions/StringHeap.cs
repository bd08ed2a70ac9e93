using System;
using FlexCel.Core;

using BindingFlags = System.Reflection.BindingFlags;
using System.Xml.Serialization;

namespace FlexCel.AddinFunctions
{
	internal class StringHeap: IUserDefinedFunctionAggregator
	{
			#region IUserDefinedFunctionAggregator Members

			double fK1 = 0;
			double fK2 = 0;
			double fH0 = 0;
			double sum = 0;

			double dN = 0;

			public StringHeap(double k1, double k2, double h0)
			{
				this.fK1 = k1;
				this.fK2 = k2;
				this.fH0 = h0;
			}

			public bool Process(double xi, out TFlxFormulaErrorValue FormulaErrorValue)
			{
				FormulaErrorValue = TFlxFormulaErrorValue.ErrNA;

				//ƒk1^(h0+dN*k2) where dN is the number of data that has been added to the array.
				double v = xi * Math.Pow(fK1, fH0 + dN * fK2);
				// A NaN term, such as from a negative base with a fractional power, counts as 0 so
				// it does not spoil the sum.
				if (double.IsNaN(v)) v = 0;

				sum += v;

				dN++;
				return true;
			}

			/// <summary>
			/// Result of the function.
			/// </summary>
			public object CaseToken
			{
				get 
				{
					// With no values there is no series, so #N/A is returned and not 0.
					if (dN == 0) return TFlxFormulaErrorValue.ErrNA;
                 
					return sum;
				}
			}
			#endregion
	}
}
