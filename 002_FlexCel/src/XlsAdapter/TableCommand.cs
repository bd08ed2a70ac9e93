namespace FlexCel.XlsAdapter
{
    ///<summary>
    ///TableCommand
    /// </summary>
    internal class TableCommand:ToplevelBlock
	{
		/// <summary>
		/// Serializes this record on top of a byte array.
		/// </summary>
		internal TableCommand(int ID, byte[] buff, TFormulaChain data) : base(ID, buff, data)
		{
		}
	}
}
