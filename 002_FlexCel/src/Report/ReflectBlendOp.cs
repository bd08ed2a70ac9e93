/*
 * Three members with implicit values 0, 1 and 2, in order.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal enum ReflectBlendOp
	{
		IsClosed,
		ReleaseAccess,
		CheckedFunc,
	}
}
