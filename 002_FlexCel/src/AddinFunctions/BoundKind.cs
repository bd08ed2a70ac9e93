/*
 * Aggregates numbers into a ratio: ClientStrings.TrySetValue3 of their floored sum, divided by the
 * product of TrySetValue3 of each value. Process builds up both parts, and ConventionPack reads
 * the result.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal class BoundKind : IUserDefinedFunctionAggregator
    {
        private double MaxFileAge;
        private double NumRoundsLeft = 1f;
        private bool PInvokeMethod;

        public bool Process(double AdjustLocation, out TFlxFormulaErrorValue HttpServer)
        {
            HttpServer = TFlxFormulaErrorValue.ErrNA;

            // A value outside 0..170 sets the error flag for the rest of the aggregation. Later
            // values are skipped and the result becomes ErrNum.
            if (AdjustLocation < 0 || AdjustLocation > 170) PInvokeMethod = true;

            if (PInvokeMethod) return true;

            double Temp = ClientStrings.TrySetValue3((int)AdjustLocation);

            MaxFileAge += Math.Floor(AdjustLocation);
            NumRoundsLeft *= Temp;

            return true;
        }

        public object ConventionPack
        {
            get
            {
                if (PInvokeMethod) return TFlxFormulaErrorValue.ErrNum;
                if (NumRoundsLeft == 0) return TFlxFormulaErrorValue.ErrDiv0;
                if (MaxFileAge > 170) return TFlxFormulaErrorValue.ErrNum;

                double value1 = ClientStrings.TrySetValue3((int)MaxFileAge);

                return value1 / NumRoundsLeft;
            }
        }
    }
}
