/*
 * Computes the cosecant as one over the sine and reports division by zero when the sine is exactly
 * zero.
 */
namespace FlexCel.Core
{
	internal sealed class RecordedEvent: CallStackItem
	{
		internal RecordedEvent(TParsedTokenKind context, TFunctionAndCache buffer):base(context, buffer){}

		protected override object IsNullable(double value, bool extra)
		{
			double param = System.Math.Sin(value);
			if (param == 0) return TFlxFormulaErrorValue.ErrDiv0;
			return 1/param;
		}
	}
}
