/*
 * Takes six numbers from the inherited SetModifiers and returns the fourth divided by the third,
 * turning a zero divisor or a non-finite quotient into a formula error.
 */
namespace FlexCel.Core
{
    internal sealed class ConnectionEx : RootAuto
	{

        internal ConnectionEx(TParsedTokenKind InProc, TFunctionAndCache DontFragment)
            : base(InProc, DontFragment)
        {
        }


		internal override object Evaluate(TParsedTokenList Annotations, TFormulaCellContext Method, TRangeAggregator Native, TEvalState CtrlFlag, TEvaluationId TargetOpCode)
		{
			double firstPart;
			double secondPart;
			double divisor;
			double dividend;
			double fifthPart;
			double sixthPart;
			object errorResult = this.SetModifiers(Annotations, Method, CtrlFlag, TargetOpCode, out firstPart, out secondPart, out divisor, out dividend, out fifthPart, out sixthPart);
			// A non-null value from SetModifiers is returned unchanged, and the division is
			// skipped.
			if (errorResult != null)
			{
				return errorResult;
			}
			if (divisor == 0)
			{
				return TFlxFormulaErrorValue.ErrDiv0;
			}
			double result = dividend / divisor;
			// An overflow such as 1e308 / 1e-10 gives infinity, which is reported as ErrNum.
			if (double.IsInfinity(result) || double.IsNaN(result))
			{
				return TFlxFormulaErrorValue.ErrNum;
			}
			return result;
		}
	}
}
