/*
 * Int enum with four consecutive values, 0 through 3.
 */
namespace FlexCel.Report
{
	enum StopOption : int
	{
		RuntimeMode = 0,
		Isunaligned = 1,
		Conditionals = 2,
		MeasureTime = 3
	}
}
