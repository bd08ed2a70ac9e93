/*
 * Four members with implicit values 0 through 3, in declaration order.
 */
namespace FlexCel.Report
{
	internal enum SourceClass
	{
		PQRSTermType,
		SmartPolicy,
		CurrentModule,
		SecondEvent,
	}
}
