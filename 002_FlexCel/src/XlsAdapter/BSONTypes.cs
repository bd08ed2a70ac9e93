/*
 * Adds no members; only forwards its constructor arguments to DropModel.
 */
namespace FlexCel.XlsAdapter
{
	internal class BSONTypes: DropModel
	{
		#region Constructors
		
		internal BSONTypes(int nStart, byte[] aBuff, VBLexerMemento aAnchor): base(nStart, aBuff, aAnchor)
		{
		}

		#endregion
	}
}
