/*
 * Accumulates the sum of the inputs and the product of OpenQasmDriver.PostXml applied to each
 * input, then returns PostXml(sum) divided by that product. Inputs must stay in 0..170, and so
 * must their sum.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal class PlainStylizer : IUserDefinedFunctionAggregator
    {
        private double sumIndices;
        private double product = 1;
        private bool overflow;

        #region IUserDefinedFunctionAggregator Members

        public bool Process(double x, out TFlxFormulaErrorValue errorValue)
        {
            errorValue = TFlxFormulaErrorValue.ErrNA;

            // An input outside 0..170 sets a sticky flag; all later inputs are ignored and Value
            // gives ErrNum.
            if (x < 0 || x > 170) overflow = true;
            if (overflow) return true;

            // The cast to int truncates, which equals Math.Floor for the non-negative values
            // allowed here.
            double val = FlexCel.Core.OpenQasmDriver.PostXml((int)x);

            sumIndices += Math.Floor(x);
            product *= val;

            return true;
        }

        public object Value
        {
            get
            {
                if (overflow) return TFlxFormulaErrorValue.ErrNum;
                // A zero product would make the division undefined, so ErrDiv0 is returned
                // instead.
                if (product == 0) return TFlxFormulaErrorValue.ErrDiv0;
                // Each input may be within range while their total is not, for example 100 and 80
                // giving 180.
                if (sumIndices > 170) return TFlxFormulaErrorValue.ErrNum;
                return FlexCel.Core.OpenQasmDriver.PostXml((int)sumIndices)/product;
            }
        }

        #endregion
    }
}
