/*
 * Evaluates a wrapped formula value and passes its text to an evaluator, storing the boolean it
 * returns as the cell's result. Instances come from BeginResize.
 */
using FlexCel.Core;


#pragma warning disable 1591

namespace FlexCel.Report
{
    internal class Razor2 : Endpoint
    {
        private readonly TOneCellValue formula;
        private LevelsDialog loadedEvaluator;

        private Razor2(string qualifier, TOneCellValue errorHandler, TOneCellValue errorFormulaValue, LevelsDialog evaluator)
            : base(qualifier, TValueType.DefinedFormat, -1)
        {
            formula = errorFormulaValue;
            loadedEvaluator = evaluator;
        }

        internal static Razor2 BeginResize(string qualifier, TOneCellValue errorHandler, TOneCellValue errorFormulaValue, LevelsDialog baseExprEvaluator)
        {
            return new Razor2(qualifier, errorHandler, errorFormulaValue, baseExprEvaluator);
        }

        protected override void CtorNullStore(int row, int col, int rowShift, int colShift, FieldGetter fiCtx)
        {
            // A separate FieldGetter receives the formula's output, so evaluating it does not
            // touch fiCtx before the condition is known.
            FieldGetter nd = new FieldGetter();
            formula.VisitNewLine(row, col, rowShift, colShift, nd);

            bool condition = loadedEvaluator.ReadInternal(FlexCel.Core.ReturnSym.SendPlotPoints(nd.SatFactor));
            fiCtx.Function = CurrentStatus;
            fiCtx.SatFactor = condition;
        }
    }
}
