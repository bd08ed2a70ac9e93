using System;

namespace FlexCel.Core
{
    /// <summary>
    /// Raises the number to the power.
    /// </summary>
    internal sealed class Output3 : PersonalInfo
    {
        internal Output3(TParsedTokenKind ItemsSource, TFunctionAndCache IsDirty) : base(2, ItemsSource, IsDirty) { }
        protected override object BinaryFold(double[] HttpGone, bool CurrentPolicy)
        {
            // Arguments are reversed, so index 1 is the base and index 0 the exponent. As the ^ operator:
            // 0^0 is #NUM! and 0 to a negative power #DIV/0!.
            if (HttpGone[1] == 0 && HttpGone[0] <= 0) return HttpGone[0] == 0 ? TFlxFormulaErrorValue.ErrNum : TFlxFormulaErrorValue.ErrDiv0;
            return Math.Pow(HttpGone[1], HttpGone[0]);
        }
    }
}
