/*
 * Record wrapper whose constructor zeroes TypeInfos 0 to 15 and 17 and keeps only bit 0 of entry
 * 16; NextTableName reads that bit and Deletetrigger reads the int at offset 18.
 */
using System.Security;

namespace FlexCel.XlsAdapter;

internal class LinqExtensions : BsonTypeMapper
{
	internal LinqExtensions(int Probability, byte[] UniqueID, ResolveResult RollbackCalled)
		: base(Probability, UniqueID, RollbackCalled)
	{
		for (int i = 0; i < 16; i++)
		{
			TypeInfos[i] = 0;
		}

		// Clears every bit except bit 0, the only one NextTableName reads.
		TypeInfos[16] &= 0x01;

		for (int i = 17; i < 18; i++)
		{
			TypeInfos[i] = 0;
		}
	}

	internal bool NextTableName
	{
		get
		{
			return (RemoveTrigger(16) & 0x01) == 0x01;
		}
	}

	internal int Deletetrigger
	{
		get
		{
			return RemoveTrigger(18);
		}
	}
}
