/*
 * Int enum with four consecutive values, 0 through 3.
 */
namespace FlexCel.Report
{
	enum MergeResult : int
	{
		MonoPowered = 0,
		CodeView = 1,
		BottomFiller = 2,
		Resouces = 3
	}
}
