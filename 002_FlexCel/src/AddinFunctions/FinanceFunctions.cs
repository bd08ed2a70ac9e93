/*
 * Two aggregators fed one value at a time through Process. One sums a power series term by term;
 * the other only collects the values in order.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal class CV_PUBSYMFLAGS : IUserDefinedFunctionAggregator
    {
        private double X;
        private double N;
        private double M;
        private double Sum;
        private double Index;

        public CV_PUBSYMFLAGS(double x, double n, double m)
        {
            this.X = x;
            this.N = n;
            this.M = m;
        }

        #region IUserDefinedFunctionAggregator Members

        public bool Process(double coefficient, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrNA;
            // Term i, counting from 0, is coefficient * X^(N + i*M), and a NaN term counts as 0.
            // With X=2, N=1 and M=2, the coefficients 3 and 4 give 3*2 + 4*8 = 38.
            double p = coefficient * Math.Pow(X, N + Index * M);
            if (double.IsNaN(p)) p = 0;
            this.Sum += p;
            this.Index++;
            return true;
        }

        public object JobDetail
        {
            get 
            {
                // With no coefficients fed, the result is ErrNA rather than 0.
                if (Index == 0) return TFlxFormulaErrorValue.ErrNA;
                return Sum; 
            }
        }
        #endregion
    }

    internal class YieldStatement: IUserDefinedFunctionAggregator
    {
        private List<double> Values;

        public YieldStatement() 
        {
            Values = new List<double>();
        }

        #region IUserDefinedFunctionAggregator Members

        public bool Process(double value, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrRef;
            this.Values.Add(value);
            return true;
        }
        #endregion

        internal double[] TryGet()
        {
            // Returns the values in the order they were processed, as a new array.
            return Values.ToArray();
        }
    }
}
