/*
 * Three exclusive values; TheArguments is 0, so it is the default.
 */
namespace FlexCel.Report
{
	internal enum ListReader
	{
		TheArguments,
		Flash,
		Releases
	}
}
