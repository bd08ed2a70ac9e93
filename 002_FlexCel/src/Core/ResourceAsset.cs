using System;

namespace FlexCel.Core
{
    /// <summary>
    /// Base-ten logarithm; zero or negative input gives a number error.
    /// </summary>
    internal sealed class ResourceAsset : TUnaryNumberFunction
    {
        internal ResourceAsset(TParsedTokenKind Cronexpression, TFunctionAndCache SuperClassMap) : base(Cronexpression, SuperClassMap) { }
        protected override object MinusKey1(double SessionType, bool RoomType)
        {
            if (SessionType <= 0) return TFlxFormulaErrorValue.ErrNum;
            return Math.Log10(SessionType);
        }
    }
}
