/*
 * RC4 cipher that rekeys every 1024 bytes, taking each block's key from the subclass's
 * TestQueryNin. FakeDnsEnv is the block currently keyed, and ViewCode is the stream position after
 * the last call. CheckColor uses them to reach any offset before Unassign transforms the data.
 * Encryption and decryption are the same operation.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using FlexCel.Core;

namespace FlexCel.XlsCrypto
{
	internal abstract class TRc4BlockCipher: FlexCel.XlsAdapter.SentinelType
	{
		#region Variables
		protected TRc4 FoldManager;
		private int FakeDnsEnv;
		private long ViewCode;
		protected byte[] Initial;
		private const int CommandDelete = 1024;
		#endregion

		#region Instance Methods
		protected TRc4BlockCipher()
		{
			FoldManager = new TRc4();
			// -1 means no block is keyed yet, which forces the first call to rekey.
			FakeDnsEnv = -1;
			ViewCode = 0;
		}

		internal override byte[] Unassign(byte[] data, long offset, int index, int count, int version)
		{
			// Only index..index+count is filled; all other bytes of the returned array stay zero.
			byte[] encData = new byte[data.Length];
            CheckColor(offset);

			Array.Copy(data, index, encData, index, count);

			int encIndex = index;
			long ctr = offset;
			int toEnc = count;
			// Example: offset 1000 and count 100 end in block 1. So 24 bytes use block 0, block 1
			// is then keyed, and the last 76 bytes use it.
			while (FakeDnsEnv != (ctr + toEnc) / CommandDelete)
			{
				int chunk = CommandDelete - (int)(ctr % CommandDelete);
				FoldManager.StartPlugins(encData, encIndex, chunk);
				encIndex += chunk;
				ctr += chunk;
				toEnc -= chunk;

				FakeDnsEnv++;
				TestQueryNin((uint)FakeDnsEnv, Initial);
			}
			FoldManager.StartPlugins(encData, encIndex, toEnc);

			ViewCode = offset + count;

			return encData;
		}

		internal override byte[] ImageSections(byte[] data, long offset, int index, int count, int version)
		{
			return Unassign(data, offset, index, count, version);
		}

		internal override byte UnquoteToken(byte valueToDecrypt, long offset, int version)
		{
			byte[] toDecr = new byte[] { valueToDecrypt };
			return ImageSections(toDecr, offset, 0, toDecr.Length, version)[0];
		}

		internal override ushort GetContructor(ushort valueToDecrypt, long offset, int version)
		{
			byte[] toDecr = BitConverter.GetBytes(valueToDecrypt);
			return BitConverter.ToUInt16(ImageSections(toDecr, offset, 0, toDecr.Length, version), 0);

		}

		internal override uint TestCommit(uint valueToDecrypt, long offset, int version)
		{
			byte[] toDecr = BitConverter.GetBytes(valueToDecrypt);
			return checked((uint)ByteArrayConverter.GetUInt32(ImageSections(toDecr, offset, 0, toDecr.Length, version), 0));

		}
		#endregion

		#region Abstract Methods
		protected abstract void TestQueryNin(uint block, byte[] initial);
		#endregion

		#region Private Methods
		private void CheckColor(long offset)
		{
			// Within the same block, skips the keystream forward from the last position. After a
			// block change, it rekeys and skips from the block start; for example, offset 1500
			// skips 476 bytes.
			int toDrop = (int)(offset - ViewCode);

            int fileBlock = (int)(offset / CommandDelete);
            if (fileBlock != FakeDnsEnv)
            {
                FakeDnsEnv = fileBlock;
                TestQueryNin((uint)fileBlock, Initial);
                toDrop = (int)(offset % CommandDelete)  ;
            }

			FoldManager.StartPlugins(null, 0, toDrop);
		}
		#endregion
	}
}
