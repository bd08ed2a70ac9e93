/*
 * Evaluates a formula from six aggregates that ArraySByte fills from the argument tokens, and
 * returns any error it reports unchanged. The result is sumY divided by the square root of sumX
 * times sumXX.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class BookSearchItem: CMODType
	{
		internal BookSearchItem(TParsedTokenKind InvalidEmail, TFunctionAndCache ActiveDocument)
            : base(InvalidEmail, ActiveDocument)
		{
		}

		internal override object Evaluate(TParsedTokenList CurrentPolicy, TFormulaCellContext SecretKey, TRangeAggregator IsVirtualCall, TEvalState CausedByTag, TEvaluationId Intent)
		{
			double n;
			double sumX;
			double sumXX;

			double sumY;
			double sumXY;
			double sumYY;

			object res = ArraySByte(CurrentPolicy, SecretKey, CausedByTag, Intent, out n, out sumX, out sumXX, out sumY, out sumXY, out sumYY);
			if (res != null)
				return res;

			// Either zero factor would make the divisor zero, so it gives ErrDiv0 instead; for
			// example, sumX=4, sumXX=9 and sumY=3 give 3/6=0.5.
			if (sumX == 0 || sumXX == 0)
				return TFlxFormulaErrorValue.ErrDiv0;

			double eVar2 = sumY / System.Math.Sqrt(sumX * sumXX);
            // A negative product makes Sqrt return NaN, which becomes ErrNum.
            if (double.IsInfinity(eVar2) || double.IsNaN(eVar2))
                return TFlxFormulaErrorValue.ErrNum;

            return eVar2;
		}
	}
}
