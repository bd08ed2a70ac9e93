/*
 * Multiplies the numbers in the chosen field of the records that match the criteria, using
 * CalcNewSizes to drive the scan and GetFieldSig to fold each number into Nominator.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
    internal sealed class UnsafeCode : CStringId
    {
        internal UnsafeCode(TParsedTokenKind r, TFunctionAndCache emails)
           : base(r, emails)
        {
        }

        override protected object GetFieldSig(object value, BaseAuto method)
        {
            // A matched error value ends the scan and is returned.
            if (value is TFlxFormulaErrorValue) return value;

            if (value is double)
            {
                method.Nominator *= (double)value;
                method.MD5Size = false;
            }

            return null;
        }

        override internal object Evaluate(TParsedTokenList size, TFormulaCellContext fragment, TRangeAggregator parameter, TEvalState gradient, TEvaluationId position)
        {
            BaseAuto sum = new BaseAuto();
            // Starting at 1 makes the first number the product itself; e.g. 2 then 3 gives 6.
            sum.Nominator = 1;

            object z = CalcNewSizes(size, sum, fragment, gradient, position);
            if (z != null) return z;

            // The first number clears MD5Size, so if it is still set no number matched and the
            // result is 0 rather than the starting 1.
            if (sum.MD5Size) return 0d;

            return sum.Nominator;
        }
    }
}
