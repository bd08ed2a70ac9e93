/*
 * Six members with implicit values 0 through 5, in declaration order.
 */
using FlexCel.Core;


namespace FlexCel.Core
{
	internal enum NDebugger
	{
		Scanners,
		ResourceMan,
		Noinherit,
		Layer,
		RString,
		FirstCheckIn,
	}
}
