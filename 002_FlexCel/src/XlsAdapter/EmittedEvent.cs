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
		internal EmittedEvent(int ID, byte[] buff, TFormulaChain data) : base(ID, buff, data)
		{
		}
	}

}
