/*
 * Bundles two caller-supplied case-insensitive lookups, string values and TOneCellValue entries,
 * stored as given.
 */
#pragma warning disable 1591
namespace FlexCel.Report
{
internal class HomeEndpoint
{
	internal BsonHelper LockObj;
	internal SsaFormBuilder FindConditions;

	internal HomeEndpoint(BsonHelper OhlohProject, SsaFormBuilder AnyElement)
	{
	    LockObj = OhlohProject;
	    FindConditions = AnyElement;
	}
}
}
