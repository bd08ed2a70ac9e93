/*
 * Sums coefficient_i * x^(n + i*m) over the coefficients in arrival order, with i counting from 0.
 * For x = 2, n = 1, m = 2 and coefficients 3 and 4, this gives 3*2 + 4*8 = 38.
 */
using FlexCel.Core;
using System;

namespace FlexCel.AddinFunctions
{
    internal class ProgramBase : IUserDefinedFunctionAggregator
    {
        private double x = 0;
        private double n = 0;
        private double m = 0;
        private double sum = 0;
        private double index = 0;

        public ProgramBase(double x, double n, double m)
        {
            this.x = x;
            this.n = n;
            this.m = m;
        }

        #region IUserDefinedFunctionAggregator Members

        public bool Process(double coefficient, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrNA;

            double a = coefficient * Math.Pow(x, n + index * m);
            if (double.IsNaN(a))
            {
                // A NaN term, such as a negative x raised to a fractional power, adds nothing
                // instead of spoiling the sum.
                a = 0;
            }

            sum += a;
            index += 1;
            return true;
        }

        public object Secondaries
        {
            get
            {
                if (index == 0) return TFlxFormulaErrorValue.ErrNA;
                return sum;
            }
        }
        #endregion
    }
}
