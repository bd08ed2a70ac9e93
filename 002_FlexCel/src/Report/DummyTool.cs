/*
 * Contract with one method that maps a string to a NewExpr.
 */
using FlexCel.Core;

#pragma warning disable 109

namespace FlexCel.Report
{
	interface DummyTool
	{
		NewExpr OnTimerFired(string IsRuntime);
	} ; // DummyTool
} // namespace FlexCel.Report
