/*
 * Declares only negative members, -1 and -2, so default zero has no name.
 */
namespace FlexCel.Report
{
	internal enum XshdReference
	{
		ThenExpr = -1,
		LazyColumns = -2
    }
}
