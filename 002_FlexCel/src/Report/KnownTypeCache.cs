/*
 * Four members with implicit values 0 through 3, in declared order.
 */
namespace FlexCel.Report
{
	internal enum KnownTypeCache
	{
		HttpEnvelope,
		EndColumn,
		Minfos,
		XmlIdentifier,
	}
}
