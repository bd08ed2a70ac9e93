namespace FlexCel.XlsAdapter
{
	///<summary>
	///StartHost
	/// </summary>
	internal class StartHost:ToplevelBlock
	{
		/// <summary>
		/// Serializes this record on top of a byte array.
		/// </summary>
		internal StartHost(int ID, byte[] buff, TFormulaChain data) : base(ID, buff, data)
		{
		}
	}
}
