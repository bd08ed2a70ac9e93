/*
 * Accumulates the floored sum of the values and the product of PostXml applied to each value.
 * TimeDelta then returns PostXml of the sum divided by that product.
 */
using FlexCel.Core;
using System;

namespace FlexCel.AddinFunctions
{
    internal class SearchScope : IUserDefinedFunctionAggregator
    {
        private double sum;
        private double denominator = 1;
        private bool hasError = false;

        #region IUserDefinedFunctionAggregator Members

        public bool Process(double value, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrNA;

            // Range errors are sticky. After any value outside 0 to 170, all later values are
            // skipped and TimeDelta gives ErrNum.
            if (value < 0 || value > 170) hasError = true; //n! will be huge...
            if (hasError) return true;

            double p = FlexCel.Core.OpenQasmDriver.PostXml((int)value);

            sum += Math.Floor(value);
            denominator *= p;


            return true;
        }

        public object TimeDelta
        {
            get 
            {
                if (hasError) return TFlxFormulaErrorValue.ErrNum;
                if (denominator == 0) return TFlxFormulaErrorValue.ErrDiv0;
                // The sum is checked separately because values that are each within range can
                // still add up to more than 170.
                if (sum > 170) return TFlxFormulaErrorValue.ErrNum; //n! will be huge...
                 return (double)FlexCel.Core.OpenQasmDriver.PostXml((int)sum)/(double)denominator;
            }
        }
        #endregion
    }
}
