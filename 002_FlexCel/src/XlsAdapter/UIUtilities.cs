namespace FlexCel.XlsAdapter
{
	///<summary>
	///UI Utilities
	/// </summary>
	internal class UIUtilities:ToplevelBlock
	{
		/// <summary>
		/// Serializes this record on top of a byte array.
		/// </summary>
		internal UIUtilities(int ID, byte[] buff, TFormulaChain data) : base(ID, buff, data)
		{
		}
	}
}
