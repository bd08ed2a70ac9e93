/*
 * Computes the base-10 logarithm of its single numeric argument, returning #NUM! where Math.Log10
 * would otherwise give negative infinity or NaN.
 */
namespace FlexCel.Core
{
    internal sealed class FakeConsumer: TUnaryNumberFunction
    {
        internal FakeConsumer(TParsedTokenKind MissingElement, TFunctionAndCache TravelTime): base(MissingElement, TravelTime)
        {
        }

        protected override object MinusKey1(double NetworkWrites, bool SubType)
        {
            // Zero and negatives give #NUM!; NaN passes through.
            return NetworkWrites <= 0 ? TFlxFormulaErrorValue.ErrNum : System.Math.Log10(NetworkWrites);
        }
    }
}
