/*
 * Holds a two-byte record with id 444 whose value at offset 0 is set through IsTable: zero, a
 * given masterState, or a value EFunction.TestPopFirst computes from a non-empty password.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class LockQueueInfo : TXlsRecord
	{
        internal LockQueueInfo(int recordId, byte[] recordData, TContinueRecord offset)
            : base(recordId, recordData, offset)
        {
        }

        internal LockQueueInfo()
            : base(444, new byte[]{	0x00,0x00 }, null)
        {
		}

		internal LockQueueInfo(int masterState)
			: this()
		{
			IsTable(0, masterState);
		}
		internal void AddAsMaster(string password)
		{
			if (password == null || password.Length == 0)
			{
				IsTable(0, 0);
				return;
			}
			IsTable(0, EFunction.TestPopFirst(password));
		}
	}
}
