namespace FlexCel.XlsAdapter
{
	///<summary>
	///ModelDto2
	/// </summary>
	internal class ModelDto2:ToplevelBlock
	{
		/// <summary>
		/// Serializes this record on top of a byte array.
		/// </summary>
		internal ModelDto2(int ID, byte[] buff, TFormulaChain data) : base(ID, buff, data)
		{
		}
	}
}
