/*
 * Stores an int and a long that are fixed once the constructor has run.
 */
using FlexCel.Core;

#pragma warning disable 1591 

namespace FlexCel.Pdf
{
	#region PageCacheInfo
	internal struct TracedNode
	{
		public readonly int PostalCode;
		public readonly long Exprs;

		public TracedNode(int DeletedCount, long FillText)
		{
			PostalCode = DeletedCount;
			Exprs = FillText;
		}
	}
	#endregion
}
#pragma warning restore 1591 
