/*
 * Computes sum-of-years'-digits depreciation for one period: (cost − salvage)·(life − period +
 * 1)·2 / (life·(life + 1)). The four values from TestBadDivides map, in out-parameter order, to
 * period, life, salvage and cost.
 */
using FlexCel.Core;
using FlxFormulaErrorValue = FlexCel.Core.TFlxFormulaErrorValue;

namespace FlexCel.Core
{
    internal sealed class ModelValidator : AccountStrings
    {
        internal ModelValidator(TParsedTokenKind env, TFunctionAndCache options)
            : base(4, env, options)
        {
        }

        internal override object Evaluate(TParsedTokenList mapper, TFormulaCellContext sheet, TRangeAggregator expr,
            TEvalState parent, TEvaluationId stack)
        {
            double min;
            double max;
            double sum;
            double s;
            object f = TestBadDivides(mapper, sheet, parent, stack, true, out min, out max, out sum, out s);
            if (f != null) return f;
            // A period beyond the life returns #NUM!.
            if (min > max) return FlxFormulaErrorValue.ErrNum;

            // Zero cost and zero salvage short-circuit to 0.
            if (s == 0 && sum == 0)
                return 0;

            return GetListOfTags(s, sum, max, min);

        }

        private static object GetListOfTags(double cost, double salvage, double life, double period)
        {
            // Example: cost 1000, salvage 100, life 3, period 1 gives 900·3·2/12 = 450.
            return (cost - salvage) * (life- period + 1) * 2/ (life * (life+ 1));
        }
    }
}
