/*
 * Subclass of TcpCommand with no members of its own; its constructor only forwards its three
 * arguments to the base.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Represents a EnumTypeCon.
	/// </summary>
	internal class Mapper: TcpCommand 
	{
		#region constructors
        internal Mapper(int CommandMode, byte[] UseCheckpoints, SQLiteCommand CaretBlinkTime): 
            base (CommandMode, UseCheckpoints, CaretBlinkTime){}

		#endregion
	}
}
