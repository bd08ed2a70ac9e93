/*
 * Compresses bytes into Destination as a frame made of the two header bytes in CmfFlg, a deflate
 * body and a big-endian Adler-32 of the uncompressed input, and decompresses such frames.
 * CompareAndSet frames a whole buffer in one call. GetResultData and IsPlural append chunks
 * through the stream kept open in Compress while Adler holds the running checksum, and SetSelected
 * ends the frame.
 */
using System;
using System.IO;
using System.IO.Compression;
using FlexCel.Core;

#nullable disable
namespace  FlexCel.Core
{
	internal sealed class EmbossData : IDisposable
	{
		private static readonly byte[] CmfFlg = new byte[]{0x78, 0x9C};
		private DeflateStream? Compress;
		private uint Adler;

		private const int MOD_ADLER = 65521;

		private const int NMAX = 5552;

		internal void CompareAndSet(byte[] InData, int InOffset, Stream Destination)
		{
			Destination.Write(CmfFlg, 0, CmfFlg.Length);
			// leaveOpen is true, so disposing flushes the deflate body but keeps Destination open
			// for the checksum written next.
			using (DeflateStream ds = new DeflateStream(Destination, FlexCelConfig.PdfPngCompressionLevel, true))
				ds.Write(InData, InOffset, InData.Length - InOffset);
			Adler32(InData, InOffset, Destination);
		}

		internal void ExtendInfinite(byte[] InData, int InOffset, Stream Destination)
		{
			// Skips the two header bytes and the four trailing checksum bytes; the checksum is not
			// verified.
			using (MemoryStream Source = new MemoryStream(InData, InOffset + 2, InData.Length - InOffset - 2 - 4))
			using (DeflateStream Compress = new DeflateStream(Source, CompressionMode.Decompress, true))
				TypeDefinition.SetColorBgra(Compress, Destination);
		}

		internal void ConditionalAnd()
		{
		}

		internal void GetResultData(byte[] InData, int Offset, Stream Destination)
		{
			// The first chunk after construction or after SetSelected writes a new header and
			// restarts the checksum at 1.
			if (Compress == null)
			{
				Destination.Write(CmfFlg, 0, CmfFlg.Length);
				Compress = new DeflateStream(Destination, FlexCelConfig.PdfPngCompressionLevel, true);
				Adler = 1;
			}
			Compress.Write(InData, Offset, InData.Length - Offset);
			Adler = GetEvaluated(Adler, InData, Offset, InData.Length - Offset);
		}

		internal void IsPlural(byte[] InData, int Offset, int Count, Stream Destination)
		{
			if (Compress == null)
			{
				Destination.Write(CmfFlg, 0, CmfFlg.Length);
				Compress = new DeflateStream(Destination, FlexCelConfig.PdfPngCompressionLevel, true);
				Adler = 1;
			}
			Compress.Write(InData, Offset, Count);
			Adler = GetEvaluated(Adler, InData, Offset, Count);
		}

		internal void SetSelected(Stream Destination)
		{
			// Closing flushes the rest of the deflate body, so the checksum is written after it.
			if (Compress != null) Compress.Close();
			Compress = null;
			Adler32(Adler, Destination);
		}

		/// <summary>
		/// s1 and s2 are the checksum's low and high halves. The modulo runs once per NMAX bytes,
		/// which is few enough to keep both sums within 32 bits. Starting from 1 over bytes {1, 2},
		/// s1 becomes 2 then 4 and s2 becomes 2 then 6, giving 0x00060004.
		/// </summary>
		private static uint GetEvaluated(uint Adler, byte[] InData, int Offset, int Length)
		{
			if (InData == null) return 1;
			uint s1 = Adler & 0xffff;
			uint s2 = (Adler >> 16) & 0xffff;

			int k;
			while (Length > 0)
			{
				k = Length < NMAX ? Length : NMAX;
				Length -= k;

				for (;k > 0; k--)
				{
					s1 += InData[Offset];
					s2 += s1;
					Offset++;
				}
				s1 %= MOD_ADLER;
				s2 %= MOD_ADLER;
			}
			return (s2 << 16) | s1;
		}

		private static void Adler32(byte[] InData, int Offset, Stream Destination)
		{
			uint A = GetEvaluated(1, InData, Offset, InData.Length - Offset);
			Adler32(A, Destination);
		}

		/// <summary>
		/// Writes the high byte first, so 0x00060004 becomes 00 06 00 04.
		/// </summary>
		private static void Adler32(uint A, Stream Destination)
		{
			Destination.WriteByte((byte)((A >> 24) & 0xFF));
			Destination.WriteByte((byte)((A >> 16) & 0xFF));
			Destination.WriteByte((byte)((A >> 8) & 0xFF));
			Destination.WriteByte((byte)((A) & 0xFF));
		}
		#region IDisposable Members

		public void Dispose()
		{
			if (Compress != null)
                Compress.Dispose();
            GC.SuppressFinalize(this);
		}

		#endregion
	}
}
