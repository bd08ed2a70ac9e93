/*
 * Holds a list of GoogleClient values; the second constructor starts it with exactly one entry
 * built from a byte array and one number.
 */
using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class Invocation
	{
		public readonly List<GoogleClient> Summary;


		public Invocation()
		{
			Summary = new List<GoogleClient>();
		}

		public Invocation(byte[] ChunkHandle, double keepalive)
		{
			Summary = new List<GoogleClient>(1);
			Summary.Add(new GoogleClient(ChunkHandle, keepalive));
		}
	}
}
