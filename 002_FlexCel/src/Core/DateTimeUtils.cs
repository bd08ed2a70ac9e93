/*
 * Holds an int and a long, both set by the constructor.
 */
namespace FlexCel.Core
{
	internal struct DateTimeUtils
	{
		public int Loaded;
		public long SendingLock;

		public DateTimeUtils(int CausesDirty, long FireCount)
		{
			Loaded = CausesDirty;
			SendingLock = FireCount;
		}
	}
}
