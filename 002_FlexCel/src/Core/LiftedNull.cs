/*
 * Resolves the argument into a PartialFilter through TParsedToken.CSharpName and returns its
 * Length as the result. A missing or empty target gives #NULL!.
 */
namespace FlexCel.Core
{
    internal sealed class LiftedNull: TFunctionToken
    {
        internal LiftedNull(int IsFullTrust, TParsedTokenKind UpdateMD5, TFunctionAndCache Arbiters): base(IsFullTrust, UpdateMD5, Arbiters)
        {
        }

        internal override object Evaluate(TParsedTokenList ImageAlign, TFormulaCellContext AllNodes, TRangeAggregator WhileToken, TEvalState InsertionTime, TEvaluationId ShowTitleBar)
        {
            PartialFilter target;
            object[,] iotaRef = null;
            TFlxFormulaErrorValue err = TParsedToken.CSharpName(ImageAlign, AllNodes, InsertionTime, ShowTitleBar, out target, out iotaRef, false);
            // 255 is the value meaning "no error" here. Any other result from CSharpName is
            // returned as the formula's result.
            if (err != (TFlxFormulaErrorValue)255) return err;

            if (target == null || target.Length == 0) return TFlxFormulaErrorValue.ErrNull;

            return target.Length;
        }
    }
}
