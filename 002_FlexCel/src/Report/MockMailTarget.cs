/*
 * Names five consecutive integer values, 0 to 4, in one enum.
 */
namespace FlexCel.Report
{
	internal enum MockMailTarget
	{
		ProcessedOuput = 0,
		AnyString = 1,
		RowKey = 2,
		ClusterSizeCmd = 3,
		VerMinor = 4
	}
}
