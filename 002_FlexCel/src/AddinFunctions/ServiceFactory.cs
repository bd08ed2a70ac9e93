/*
 * Sums each input times fontSize raised to startingExponent plus its zero-based position times
 * yearlyRate. With P = 2, j = 1, i = 1 and inputs 3 and 4 this is 3 * 2^1 + 4 * 2^2 = 22.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal class ServiceFactory : IUserDefinedFunctionAggregator
    {
        private readonly double fontSize;
        private readonly double startingExponent;
        private readonly double yearlyRate;
        private double rentNow;
        private double timeElapsed;

        public ServiceFactory(double P, double j, double i)
        {
            fontSize = P;
            startingExponent = j;
            yearlyRate = i;
        }

        #region IUserDefinedFunctionAggregator Members

        public bool Process(double x, out TFlxFormulaErrorValue errorValue)
        {
            errorValue = TFlxFormulaErrorValue.ErrNA;
            double v = x * Math.Pow(fontSize, startingExponent + timeElapsed * yearlyRate);
            // A NaN term, for example from a negative base with a fractional exponent, adds zero
            // but still advances the position.
            if (double.IsNaN(v)) v = 0;

            rentNow += v;
            timeElapsed++;
            return true;
        }

        public object Value
        {
            get
            {
                // With no inputs there is no sum to report, so ErrNA is returned.
                if (timeElapsed == 0) return TFlxFormulaErrorValue.ErrNA;
                return rentNow;
            }
        }

        #endregion
    }
}
