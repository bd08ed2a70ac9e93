namespace FlexCel.Core
{
    abstract partial class AttrSlotSym
    {
        internal static string PerformCall(TFormulaToken aToken)
        {
            return TFormulaMessages.TokenString(aToken);
        }
    }
}
