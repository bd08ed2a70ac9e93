/*
 * Declares two small internal enums and a struct that pairs jagged int arrays with EventReference
 * values.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal enum GeneralItem: int
	{
		Snapshots,
		SourceSpec,
		Resources,
		Storey
	}


	internal enum ArrayChunk
	{
		Interrupted,
		DirectCall,
	}


	internal struct HomeEndpoint
	{
		public int[][] Operations;
		public EventReference[] Epochs;
	}
}
