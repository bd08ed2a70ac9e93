/*
 * One-method contract that turns a string into a NestedType result.
 */
using FlexCel.Core;
using FlexCel.Report;

namespace FlexCel.Report
{
	internal interface DefExpr
	{
		NestedType CreatePipeline(string HasOverloads);
	}
}
