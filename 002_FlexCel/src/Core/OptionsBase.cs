/*
 * Evaluates the first argument in PositionMode.TheDescription, wraps a single value in a 1×1
 * array, and passes that array to RopeNode.GetLog to build a RopeNode. The second argument is then
 * evaluated with that RopeNode, so the first evaluation must come before the second. The final
 * result must be an array, otherwise it is #N/A.
 */
using System.Drawing.Drawing2D;

namespace FlexCel.Core
{
    internal sealed class OptionsBase : TFunctionToken
    {
        internal OptionsBase(TParsedTokenKind funcDef, TFunctionAndCache tokenClass)
            : base(2, funcDef, tokenClass)
        {
        }

        internal override object Evaluate(TParsedTokenList fmla, TFormulaCellContext fmlaCtx, TRangeAggregator token, TEvalState calcState, TEvaluationId calcStack)
        {
            object bins = fmla.EvaluateNextWith(fmlaCtx, PositionMode.TheDescription, calcState, calcStack);
            object[,] args = bins as object[,];
            if (args == null)
            {
                args = new object[1, 1] { { bins } };
            }

            RopeNode reference = RopeNode.GetLog(args);
            if (reference == null) { return TFlxFormulaErrorValue.ErrNA; }

            object value = fmla.EvaluateNextWith(fmlaCtx, reference, calcState, calcStack);
            if (value is TFlxFormulaErrorValue) { return value; }
            // If the RopeNode was not marked Counted during evaluation, an array result still goes
            // through Test1747Case2, and that call may itself produce an error.
            if (!reference.Counted && value is object[,] computed) value = reference.Test1747Case2(computed);
            if (value is TFlxFormulaErrorValue) { return value; }
            object[,] values = value as object[,];
            if (values == null)
            {
                return TFlxFormulaErrorValue.ErrNA;
            }
            return values;
        }
    }
}
