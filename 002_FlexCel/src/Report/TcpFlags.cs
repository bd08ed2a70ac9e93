/*
 * A three-member report enum, explicitly numbered 0, 1 and 2.
 */
namespace FlexCel.Report
{
	internal enum TcpFlags
	{
		Sessions = 0,
		VarType = 1,
		TpType = 2
	}
}
