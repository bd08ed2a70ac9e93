/*
 * Produces zlib data: a two-byte header, a raw deflate stream, and a big-endian Adler-32 of the
 * uncompressed bytes. GetStats does this in one call for a whole buffer. GetFavorites and
 * HandleWhere instead write chunks through a DeflateStream kept in a field; the first chunk writes
 * the header and creates that stream, and each chunk updates a running Adler-32. BuildAttempt then
 * closes the deflate stream and writes the checksum, and it must follow the last chunk.
 * ReadSections works the other way: it skips the header and checksum and inflates the rest.
 */
#nullable disable
using System;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using FlexCel.Core;
using System.IO.Compression;

namespace FlexCel.Core
{
    /// <summary>
    /// Compress a stream to a zlib format.
    /// </summary>
	internal sealed class DatabaseTarget : IDisposable
	{
		/// <summary>
		/// Open only between the first streamed chunk and BuildAttempt; null means the next chunk
		/// starts a new zlib stream.
		/// </summary>
		[Keep]
		private DeflateStream Deflater = null;
		/// <summary>
		/// Running checksum of the streamed chunks, reset to 1 whenever a new stream starts.
		/// </summary>
		private uint Adler = 0;
		private static readonly byte[] ZlibHeader = new byte[]{0x78, 0x9c};
        /// <summary>
        /// The deflate stream is opened with leaveOpen, so OutStream stays usable for the checksum
        /// written after the deflate stream is closed.
        /// </summary>
        internal void GetStats(byte[] data, int offset, [Keep] Stream OutStream)
        {
            OutStream.Write(ZlibHeader, 0, ZlibHeader.Length);
            using (var Deflater1 = new DeflateStream(OutStream, FlexCelConfig.PdfPngCompressionLevel, true))
            {
                Deflater1.Write(data, offset, data.Length - offset);
            }

            WriteChecksum(data, offset, OutStream);
        }

		/// <summary>
		/// Expects the bytes from offset onward to be a complete zlib stream: the two header bytes
		/// are skipped, the four trailing checksum bytes are left out, and the rest is inflated
		/// into output.
		/// </summary>
		internal void ReadSections(byte[] data, int offset, Stream output)
		{
			using (MemoryStream st = new MemoryStream(data, offset + 2, data.Length - offset - 2 - 4))
				using (var Zip = new DeflateStream(st, CompressionMode.Decompress, true))
				{
					Sh.CopyStream(Zip, output);
				}
		}
    
		internal void AddChange()
		{
		}

		internal void GetFavorites(byte[] data, int offset, [Keep] Stream OutStream)
		{
			if (Deflater == null)
			{
				OutStream.Write(ZlibHeader, 0, ZlibHeader.Length);
				Deflater = new DeflateStream(OutStream, FlexCelConfig.PdfPngCompressionLevel, true);
				Adler = 1;
			}

			Deflater.Write(data, offset, data.Length - offset);
			Adler = Adler32(Adler, data, offset, data.Length - offset);
		}

		/// <summary>
		/// Same as GetFavorites, but for count bytes from offset instead of the rest of the array.
		/// </summary>
		internal void HandleWhere(byte[] data, int offset, int count, [Keep] Stream OutStream)
		{
			if (Deflater == null)
			{
				OutStream.Write(ZlibHeader, 0, ZlibHeader.Length);
				Deflater = new DeflateStream(OutStream, FlexCelConfig.PdfPngCompressionLevel, true);
				Adler = 1;
			}

			Deflater.Write(data, offset, count);
			Adler = Adler32(Adler, data, offset, count);
		}

		/// <summary>
		/// Closing the deflate stream flushes its last block before the checksum bytes follow; the
		/// next chunk after this begins a new zlib stream.
		/// </summary>
		internal void BuildAttempt(Stream output)
		{
			if (Deflater != null)Deflater.Close();
			Deflater = null;
			WriteBigEndian(output, Adler);
		}

		/// <summary>
		/// Adler-32 constants: sums are reduced modulo 65521, and the reduction is put off for at
		/// most 5552 bytes, the most that keeps s2 within 32 bits.
		/// </summary>
		private const Int32 AdlerBase = 65521, AdlerNMax = 5552;
		/// <summary>
		/// Continues an Adler-32 from a previous value, with 1 as the start. s1 sums the bytes and
		/// s2 sums the successive s1 values; for a single byte of value 1 starting from 1, s1 = 2
		/// and s2 = 2, which gives 0x00020002. Null data returns 1.
		/// </summary>
		private static uint Adler32(uint adler, byte[] data, int offset, long count)
		{
			if (data == null)
			{
				return 1;
			}

			unchecked
			{
				uint s1 = adler & 0xffff;
				uint s2 = (adler >> 16) & 0xffff;
				int n;
				int k = offset;
				while (count > 0)
				{
					n = (int)(count < AdlerNMax ? count : AdlerNMax);
					count -= n;
					while (n-- > 0)
					{
						s1 += data[k];
						s2 += s1;
						k++;
					}
					s1 %= (uint)AdlerBase;
					s2 %= (uint)AdlerBase;
				}
				return (s2 << 16) | s1;
			}
		}

		private static void WriteChecksum(byte[] data, int offset, Stream output)
		{

			uint adler32 = Adler32(1, data, offset, data.Length - offset);


			WriteBigEndian(output, adler32);
		}

		/// <summary>
		/// Most significant byte first, as zlib stores the checksum: 0x00020002 is written as 00 02
		/// 00 02.
		/// </summary>
		private static void WriteBigEndian(Stream output, uint value)
		{
			output.WriteByte((byte)((value >> 24) & 0xff));
			output.WriteByte((byte)((value >> 16) & 0xff));
			output.WriteByte((byte)((value >> 8) & 0xff));
			output.WriteByte((byte)(value & 0xff));
		}

		#region IDisposable Members

		/// <summary>
		/// Disposes an unfinished streamed deflate stream without writing a checksum.
		/// </summary>
		public void Dispose()
		{
			if (Deflater != null) Deflater.Dispose();
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
