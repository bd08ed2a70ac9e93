/*
 * Returns the hyperbolic sine of the given number to the formula engine.
 */
namespace FlexCel.Core
{
	internal sealed class FakeViewEngine: CallStackItem
	{
		internal FakeViewEngine(TParsedTokenKind context, TFunctionAndCache buffer):base(context, buffer){}

		protected override object IsNullable(double value, bool extra)
		{
			return System.Math.Sinh(value);
		}

	}
}
