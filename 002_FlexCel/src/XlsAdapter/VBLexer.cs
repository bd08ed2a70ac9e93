namespace FlexCel.XlsAdapter
{
	///<summary>
	///VBLexer
	/// </summary>
	internal class VBLexer : ToplevelBlock
	{
		/// <summary>
		/// Serializes this record on top of a byte array.
		/// </summary>
		internal VBLexer(int ID, byte[] buff, TFormulaChain data) : base(ID, buff, data)
		{
		}
	}
}
