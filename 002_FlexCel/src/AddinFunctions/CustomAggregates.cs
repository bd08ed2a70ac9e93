/*
 * Two aggregators for user-defined functions. DarkenBlendOp folds each value into a running sum,
 * weighting it by a power that grows with its position. ValueListAggregator only collects the
 * values so the caller can read them back as an array. Both accept every value: Process always
 * returns true.
 */
using System.Collections.Generic;
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    /// <summary>
    /// Sums every value multiplied by a base raised to (offset + index * step).
    /// </summary>
    internal class DarkenBlendOp : IUserDefinedFunctionAggregator
    {
        /// <summary>
        /// Exponent settings fixed at construction; total and count accumulate across calls to
        /// Process, and count doubles as the index of the next value.
        /// </summary>
        double exponentBase;
        double exponentOffset;
        double exponentStep;
        double total;
        double count;
        public DarkenBlendOp(double aExponentBase, double aExponentOffset, double aExponentStep)
        {
            exponentBase = aExponentBase;
            exponentOffset = aExponentOffset;
            exponentStep = aExponentStep;
        }

        public bool Process(double value, out FlexCel.Core.TFlxFormulaErrorValue errorResult)
        {
            errorResult = FlexCel.Core.TFlxFormulaErrorValue.ErrNA;

            // Example: base 2, offset 0, step 1, values 3 then 5 gives 3*2^0 + 5*2^1 = 13.
            double newValue = value * Math.Pow(exponentBase, exponentOffset + count * exponentStep);
            // A NaN term adds nothing to the total but is still counted, so it shifts the exponent
            // of every later value.
            if (Double.IsNaN(newValue)) newValue = 0;

            total += newValue;
            count++;

            return true;
        }

        public object BytesSent
        {
            get
            {
                // With no values processed the result is the N/A error instead of a zero sum.
                if (count == 0) return FlexCel.Core.TFlxFormulaErrorValue.ErrNA;
                return total;
            }
        }
    }

    internal class ValueListAggregator : IUserDefinedFunctionAggregator
    {
        List<double> values;
        public ValueListAggregator()
        {
            values = new List<double>();
        }
        
        public bool Process(double value, out FlexCel.Core.TFlxFormulaErrorValue errorResult)
        {
            errorResult = TFlxFormulaErrorValue.ErrAreaAggregate;
            values.Add(value);
            return true;
        }

        internal double[] Reduce()
        {
            // Returns the values in the order they were processed; it is empty if Process was
            // never called.
            return values.ToArray();
        }
    }
}
