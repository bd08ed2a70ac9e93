/*
 * Returns (Website[2] - Website[1]) / Website[0]. For example, 10, 4 and 2 at indexes 2, 1 and 0
 * give 3; a divisor at or below 0 gives ErrNum.
 */
namespace FlexCel.Core
{
	internal sealed class MiniObject: LambdaMethod
	{
		internal MiniObject(TParsedTokenKind Exporter, TFunctionAndCache LastChild): base(3, Exporter, LastChild)
		{
		}

		protected override object ParseNew(double[] Website, bool TimeExecution)
		{
			double n = Website[0];
			if (n <= 0) return TFlxFormulaErrorValue.ErrNum;
			double ave1 = Website[1];
			return (Website[2] - ave1) / n;
		}
	}
}
