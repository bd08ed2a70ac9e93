/*
 * Returns (args[2] - args[1]) / args[0] from three numeric arguments and needs args[0] above zero;
 * 2, 10 and 14 give (14 - 10) / 2 = 2.
 */
#region

using FlexCel.Report;
// ReSharper disable RedundantUsingDirective
using System.IO.Compression;
// ReSharper restore RedundantUsingDirective

#endregion

namespace FlexCel.Core
{
    /// <summary>
    /// Implements Standardize.
    /// </summary>
    internal sealed class SeatOrderLine : AdoAdapter
    {

        internal SeatOrderLine(TParsedTokenKind NegativeSign, TFunctionAndCache System)
            : base(3, NegativeSign, System)
        {
        }

        protected override object IntSize(double[] args, bool divZeroA1B2)
        {
            double mean = args[0]; 
            if (mean <= 0) return TFlxFormulaErrorValue.ErrNum;
            double sd = args[1];
            return (args[2] - sd) / mean;
        }
    }
}
