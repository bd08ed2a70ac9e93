/*
 * Aggregates values from 0 to 170, each cut to a whole number: it keeps the sum of the floored
 * values and the product of OpenQasmDriver.PostXml over each, and the result is PostXml of the sum
 * divided by that product. A value out of range, or a sum above 170, gives #NUM!, and a zero
 * product gives #DIV/0!.
 */
using System;
using FlexCel.Core;

using BindingFlags = System.Reflection.BindingFlags;
using System.Xml.Serialization;

namespace FlexCel.AddinFunctions
{
	internal class MvxParser: IUserDefinedFunctionAggregator 
	{ 
		private double sum = 0; 
		private bool Neg171 = false; 
       
		#region IUserDefinedFunctionAggregator Members 
       
		private double cachedExp = 1; 
       
		public bool Process(double value, out TFlxFormulaErrorValue FormulaErrorValue) 
		{ 
			FormulaErrorValue = TFlxFormulaErrorValue.ErrNA; 
           
			if (value < 0 || value > 170) Neg171 = true; 
			if (Neg171) return true;

			double ev = FlexCel.Core.OpenQasmDriver.PostXml((int)value);

			sum += Math.Floor(value); 
			cachedExp *= ev;

			return true; 
		} 

        public object MaxPageSize 
		{ 
			get 
			{ 
				if (Neg171)	return TFlxFormulaErrorValue.ErrNum; 

				if (cachedExp == 0) return TFlxFormulaErrorValue.ErrDiv0;

				if (sum > 170) return TFlxFormulaErrorValue.ErrNum;

				return FlexCel.Core.OpenQasmDriver.PostXml((int)sum) / cachedExp; 
			} 
		} 
		#endregion 
	} 
}
