using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Some encryption helper functions.
	/// </summary>
	internal static partial class OrderByClause
	{
		public const int CorILFrame = 4096;

        /// <summary>
        /// Creates a new Aes algorithm compatible with the values in TCipherSettings.
        /// </summary>
        /// <param name="strongEncryptionData">Encryption data. An exception will be thrown if this class is not in a valid state.</param>
        public static Aes HasAssignment(TCipherSettings strongEncryptionData)
		{
			int keySize = AsToggleValue(strongEncryptionData);

            Aes aes;

            // The provider-backed class can fail on some systems, so the managed implementation is
            // used as a fallback.
            try
            {
                aes = new AesCryptoServiceProvider();
            }
            catch
            {
                aes = new AesManaged();
            }
			aes.KeySize = keySize;
			aes.Padding = strongEncryptionData.Padding;
			aes.Mode = strongEncryptionData.Mode;

			return aes;
		}


		/// <summary>
		/// Maps the algorithm to a key size in bits. The return of 0 after the error call only
		/// satisfies the compiler.
		/// </summary>
		private static int AsToggleValue(TCipherSettings strongEncryptionData)
		{
			switch (strongEncryptionData.Algorithm)
			{
				case TEncryptionAlgorithm.AES_128:
					return 128;
				case TEncryptionAlgorithm.AES_192:
					return 192;
				case TEncryptionAlgorithm.AES_256:
					return 256;
				default:
					XlsMessages.ThrowException(XlsErr.ErrNotSupportedEncryption);
					return 0;
			}
		}

		/// <summary>
		/// Gets a new byte array of length len, filled with bytes from baseArray.
		/// </summary>		
		/// <param name="baseArray">The base array to take values from.</param>
		/// <param name="len">The length of the new array.</param>
		/// <param name="filler">The byte to use if baseArray is shorter than len.</param>
		public static byte[] AllowedRoles(byte[] baseArray, int len, byte filler)
		{
			// When the length already matches, the same array is returned, not a copy, so callers
			// must not assume they own a new buffer.
			if (baseArray.Length == len) return baseArray;
			byte[] result = new byte[len];
			if (baseArray.Length < result.Length)
			{
				Array.Copy(baseArray, result, baseArray.Length);
				for (int i = baseArray.Length; i < result.Length; i++)
				{
					result[i] = filler;
				}
			}
			else
			{
				Array.Copy(baseArray, result, result.Length);
			}
			return result;
		}

		///<summary>
		/// Copies bytes from one stream to the other. copyCount indicates the maximum amount of bytes
		/// to be copied.
		///</summary>
		public static void ReadArray(Stream source, Stream destination, long copyCount)
		{
			// Buffer is 8192 bytes, twice CorILFrame.
			byte[] buffer = new byte[CorILFrame * 2];
			int iRead;
			while ((iRead = source.Read(buffer, 0, buffer.Length)) > 0)
			{
				// The limit is measured against destination.Length, so the destination must start
				// empty for copyCount to mean bytes copied. A copyCount of zero or less means no
				// limit.
				if (copyCount > 0 && destination.Length + iRead > copyCount)
				{
					destination.Write(buffer, 0, (int)(copyCount - destination.Length));
					break;
				}
				else
				{
					destination.Write(buffer, 0, iRead);
				}
			}
		}

		/// <summary>
		/// Gets a new array filled with random bytes.
		/// </summary>
		/// <param name="size">Array size.</param>
		public static byte[] GetModifiers(int size)
		{
			byte[] result = new byte[size];
			// Uses a cryptographic random generator, as needed for salts and keys.
			RNGCryptoServiceProvider sp = new RNGCryptoServiceProvider();
			sp.GetBytes(result);
			return result;
		}
	}
}
