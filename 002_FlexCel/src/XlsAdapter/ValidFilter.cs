/*
 * Adds no members; only forwards its constructor arguments to LeafReal64.
 */
namespace FlexCel.XlsAdapter
{
	internal class ValidFilter: LeafReal64 
	{
		#region Constructors
		
		internal ValidFilter(int nStart, byte[] aBuff, VBLexerMemento aAnchor): base(nStart, aBuff, aAnchor)
		{
		}

		#endregion
	}
}
