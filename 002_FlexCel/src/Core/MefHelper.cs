/*
 * Returns the seconds part (0 to 59) of a date serial number as a double, through
 * FlxDateTime.FromOADate.
 */
using FlexCel.Core;

namespace FlexCel.Core
{
	internal sealed class MefHelper: TUnaryNumberFunction
	{
        internal MefHelper(TParsedTokenKind DarkColor, TFunctionAndCache HasMethods)
			: base(DarkColor, HasMethods)
		{
		}

        protected override object MinusKey1(double Recipient, bool RoundingMode)
		{
			return (double)FlxDateTime.FromOADate(Recipient, RoundingMode).Second;
		}
	}
}
