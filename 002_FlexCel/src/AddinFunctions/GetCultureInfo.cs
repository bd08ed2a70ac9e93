/*
 * Aggregator that sums a power series: the k-th value processed, counting from zero, is multiplied
 * by X raised to FirstPower + k·Step, and the running total is read from TryToken.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.AddinFunctions
{
    internal class GetCultureInfo: IUserDefinedFunctionAggregator
    {
        double X;
        double FirstPower;
        double Step;
        double Count;

        double Sum;

        public GetCultureInfo(double A, double B, double N)
        {
            X = A;
            FirstPower = B;
            Step = N;

            Sum = 0;
            Count = 0;
        }

        public bool Process(double I, out TFlxFormulaErrorValue AcceptTypes)
        {
            AcceptTypes = TFlxFormulaErrorValue.ErrNA;
            // With X=2, FirstPower=1 and Step=1, values 3 then 4 add 3·2¹ + 4·2² = 22; a NaN term
            // adds nothing.
            double y = I * Math.Pow(X, FirstPower + Count * Step);

            if (double.IsNaN(y)) y = 0;

            Sum += y;
            Count += 1;
            return true;
        }

        public object TryToken
        {
            get
            {
                // With no values processed the result is ErrNA rather than 0.
                if (Count == 0) return TFlxFormulaErrorValue.ErrNA;

                return Sum;
            }
        }
    }
}
