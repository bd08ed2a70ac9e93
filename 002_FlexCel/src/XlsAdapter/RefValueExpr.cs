namespace FlexCel.XlsAdapter
{
	///<summary>
	///RefValueExpr
	/// </summary>
	internal class RefValueExpr: ToplevelBlock
	{
		/// <summary>
		/// Serializes this record on top of a byte array.
		/// </summary>
		internal RefValueExpr(int ID, byte[] buff, TFormulaChain data) : base(ID, buff, data)
		{
		}
	}
}
