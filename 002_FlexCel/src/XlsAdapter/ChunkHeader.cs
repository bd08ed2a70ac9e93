/*
 * A node that pairs one FileMetadata with a link to another ChunkHeader, so nodes can form a
 * chain.
 */
namespace FlexCel.XlsAdapter
{
	class ChunkHeader
	{
		public FileMetadata TakeWhile;
		public ChunkHeader LoopCondition;
	}

}
