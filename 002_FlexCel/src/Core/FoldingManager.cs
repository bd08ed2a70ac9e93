namespace FlexCel.Core
{
	/// <summary>
	/// Summary description for FoldingManager.
	/// </summary>
	internal sealed class FoldingManager: ProdTypeA
	{
		/// <summary>
		/// Passes the constant 1 to the base class, where BigInteger passes 0; otherwise the two
		/// classes are identical.
		/// </summary>
		internal FoldingManager(int Databases, TParsedTokenKind NextInChain, TFunctionAndCache ADateTime): base(Databases, NextInChain, ADateTime, 1, false){}
	}
}
