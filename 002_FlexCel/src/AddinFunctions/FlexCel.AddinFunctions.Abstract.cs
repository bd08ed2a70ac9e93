using System;
using System.Collections.Generic;
using System.Diagnostics;

using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.AddinFunctions
{
	#region NpvQuarterlyAggregator
	/// <summary>
	/// Aggregator that adds every value multiplied by a factor raised to an exponent.
	/// The exponent starts at a given value and grows by a fixed step for each value processed.
	/// If no value was processed, the result is #N/A.
	/// </summary>
	internal class NpvQuarterlyAggregator: IUserDefinedFunctionAggregator
    {
        private readonly double factor;
        private readonly double firstExponent;
        private readonly double exponentStep;

        private double sum;
        private double count;

        public NpvQuarterlyAggregator(double factor, double firstExponent, double exponentStep)
        {
            this.factor = factor;
            this.firstExponent = firstExponent;
            this.exponentStep = exponentStep;
        }

        public bool Process(double value, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrNA;
            // The exponent is firstExponent plus count steps, so with firstExponent 1 and step
            // 0.25 the third value (count 2) is multiplied by factor^1.5.
            double tmpValue = value * Math.Pow(this.factor, this.firstExponent + count * this.exponentStep);
            // A NaN term is counted as zero so one bad value cannot turn the whole sum into NaN;
            // it still advances count and the exponent.
            if (double.IsNaN(tmpValue)) tmpValue = 0;

            this.sum += tmpValue;
            count++;
            return true;
        }

        public object Result
        {
            get
            {
                // #N/A only when nothing was processed; values that all became zero still return
                // 0.
                if (count == 0) return TFlxFormulaErrorValue.ErrNA;
                return sum;
            }
        }
	}
	#endregion
	#region MedianAggregator

	/// <summary>
	/// Aggregator used to calculate a median.
	/// 
	/// The median can only be calculated once all numbers are known, so all numbers are collected in "Process"
	/// and returned at the end by "GetValues".
	/// </summary>
	internal class MedianAggregator: IUserDefinedFunctionAggregator
    {
        private readonly List<double> values;

        public MedianAggregator()
        {
            this.values = new List<double>();
        }

        public bool Process(double value, out TFlxFormulaErrorValue error)
        {
            // Process always accepts the value, so this error is never reported.
            error = TFlxFormulaErrorValue.ErrInvalidCode;
            this.values.Add(value);
            return true;
        }

        internal double[] GetValues()
        {
            // Returns a copy in arrival order; the values are not sorted here.
            return this.values.ToArray();
        }
	}
	#endregion
}
