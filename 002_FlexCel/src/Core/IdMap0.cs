/*
 * Packs two versions into one long id: shapeVersion shifted 16 bits left plus serverVersion;
 * TestOkOne splits it back. Shape 2, server 5 give 131077.
 */
namespace FlexCel.Core
{
	internal static class IdMap0
	{
		internal static long SetSnapshot(int shapeVersion, int serverVersion)
		{
			return checked(((long)shapeVersion << 16) + serverVersion);
		}

		internal static void TestOkOne(long id, out int shapeVersion, out int serverVersion)
		{
			// Only the low 16 bits are read, so serverVersion round-trips only within 0 to 65535.
			serverVersion = checked((int)(id & 0xFFFF));
			shapeVersion = checked((int)(id >> 16));
		}

	}
}
