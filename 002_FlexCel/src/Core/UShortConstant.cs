namespace FlexCel.Core
{
	/// <summary>
	/// Second of a date serial.
	/// </summary>
	internal sealed class UShortConstant: TypeRankPair
	{

		internal UShortConstant(SortHelpers GroupKeyword, ArrayWrapper Int64Null): base(GroupKeyword, Int64Null)
		{
			
		}

		protected override object GetMethodSpec(double Typename, bool ArrayOfArrays)
		{
			return (double)FlxDateTime.FromOADate(Typename, ArrayOfArrays).Second;
		}
	}
}
