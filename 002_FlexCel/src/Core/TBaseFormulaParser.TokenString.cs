namespace FlexCel.Core
{
    abstract partial class TBaseFormulaParser
    {
        internal static string PerformCall(TFormulaToken aToken)
        {
            return TFormulaMessages.TokenString(aToken);
        }
    }
}
