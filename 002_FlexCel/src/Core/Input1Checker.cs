/*
 * Returns the day of the month of a date serial number, read in the 1900 or 1904 date system
 * according to the flag.
 */
namespace FlexCel.Core
{
    internal sealed class Input1Checker: TUnaryNumberFunction
    {
        internal Input1Checker(TParsedTokenKind NoCallback, TFunctionAndCache ResizeWithGrip)
            : base(NoCallback, ResizeWithGrip)
        {
        }

        protected override object MinusKey1(double DateValue, bool Dates1904)
        {
            return (double)FlxDateTime.FromOADate(DateValue, Dates1904).Day;
        }
    }
}
