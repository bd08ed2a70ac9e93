/*
 * Four-member enum with values zero through three; the trailing comma is legal C#.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal enum HttpCompleted
	{
		ViewData,
		EnvVar1Value,
		DefaultShown,
		FromPositions,
	}
}
