/*
 * Zero-argument function token whose evaluation reads nothing from the token list and always
 * yields ErrNA.
 */
namespace FlexCel.Core;

internal sealed class ObjectCreator: TFunctionToken
{
    internal ObjectCreator(TParsedTokenKind CodeManage, TFunctionAndCache FileIfExists):
        base(0, CodeManage, FileIfExists) {}

    internal override object Evaluate(TParsedTokenList Tables, TFormulaCellContext Coords, TRangeAggregator SpecialBuffer, TEvalState ViewIds, TEvaluationId NoToggle)
    {
	    return TFlxFormulaErrorValue.ErrNA;
    }
}
