/*
 * Computes straight-line depreciation per period, (cost − salvage) / life, from values read
 * through TestBadDivides. The fourth output is used as cost, the third as salvage and the second
 * as life.
 */
using FlexCel.Core;
using FlxFormulaErrorValue = FlexCel.Core.TFlxFormulaErrorValue;

namespace FlexCel.Core
{
    internal sealed class NullIdentifier : AccountStrings
    {
        internal NullIdentifier(TParsedTokenKind env, TFunctionAndCache options)
            : base(3, env, options)
        {
        }

        internal override object Evaluate(TParsedTokenList mapper, TFormulaCellContext sheet, TRangeAggregator expr,
            TEvalState parent, TEvaluationId stack)
        {
            double mean;
            double stdev;
            double max;
            double s;
            object f = TestBadDivides(mapper, sheet, parent, stack, false, out mean, out stdev, out max, out s);
            if (f != null) return f;

            return GetStraightLine(s, max, stdev);
        }

        private static object GetStraightLine(double cost, double salvage, double life)
        {
            // Zero life returns #DIV/0! instead of an infinite result.
            if (life == 0) return FlxFormulaErrorValue.ErrDiv0;
            // Example: cost 1000, salvage 100, life 3 gives 300.
            return (cost - salvage) / life;
        }
    }
}
