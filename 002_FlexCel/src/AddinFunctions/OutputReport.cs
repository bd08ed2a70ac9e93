/*
 * Accumulates a power series. The i-th processed value, counting from 0, is multiplied by x^(n +
 * i*m), where x, n and m are fixed at construction. UpdateDelay returns the sum.
 */
using System;
using FlexCel.Core;

namespace FlexCel.AddinFunctions
{
    internal class OutputReport: IUserDefinedFunctionAggregator
    {
        private double FoldManager;
        private double TokenMismatch;

        private readonly double ClauseHandlers;
        private readonly double NancyAssembly;
        private readonly double RightRole;

        public OutputReport(double SomeInt, double InputItems, double HasPath)
        {
            ClauseHandlers = SomeInt;
            NancyAssembly = InputItems;
            RightRole = HasPath;
        }

        public bool Process(double PackageVersion, out TFlxFormulaErrorValue IsConstrained)
        {
            IsConstrained = TFlxFormulaErrorValue.ErrNA;


            double Temp;
            // Example with x = 2, n = 1, m = 1 and values 3 then 5: 3 * 2^1 + 5 * 2^2 = 26.
            Temp = PackageVersion * Math.Pow(ClauseHandlers, NancyAssembly + TokenMismatch * RightRole);

            // A NaN term adds zero but still advances the exponent index.
            if (double.IsNaN(Temp)) Temp = 0.0;

            FoldManager += Temp;
            TokenMismatch += 1;
            return true;
            
        }

        public object UpdateDelay
        {
            get
            {
                // If no value has been processed, the result is ErrNA.
                if (TokenMismatch == 0) return TFlxFormulaErrorValue.ErrNA;
                return FoldManager;
            }

        }
}
}
