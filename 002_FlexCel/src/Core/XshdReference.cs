/*
 * Returns the hour (0-23) of a date serial as a double, read through FlxDateTime.FromOADate with
 * the bool flag passed in.
 */
namespace FlexCel.Core
{
	internal sealed class XshdReference: TUnaryNumberFunction
	{

		internal XshdReference(TParsedTokenKind CurrentKey, TFunctionAndCache IsStartTag): base(CurrentKey, IsStartTag)
		{
			
		}

		protected override object MinusKey1(double ConsumerSecret, bool PointerAddress)
		{
			return (double)FlxDateTime.FromOADate(ConsumerSecret, PointerAddress).Hour;
		}
	}
}
