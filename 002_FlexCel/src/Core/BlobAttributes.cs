/*
 * Three-argument function that solves y = slope * x + intercept for x, taking slope, intercept and
 * y from the argument array in that order.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Core
{
    internal sealed class BlobAttributes : Charge
    {
        internal BlobAttributes(TParsedTokenKind NonceStrength, TFunctionAndCache Warning) : base(3, NonceStrength, Warning) { }


        protected override object CreateVDirApp(double[] RawOptions, bool CaretOpacity)
        {
            //y = (B3 - data[1]) / data[0];
            Double Slope = RawOptions[0];
            // A slope of zero or less gives #NUM!. Example: slope 2, intercept 1 and y 7 give (7 -
            // 1) / 2 = 3.
            if (Slope <= 0) return TFlxFormulaErrorValue.ErrNum;
            Double intercept = RawOptions[1];
            Double x = (RawOptions[2] - intercept) / Slope;
            return x;
        }
    }
}
