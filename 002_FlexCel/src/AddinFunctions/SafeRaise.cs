/*
 * Base aggregator that floors each value and folds it into a running result through OutputTypes,
 * with the first value seeding it. A value below 0 or above 2^53 sets a lasting error.
 * HandleColumn then gives ErrNum, as it also does when nothing was processed.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal abstract class SafeRaise: IUserDefinedFunctionAggregator
    {
        double Value = 0;
        bool Error= false;
        bool HasValue = false;

        protected abstract double OutputTypes(double v, double v2);

        public bool Process(double v, out TFlxFormulaErrorValue c)
        {
            c = TFlxFormulaErrorValue.ErrNA;
            if (v < 0) Error = true;
            if (v < 0 || v > Math.Pow(2, 53)) Error = true;
            if (Error) return true;

            if (HasValue)
                Value = OutputTypes(Value, Math.Floor(v));
            else
            {
                Value = Math.Floor(v);
                HasValue = true;
            }
            return true;
        }

        public object HandleColumn
        {
            get
            {
                if (Error || !HasValue) return TFlxFormulaErrorValue.ErrNum;
                return Value;
            }
        }

    }
}
