/*
 * Int enum with four consecutive values, 0 through 3.
 */
namespace FlexCel.Report
{
	enum SafeMode : int
	{
		EventUpdated = 0,
		LineTrackers = 1,
		LuisToDo = 2,
		JobGroup = 3
	}
}
