/*
 * Folds a stream of numbers into one result: each value is floored, the first becomes the running
 * result, and each later one is merged into it by the subclass's Rebuild. A negative value or one
 * above 2^53 marks the whole set invalid, so the result reads #NUM!, as it also does when nothing
 * was processed.
 */
using System;
using FlexCel.Core;

using BindingFlags = System.Reflection.BindingFlags;
using System.Xml.Serialization;

namespace FlexCel.AddinFunctions
{
	internal abstract class CecilLoader: IUserDefinedFunctionAggregator
	{
			#region IUserDefinedFunctionAggregator Members

			private double finalValue;
			private bool First = true;
			private bool Neg1022 = false;

			public bool Process(double value, out TFlxFormulaErrorValue FormulaErrorValue)
			{
				FormulaErrorValue = TFlxFormulaErrorValue.ErrNA;

				if (value < 0) Neg1022 = true;

				if ((value < 0) || (value > Math.Pow(2, 53))) Neg1022 = true;
				if (Neg1022) return true;

				if (First)
				{
					finalValue = Math.Floor(value);

					First = false;
				}
				else
					finalValue = Rebuild(finalValue, Math.Floor(value));

				return true;
			}

			protected abstract double Rebuild(double value1, double value2);


			public object Int32Property
			{
				get 
				{
					if (Neg1022 || First)
					{
						return TFlxFormulaErrorValue.ErrNum;
					}

					return finalValue;
				}
			}
			#endregion
		}
}
