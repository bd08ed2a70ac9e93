/*
 * Returns the absolute value of its single numeric argument, with no error case of its own.
 */
namespace FlexCel.Core
{
    internal sealed class GridFile: TUnaryNumberFunction
    {
        internal GridFile(TParsedTokenKind UpdateObject, TFunctionAndCache ExternalHttpIp): base(UpdateObject, ExternalHttpIp)
        {
        }

        protected override object MinusKey1(double ValuePlusOne, bool ReservedSeats)
        {
            return System.Math.Abs(ValuePlusOne);
        }
    }
}
