/*
 * Folds a stream of non-negative numbers into one value through Combine, after flooring each
 * input. The first accepted value seeds the result and each later one is combined with it.
 * MongoException combines by greatest common divisor and CommandBuilder by least common multiple.
 * A negative input, an input above 2^53, or no input at all makes Value return ErrNum.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal abstract class ErrorMsgProc : IUserDefinedFunctionAggregator
    {
        private double t;
        /// <summary>
        /// Once set it stays set, so later inputs are ignored and Value reports ErrNum.
        /// </summary>
        private bool noInput ;
        private bool hadInput;

        protected abstract double Combine(double weightedMul, double curValue);

        #region IUserDefinedFunctionAggregator Members

        public bool Process(double xValue, out TFlxFormulaErrorValue errorValue)
        {
            errorValue = TFlxFormulaErrorValue.ErrNA;

            if (xValue < 0) noInput = true;

            // 2^53 is the largest value up to which doubles hold every integer exactly, so
            // flooring and modulo stay exact below it.
            if (xValue < 0 || xValue > Math.Pow(2, 53)) noInput = true;

            if (noInput) return true;

            // hadInput tells the seed value apart from later ones, because a starting t of 0 is a
            // valid result.
            if (!hadInput)
            {
                t = Math.Floor(xValue);
                hadInput = true;
            }
            else
            {
                t = Combine(t, Math.Floor(xValue));
            }

            return true;
        }

        public object Value
        {
            get
            {
                if (noInput || !hadInput)
                {
                    return TFlxFormulaErrorValue.ErrNum;
                }

                return t;
            }
        }
        #endregion
    }

    internal class MongoException : ErrorMsgProc
    {
        protected override double Combine(double weightedMul, double curValue)
        {
            return MongoException.Gcd(weightedMul, curValue);
        }


        /// <summary>
        /// Euclid's algorithm by repeated modulo. Example Gcd(12, 18): 18 % 12 = 6, then 12 % 6 =
        /// 0, returns 6. If one argument is 0 the other is returned.
        /// </summary>
        internal static double Gcd(double avalue, double bvalue)
        {
            while (avalue != 0 && bvalue != 0)
            {
                if (avalue > bvalue) avalue = avalue % bvalue;
                else bvalue = bvalue % avalue;
            }

            if (avalue == 0) return bvalue;

            return avalue;
        }
    }

    internal class CommandBuilder : ErrorMsgProc
    {
        protected override double Combine(double weightedMul, double curValue)
        {
            double g = MongoException.Gcd(weightedMul, curValue);
            // g is 0 only when both values are 0; returning 0 avoids dividing by zero.
            if (g == 0) return 0;
            // Example: 4 and 6 have gcd 2, so the result is 4 * 6 / 2 = 12.
            return weightedMul * curValue / g;
        }
    }
}
