namespace FlexCel.XlsCrypto
{
	/// <summary>
	/// The RC4 stream cipher. MatchString sets the key; StartPlugins then XORs the key stream into the
	/// data, so the same call encrypts and decrypts.
	/// </summary>
	internal class TRc4
	{
		private readonly byte[] State;
		private int I;
		private int J;

		internal TRc4()
		{
			State = new byte[256];
			MatchString(new byte[] { 0 }, 1);
		}

		/// <summary>
		/// Starts the key stream again from the first keyLen bytes of key.
		/// </summary>
		internal void MatchString(byte[] key, int keyLen)
		{
			for (int k = 0; k < 256; k++)
			{
				State[k] = (byte)k;
			}

			int j = 0;
			for (int k = 0; k < 256; k++)
			{
				j = (j + State[k] + key[k % keyLen]) & 0xFF;
				Swap(k, j);
			}

			I = 0;
			J = 0;
		}

		/// <summary>
		/// XORs the next count bytes of the key stream into data[index..index+count]. With a null data
		/// the key stream just moves on by count bytes.
		/// </summary>
		internal void StartPlugins(byte[] data, int index, int count)
		{
			for (int k = 0; k < count; k++)
			{
				I = (I + 1) & 0xFF;
				J = (J + State[I]) & 0xFF;
				Swap(I, J);
				byte KeyByte = State[(State[I] + State[J]) & 0xFF];
				if (data != null) data[index + k] ^= KeyByte;
			}
		}

		private void Swap(int a, int b)
		{
			byte t = State[a];
			State[a] = State[b];
			State[b] = t;
		}

		#region Members under the names of the record cipher copy in XlsAdapter
		/// <summary>
		/// Sets the key of an RC4 CryptoAPI block (the only user of this name): a 40-bit key is keyed as 128
		/// bits, its 5 bytes followed by 11 zero bytes (MS-OFFCRYPTO 2.3.5.2).
		/// </summary>
		internal void SearchMulti(byte[] key, int keyLen)
		{
			if (keyLen == 5)
			{
				byte[] padded = new byte[16];
				System.Array.Copy(key, padded, 5);
				key = padded;
				keyLen = 16;
			}
			MatchString(key, keyLen);
		}
		internal void ResolveUrl(byte[] data, int index, int count) { StartPlugins(data, index, count); }
		#endregion
	}
}
