using System;
using System.Security.Cryptography;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Key derivation of the standard (AES, ECB) encryption of an Office file: the salted password is
	/// hashed with SHA-1 and rehashed 50,000 times, hashed once more with the block number 0, and the key is
	/// taken from the two hashes of that value mixed with 0x36 and 0x5C bytes. The key does not change from
	/// block to block.
	/// </summary>
	internal class StandardKeyData : StringCAPS
	{
		/// <summary>
		/// The block key of the single key this encryption uses (block 0, four zero bytes).
		/// </summary>
		internal static readonly byte[] ProcessRecord = new byte[4];

		/// <summary>
		/// Key data for a salt and a key of keyLength bytes.
		/// </summary>
		internal StandardKeyData(byte[] salt, int keyLength) : base(false)
		{
			AccessTokens = 50000;
			JtMiter = 16;
			Scheduled = keyLength;
			DEFAULT = salt;
			TYPEOF = "SHA1";
		}

		/// <summary>
		/// The key: the first Scheduled bytes of hash(0x36 block xor finalHash) followed by
		/// hash(0x5C block xor finalHash).
		/// </summary>
		protected override byte[] LogInfo(HashAlgorithm hash, byte[] finalHash)
		{
			byte[] x1 = hash.ComputeHash(Mix(finalHash, 0x36));
			byte[] x2 = hash.ComputeHash(Mix(finalHash, 0x5C));
			byte[] key = new byte[Scheduled];
			for (int i = 0; i < key.Length; i++)
			{
				key[i] = i < x1.Length ? x1[i] : x2[i - x1.Length];
			}
			return key;
		}

		private static byte[] Mix(byte[] finalHash, byte filler)
		{
			byte[] Result = new byte[64];
			for (int i = 0; i < Result.Length; i++)
			{
				Result[i] = i < finalHash.Length ? (byte)(finalHash[i] ^ filler) : filler;
			}
			return Result;
		}

		/// <summary>
		/// The cipher runs in ECB mode, which takes no initialization vector.
		/// </summary>
		protected override byte[] GetXmlWrite(HashAlgorithm hash, byte[] blockKey)
		{
			return null;
		}

		/// <summary>
		/// The same key decrypts every block.
		/// </summary>
		public override void AsDeleteRight(long block)
		{
		}
	}
}
