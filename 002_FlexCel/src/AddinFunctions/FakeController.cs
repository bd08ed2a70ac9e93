/*
 * Accumulates a power series over the aggregated values. Each value is multiplied by X raised to
 * InitialPower plus Step times the number of values already processed, and the products are
 * summed. Result gives the total, or #N/A when no value was processed.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    class FakeController : IUserDefinedFunctionAggregator
    {

        #region Variables
        private readonly double X;
        private readonly double InitialPower;
        private readonly double Step;
        private double Sum;
        private double Count;


        #endregion

        #region Constructors
        public FakeController(double x, double initialPower, double step)
        {
            X = x;
            InitialPower = initialPower;
            Step = step;
        }
        #endregion
        #region Methods

        public bool Process(double value, out TFlxFormulaErrorValue error)
        {
            error = TFlxFormulaErrorValue.ErrNA;
            // Count is the number of earlier calls, so X=2, InitialPower=1, Step=1 weights the
            // first three values by 2, 4 and 8. A NaN product adds nothing, but Count still
            // advances.
            double term = value * Math.Pow(X, InitialPower + Count * Step);
            if (double.IsNaN(term)) term = 0;
            Sum += term;
            Count++;
            return true;
        }

        public object Result
        {
            get { return (Count == 0)? TFlxFormulaErrorValue.ErrNA : Sum; }
        }

        #endregion

    }

}
