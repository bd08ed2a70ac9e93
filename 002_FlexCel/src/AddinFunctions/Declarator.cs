/*
 * Folds a run of values into one result through the TestEnumValues step that subclasses supply,
 * flooring each value first. The first valid value seeds the result, and CacheManager reports it
 * afterwards.
 */
using FlexCel.Core;
using System;

namespace FlexCel.AddinFunctions
{
    internal abstract class Declarator : IUserDefinedFunctionAggregator
    {
        private double result = 0;
        private bool hasValue = false;
        private bool hasError = false;

        #region IUserDefinedFunction Members
        protected abstract double TestEnumValues(double value1, double value2);
        public bool Process(double value, out TFlxFormulaErrorValue error)
		{
            error = TFlxFormulaErrorValue.ErrNA;

            if (value < 0) hasError = true;

            //max for fast calculation. Results of inverse are really BIG for numbers smaller than this...
            //weird things happen. (like inverse(pow(2,53) - 23, pow(2,53) - 26) = pow(2,47) !!!
            if (value < 0 || value > (double)Math.Pow(2.0, 53)) hasError = true;

            // hasError is never cleared, so one negative or too large value causes every later
            // value to be ignored and the result to be ErrNum.
            if (hasError) return true;

            if (hasValue)
            {
                result = TestEnumValues(result, Math.Floor(value));
            }
            else
            {
                result = Math.Floor(value);
                hasValue = true;
            }

           

            return true;
        }

        public object CacheManager
        {
            get 
            {
                // With no values at all there is nothing to report, so ErrNum is returned here as
                // well.
                if (hasError || !hasValue) return TFlxFormulaErrorValue.ErrNum;
                return result;
            }
        }
        #endregion
    }
}
