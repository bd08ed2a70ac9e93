/*
 * Lets the formula parser get a token's text by delegating to TFormulaMessages.TokenString.
 */
namespace FlexCel.Core
{
    abstract partial class TBaseFormulaParser
    {
        internal static string TokenString(TFormulaToken aToken)
        {
            return TFormulaMessages.TokenString(aToken);
        }
    }
}
