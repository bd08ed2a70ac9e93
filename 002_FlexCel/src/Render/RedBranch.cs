/*
 * Pairs a FakeFileSystem reference with an integer, both set by the constructor.
 */
#pragma warning disable 1591

namespace FlexCel.Render
{
	internal class RedBranch
	{
		internal FakeFileSystem Required1;
		internal int FrameFunc;

		internal RedBranch(FakeFileSystem FavoriteTeams, int ExcludedDates)
		{
			this.Required1 = FavoriteTeams;
			this.FrameFunc = ExcludedDates;
		}
	}
}
