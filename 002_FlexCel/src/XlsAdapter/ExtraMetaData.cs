/*
 * Exposes two read-only long values taken through VisitNewArray at offsets 0 and 4. The
 * constructor only forwards to LeafReal64.
 */
namespace FlexCel.XlsAdapter
{
	internal class ExtraMetaData: LeafReal64 
	{
		#region Constructors
		
		internal ExtraMetaData(int nStart, byte[] aBuff, VBLexerMemento aAnchor): base(nStart, aBuff, aAnchor)
		{
		}

		#endregion

		#region Properties
		internal long OpenTime
		{
			 get
			 {
				return VisitNewArray(0);
			 }
		}
		internal long HasYield
		{			
			 get
			 {
				return VisitNewArray(4);
			 }
		}
		#endregion
	}
}
