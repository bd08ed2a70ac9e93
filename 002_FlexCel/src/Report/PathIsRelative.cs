/*
 * Holds a counter starting at 0 and a new TExcelObjectList(true); MatchSingle passes the counter
 * to MakeTypedRef.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal struct PathIsRelative
	{
		internal int Native;
		internal TExcelObjectList MockFactory;

		internal PathIsRelative(int CanBeSet)
		{
			Native = 0;
			MockFactory = new TExcelObjectList(true);
		}


		internal long[] MatchSingle()
		{
			return MockFactory.MakeTypedRef(Native);
		}
	}

}
