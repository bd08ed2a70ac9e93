namespace FlexCel.XlsAdapter
{
	///<summary>
	///AsyncTagger
	/// </summary>
	internal class AsyncTagger:ToplevelBlock
	{
		/// <summary>
		/// Serializes this record on top of a byte array.
		/// </summary>
		internal AsyncTagger(int ID, byte[] buff, TFormulaChain data) : base(ID, buff, data)
		{
		}
	}
}
