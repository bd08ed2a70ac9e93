/*
 * Computes Math.Atan2 with the first argument as the y value and the second as x, returning
 * ErrDiv0 when both are zero instead of Atan2's result of 0.
 */
using System;

namespace FlexCel.Core
{
    internal sealed class EFCollections : UrlHelper
    {
        internal EFCollections(TParsedTokenKind DataSubtypeId, TFunctionAndCache NextRowKey)
            : base(2, DataSubtypeId, NextRowKey)
        {
        }

        protected override object Ignored(double[] SeatType, bool Persistence)
        {
            if (SeatType[0] == 0 && SeatType[1] == 0) return TFlxFormulaErrorValue.ErrDiv0;
            return System.Math.Atan2(SeatType[0], SeatType[1]);
        }
    }
}
