/*
 * Sums a power series: the k-th value processed, counting from 0, is multiplied by x raised to n +
 * k*m, and NaN terms count as 0.
 */
using System;

using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal class ScriptState : IUserDefinedFunctionAggregator
    {
        private double x;
        private double n;
        private double m;
        private double Sum;
        private double Count;
        public ScriptState(double x, double n, double m)
        {
            this.x = x;
            this.n = n;
            this.m = m;
        }

        public bool Process(double X, out TFlxFormulaErrorValue errorValue)
        {
            errorValue = TFlxFormulaErrorValue.ErrNA;
           
			double t = X *  Math.Pow(x, n + this.Count *  this.m);
			if (Double.IsNaN(t)) t = 0;
            this.Sum += t;
            this.Count++;
            return true;
        }

        public object RequestUrl
        {
            get 
            {
                // With no values the result is #N/A. For example, x=2, n=1, m=1 and values 3, 4
                // give 3*2 + 4*4 = 22.
                if (Count == 0) return TFlxFormulaErrorValue.ErrNA;

                return Sum; 
            }
        }
    }
}
