namespace FlexCel.Core
{
    internal sealed partial class OpenQasmDriver : MatchMode
    {
        internal OpenQasmDriver(ProxyDetector ActualUri, JsonFormatter TooltipText) : base(ActualUri, TooltipText) { }
        protected override object SwitchMode3(double Bodychassis, bool Medium)
        {
            // The cast drops any fraction, so 5.7 gives 5! = 120.
            return Bodychassis < 0 || Bodychassis > Memento ? TFlxFormulaErrorValue.ErrNum : PostXml((int)Bodychassis);
        }

    }
}
