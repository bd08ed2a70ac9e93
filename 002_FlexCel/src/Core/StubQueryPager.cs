/*
 * A value pair holding a sheet name and a hint, both set by its constructor.
 */
namespace FlexCel.Core
{
	internal struct StubQueryPager
	{
		public string Navigators;
		public string Prepare3;
		public StubQueryPager(string aSheetName, string aHint)
		{
			Navigators = aSheetName;
			Prepare3 = aHint;
		}

	}
}
