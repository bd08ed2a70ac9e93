namespace FlexCel.XlsAdapter
{
	///<summary>
	///SubDictionary
	/// </summary>
	internal class SubDictionary:ToplevelBlock
	{
		/// <summary>
		/// Serializes this record on top of a byte array.
		/// </summary>
		internal SubDictionary(int ID, byte[] buff, TFormulaChain data) : base(ID, buff, data)
		{
		}
	}
}
