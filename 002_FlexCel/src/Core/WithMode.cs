/*
 * Evaluates the second argument with an aggregator that Input2.BuildPath builds from the first
 * argument, and returns the result only when it is an array.
 */
namespace FlexCel.Core
{
    internal sealed class WithMode: TFunctionToken
    {
        internal WithMode(TParsedTokenKind StringB, TFunctionAndCache ZipFileName): base(2, StringB, ZipFileName)
        {
        }

        internal override object Evaluate(TParsedTokenList SkillEvents, TFormulaCellContext Salary, TRangeAggregator WhatsNearby, TEvalState PrefixText, TEvaluationId StrictMode)
        {
            object[,] transArg = SkillEvents.EvaluateNextWith(Salary, PositionMode.TheDescription, PrefixText, StrictMode) as object[,];
            // A first argument that is not an array is replaced by a 1x1 array holding one null
            // cell, so BuildPath still receives an array.
            if (transArg == null) transArg = new object[1, 1];
            Input2 trInput = Input2.BuildPath(transArg);
            if (trInput == null) return TFlxFormulaErrorValue.ErrNA;

            object res = SkillEvents.EvaluateNextWith(Salary, trInput, PrefixText, StrictMode);
            if (res is TFlxFormulaErrorValue) return res;
            object[,] resArr = res as object[,];
            // A result that is not an array gives ErrNA.
            if (resArr == null) return TFlxFormulaErrorValue.ErrNA;
            return resArr;
        }

    }
}
