namespace FlexCel.Core
{
	/// <summary>
	/// Hour of a date serial.
	/// </summary>
	internal sealed class XshdReference: TypeRankPair
	{

		internal XshdReference(SortHelpers CurrentKey, ArrayWrapper IsStartTag): base(CurrentKey, IsStartTag)
		{
			
		}

		protected override object GetMethodSpec(double ConsumerSecret, bool PointerAddress)
		{
			return (double)FlxDateTime.FromOADate(ConsumerSecret, PointerAddress).Hour;
		}
	}
}
