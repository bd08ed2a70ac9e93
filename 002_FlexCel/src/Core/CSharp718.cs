using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The MD5 hash of a whole message, for when the framework's MD5 can't be used. It pads the
	/// message (0x80, zeros and the length in bits, low byte first) and runs each 64-byte block
	/// through the MD5 compression of <see cref="FlexCel.XlsCrypto.TMd5"/>.
	/// </summary>
	internal sealed class CSharp718 : IDisposable
	{
		private FlexCel.XlsCrypto.TMd5 Compression;

		internal CSharp718()
		{
			Compression = new FlexCel.XlsCrypto.TMd5();
		}

		/// <summary>
		/// Returns the 16-byte MD5 digest of Data. An object hashes one message only.
		/// </summary>
		internal byte[] ComRelease(byte[] Data)
		{
			int FullBlocks = Data.Length / 64;
			for (int i = 0; i < FullBlocks; i++)
			{
				Compression.WriteBody(Data, i * 64, 64);
			}

			int Rest = Data.Length - FullBlocks * 64;
			byte[] Tail = new byte[Rest < 56 ? 64 : 128];
			Array.Copy(Data, FullBlocks * 64, Tail, 0, Rest);
			Tail[Rest] = 0x80;
			long BitLength = (long)Data.Length * 8;
			for (int i = 0; i < 8; i++)
			{
				Tail[Tail.Length - 8 + i] = (byte)(BitLength >> (8 * i));
			}

			for (int i = 0; i < Tail.Length; i += 64)
			{
				Compression.WriteBody(Tail, i, 64);
			}

			return Compression.PortInUse();
		}

		public void Dispose()
		{
			Compression.Dispose();
		}
	}
}
