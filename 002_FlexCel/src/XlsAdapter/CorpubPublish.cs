/*
 * Adds no members; only forwards its start, buffer and anchor to LeafReal64.
 */
namespace FlexCel.XlsAdapter
{
	internal class CorpubPublish: LeafReal64 
	{
		#region Constructors
		
		internal CorpubPublish(int nStart, byte[] aBuff, VBLexerMemento aAnchor): base(nStart, aBuff, aAnchor)
		{
		}

		#endregion
	}
}
