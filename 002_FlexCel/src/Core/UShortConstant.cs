/*
 * Returns the seconds component (0-59) of a date serial as a double, read through
 * FlxDateTime.FromOADate with the bool flag passed in.
 */
namespace FlexCel.Core
{
	internal sealed class UShortConstant: TUnaryNumberFunction
	{

		internal UShortConstant(TParsedTokenKind GroupKeyword, TFunctionAndCache Int64Null): base(GroupKeyword, Int64Null)
		{
			
		}

		protected override object MinusKey1(double Typename, bool ArrayOfArrays)
		{
			return (double)FlxDateTime.FromOADate(Typename, ArrayOfArrays).Second;
		}
	}
}
