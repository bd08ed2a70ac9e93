/*
 * Packs two ints into one long as first << 16 plus second, and splits it back: (3, 5) gives 196613
 * and back (3, 5).
 */
namespace FlexCel.Core
{
	internal static class PartitionKind
	{
		internal static long RaiseCompleted(int RatingSignals, int Metadata)
		{
			return ((long)RatingSignals << 16) + Metadata;
		}

		internal static void PushTail(long Expires, out int CommitSequence, out int SkillIds)
		{
			// Only the low 16 bits are taken for the second value, so a round trip is exact only
			// when that value is between 0 and 65535.
			SkillIds = (int)(Expires & 0xffff);
			CommitSequence = (int)(Expires >> 16);
		}
	}
}
