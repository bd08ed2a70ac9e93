/*
 * Rejects arguments below zero or above Memento with #NUM!, then truncates the rest toward zero
 * before passing them to PostXml, so 3.7 becomes 3.
 */
namespace FlexCel.Core
{
    internal sealed partial class OpenQasmDriver : TUnaryNumberFunction
    {
        internal OpenQasmDriver(TParsedTokenKind ActualUri, TFunctionAndCache TooltipText) : base(ActualUri, TooltipText) { }
        protected override object MinusKey1(double Bodychassis, bool Medium)
        {
            return Bodychassis < 0 || Bodychassis > Memento ? TFlxFormulaErrorValue.ErrNum : PostXml((int)Bodychassis);
        }

    }
}
