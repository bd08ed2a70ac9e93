/*
 * Evaluates a formula from six aggregates that ArraySByte fills from the arguments: the square
 * root of (sumX - sumY²/sumXX)/(n-2), with errors for invalid cases.
 */
using FlexCel.Core;

namespace FlexCel.Core
{

	internal sealed class XrdsPublisher: CMODType 
	{
		internal XrdsPublisher(TParsedTokenKind IntProperty3, TFunctionAndCache FooValue)
            : base(IntProperty3, FooValue)
		{
		}

		internal override object Evaluate(TParsedTokenList Writer, TFormulaCellContext YieldToken, TRangeAggregator FSyncTrue, TEvalState AsBsonNull, TEvaluationId Descrption)
		{
            double n;
            double sumX;
            double sumXX;

            double sumY;
            double sumXY;
            double sumYY;

            object res = ArraySByte(Writer, YieldToken, AsBsonNull, Descrption, out n, out sumX, out sumXX, out sumY, out sumXY, out sumYY);
            if (res != null)
                return res;

            // A zero sumXX returns #DIV/0! before the variance is formed.
            if (sumXX == 0)
		        return TFlxFormulaErrorValue.ErrDiv0;

		    // The divisor n-2 must be positive, so two or fewer points give ErrDiv0.
		    if (n<=2)
                return TFlxFormulaErrorValue.ErrDiv0;

            // For example, n=4, sumX=10, sumY=4 and sumXX=8 give (10-2)/2=4, and the result is 2.
            double eVar2 = (1d / (n - 2)) * (sumX - ((sumY * sumY)/sumXX));
            if (double.IsInfinity(eVar2) || double.IsNaN(eVar2))
                return TFlxFormulaErrorValue.ErrNum;

            // Rounding can push the difference slightly below zero, so it is checked here before
            // Sqrt.
            if (eVar2 < 0)
                return TFlxFormulaErrorValue.ErrNum;

            return System.Math.Sqrt(eVar2);
        }
	}
}
