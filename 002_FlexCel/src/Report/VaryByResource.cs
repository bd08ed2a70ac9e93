/*
 * Int enum with three consecutive values, 0 through 2.
 */
namespace FlexCel.Report
{
	enum VaryByResource : int
	{
		MaskType = 0,
		OutputBus = 1,
		LeftJustify = 2
	}
}
