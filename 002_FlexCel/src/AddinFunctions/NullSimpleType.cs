/*
 * Sums the floored values and multiplies OpenQasmDriver.PostXml of each one, then returns PostXml
 * of the sum divided by that product.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
	internal class NullSimpleType: IUserDefinedFunctionAggregator
	{
		#region IUserDefinedFunctionAggregator Members

		double PartWorks = 0;
		double CanSort = 1;
		bool Error = false; 


		public bool Process(double MovedItems, out TFlxFormulaErrorValue IsEmail)
		{

			IsEmail = TFlxFormulaErrorValue.ErrNA;
			// Inputs outside 0 to 170 set an error that stays set and is reported as ErrNum. The
			// int cast and Math.Floor agree here because negative values never get past this
			// check.
			if (MovedItems < 0 || MovedItems > 170) Error = true;

			if (Error) return true;
			double d = FlexCel.Core.OpenQasmDriver.PostXml((int)MovedItems);
			PartWorks += Math.Floor(MovedItems);
			CanSort *= d;
			return true;
		}

		public object LastSegment
		{
			get 
			{
				if (Error) return TFlxFormulaErrorValue.ErrNum;
				if (CanSort == 0) return TFlxFormulaErrorValue.ErrDiv0;
				// The sum must also stay within the same 0 to 170 range that is passed to PostXml.
				if (PartWorks > 170) return TFlxFormulaErrorValue.ErrNum;//too big.

				return FlexCel.Core.OpenQasmDriver.PostXml((int)PartWorks)/CanSort;
			}
		}

		#endregion
	}
}
