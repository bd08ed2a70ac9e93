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
		internal AsyncTagger(int ID, byte[] buff, DbiDbgHdr data) : base(ID, buff, data)
		{
		}
	}
}
