/*
 * Stores a pair of ints that is fixed once the constructor has run.
 */
using FlexCel.Core;

#pragma warning disable 1591 

namespace FlexCel.Pdf
{
	#region ErrPos
	

	internal struct ThrowUtil
	{
		public readonly int Persisted;
		public readonly int CursorZoomOut;

		public ThrowUtil(int GroupHeight, int Issuer)
		{
			Persisted = GroupHeight;
			CursorZoomOut = Issuer;
		}
	}
	#endregion
}
#pragma warning restore 1591 
