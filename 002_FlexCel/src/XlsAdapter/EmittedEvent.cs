using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	///<summary>
	///EmittedEvent
	/// </summary>
	internal class EmittedEvent: ToplevelBlock
	{
		/// <summary>
		/// Serializes this record on top of a byte array.
		/// </summary>
		internal EmittedEvent(int ID, byte[] buff, DbiDbgHdr data) : base(ID, buff, data)
		{
		}
	}

}
