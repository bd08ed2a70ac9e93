/*
 * Int enum with three consecutive values, 0 through 2.
 */
namespace FlexCel.Report
{
	enum AutoMapper : int
	{
		UrlOverride = 0,
		Transformers = 1,
		BlockedJobs = 2
	}
}
