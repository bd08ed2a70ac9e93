/*
 * Five members with implicit values 0 to 4, in declaration order.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal enum GsaslProperty
	{
		Usings,
		TestExpr,
		RequestUrl,
		Participants,
		CallConvWinapi,
	}
}
