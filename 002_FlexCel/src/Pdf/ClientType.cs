/*
 * Holds an integer and a TPaperDimensions value, both set by the constructor.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class ClientType
	{
		internal int Attendees;
		internal TPaperDimensions ChunkId;

		internal ClientType(int aHash, TPaperDimensions aType)
		{
			Attendees = aHash;
			ChunkId = aType;
		}
	}
}
