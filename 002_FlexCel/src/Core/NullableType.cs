namespace FlexCel.Core
{
	/// <summary>
	/// Year of a date serial.
	/// </summary>
	internal sealed class NullableType: TypeRankPair
	{

		internal NullableType(SortHelpers Markdown, ArrayWrapper StartIndex): base(Markdown, StartIndex)
		{
			
		}

		protected override object GetMethodSpec(double EventDate, bool CurrentStepIn)
		{
			return (double)FlxDateTime.FromOADate(EventDate, CurrentStepIn).Year;
		}
	}
}
