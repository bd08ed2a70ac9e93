/*
 * Declares an internal enum whose four members take implicit int values 0 to 3.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	internal enum AddressType
	{
		PlusAssign, CorILFrame, ForceDefault, LogFinal
	}
}
