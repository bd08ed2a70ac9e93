/*
 * Five members numbered implicitly from 0 to 4 in declared order.
 */
using System.Security.Cryptography.X509Certificates;


namespace FlexCel.Render
{
	internal enum Input1CheckerB
	{
		SecParent,
		ObjectDef,
		SelectMeeting,
		DecimalInteger,
		TypeDefOrRef,
	}
}
