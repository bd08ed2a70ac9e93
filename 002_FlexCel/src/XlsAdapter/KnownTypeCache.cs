/*
 * Helpers for encryption and streams: they build an Aes from an encryption description, resize
 * byte arrays with padding, copy streams with an optional length cap, feed a stream into a target
 * in 8192-byte chunks, and fill buffers with cryptographic random bytes.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	internal static class KnownTypeCache
	{
		public const int Initobj = 4096;

		public static Aes SwitchOverBool(UshortParser Encryption)
		{
			Aes a;
			try
			{
				// If creating the CryptoServiceProvider implementation throws, the managed AES
				// implementation is used instead.
				a = new AesCryptoServiceProvider();
			}
			catch
			{
                a = new System.Security.Cryptography.AesManaged();
			}

			a.KeySize = GetKeySize(Encryption);
			
			a.Padding = Encryption.NoGrip;
			a.Mode = Encryption.SnPdata;

			return a;
			
		}

		private static int GetKeySize(UshortParser Encryption) 
		{
			switch (Encryption.Reader1)
			{
				case TEncryptionAlgorithm.AES_128:
					return 128;
				case TEncryptionAlgorithm.AES_192:
					return 192;
				case TEncryptionAlgorithm.AES_256:
					return 256;
				// Any other algorithm reports ErrNotSupportedEncryption; 0 comes back only if that
				// call returns.
				default:
					TSheetOptionsRecord.DecryptMessage(XlsErr.ErrNotSupportedEncryption);
					return 0;
			}
		}

		public static byte[] EscapesSpaces(byte[] Data, int Length, byte PadValue)
		{
			// Equal length returns the same array, not a new one; a 3-byte input asked for 5 gets
			// two PadValue bytes at the end, and a longer input is cut to Length.
			if (Data.Length == Length) return Data;
			byte[] b = new byte[Length];
			if (Data.Length < b.Length)
			{
				Array.Copy(Data, b, Data.Length);
				for (int i = Data.Length; i < b.Length; i++)
				{
					b[i] = PadValue;
				}
			}
			else Array.Copy(Data, b, b.Length);
			return b;
		}

		public static void CacheMidpoints(Stream Source, Stream Dest, long MaxLength)
		{
			byte[] Buffer = new byte[8192];
            int Read = Source.Read(Buffer, 0, Buffer.Length);

            while (Read > 0)
            {
                // MaxLength of zero or less turns the cap off; the cap counts bytes already in
                // Dest, so with MaxLength 10000 and an empty Dest the second 8192-byte read writes
                // only 1808 bytes.
                if (MaxLength > 0 && Dest.Length + Read > MaxLength)
                {
                    Dest.Write(Buffer, 0, (int)(MaxLength - Dest.Length));
                    return;
                }

                Dest.Write(Buffer, 0, Read);
                Read = Source.Read(Buffer, 0, Buffer.Length);
            }

		}

		internal static void UnselectAll(Stream Source, POSTAttribute Target)
		{
            byte[] Buffer = new byte[8192];
            int Read = Source.Read(Buffer, 0, Buffer.Length);

            while (Read> 0)
            {
                Target.GetHRESULT(Buffer, 0, Read);
                Read = Source.Read(Buffer, 0, Buffer.Length);
            }
		}

		public static byte[] PathFor(int Length)
		{
			byte[] Result=new byte[Length];
			RNGCryptoServiceProvider r=new RNGCryptoServiceProvider();
			r.GetBytes(Result);
			return Result;
		}

	}
}
