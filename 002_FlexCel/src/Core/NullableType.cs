/*
 * Returns the calendar year of a date serial as a double, read through FlxDateTime.FromOADate with
 * the bool flag passed in.
 */
namespace FlexCel.Core
{
	internal sealed class NullableType: TUnaryNumberFunction
	{

		internal NullableType(TParsedTokenKind Markdown, TFunctionAndCache StartIndex): base(Markdown, StartIndex)
		{
			
		}

		protected override object MinusKey1(double EventDate, bool CurrentStepIn)
		{
			return (double)FlxDateTime.FromOADate(EventDate, CurrentStepIn).Year;
		}
	}
}
