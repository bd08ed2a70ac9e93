/*
 * Wraps a given key and integer in a NullAccessor with spin count and key size zeroed; its hooks
 * return input unchanged, give no block list and ignore CanDrop.
 */
using System.Security.Cryptography;

namespace FlexCel.XlsAdapter
{
	internal class DatePrompt: NullAccessor
	{
		public DatePrompt(byte[] key, int vector):
			base(false)
		{
			SpinCount = 0;
			KeySize = 0;
			JumpListRaw = vector;
			Plurals = key;
		}

		protected override byte[] GetBlockList(HashAlgorithm hashCrypty, byte[] key)
		{
			return null;
		}
		
		protected override byte[] GetShortType(HashAlgorithm hashCrypty, byte[] inputBytes)
		{
			return inputBytes;
		}

		public override void CanDrop(long freespace)
		{
		}
	}
}
