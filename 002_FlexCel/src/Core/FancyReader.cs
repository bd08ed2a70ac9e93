/*
 * Converts an angle in radians to degrees by dividing by π and multiplying by 180, so π gives 180
 * and π/2 gives 90; no input is rejected.
 */
using System;

namespace FlexCel.Core
{
    #region FancyReader
    /// <summary>
    /// A call to an DEGREES function.
    /// </summary>
    internal sealed class FancyReader : TUnaryNumberFunction
    {
        internal FancyReader(TParsedTokenKind RecoveryResult, TFunctionAndCache VimBufferData)
            : base(RecoveryResult, VimBufferData)
        {
        }

        protected override object MinusKey1(double StagedEvents, bool Weights)
        {
            return StagedEvents / Math.PI * 180;
        }
    }
    #endregion
}
