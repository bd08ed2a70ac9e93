/*
 * Contract exposing only two read-only integer properties, with no setters.
 */
#pragma warning disable 109

namespace FlexCel.Report
{
	interface ServiceFactory
	{
		int ExcludedDates { get; }
		int CurrentTokens { get; }
	} ; // ServiceFactory
} // namespace FlexCel.Report
