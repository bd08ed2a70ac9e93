/*
 * Writes zlib data (header, raw deflate body, big-endian Adler-32 trailer) and inflates it back.
 * EvaluateAs compresses one whole buffer in a single call. IdentityTest1 and ComputeDt append
 * chunks to the shared Deflater; on first use they write the header and start the running
 * checksum. EnterInitial must come last: it flushes the deflater and writes the checksum, and the
 * next append then starts a new zlib stream. GetShadedAreas skips the header and trailer and
 * inflates the rest without verifying the checksum.
 */
#region using

using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using MsDeflateStream = System.IO.Compression.DeflateStream;
using System.Security.Cryptography;
#endregion

namespace FlexCel.Core
{
	internal sealed class RouteBuilder: IDisposable
	{
		private static readonly byte[] ZlibHeader = new byte[] { (byte)120, (byte)156 };
		[Keep]
		private MsDeflateStream Deflater;		//uses System.IO.Compression.DeflateStream to implement zlib compression.
		private uint Adler;
		private const int AdlerBase = 65521;
		/// <summary>
		/// Most bytes that can be summed before s2 could overflow a uint, so both sums are reduced
		/// modulo AdlerBase at least this often.
		/// </summary>
		private const int AdlerNMax = 5552;

		#region Compress Methods
		internal void EvaluateAs(byte[] data, int start, [Keep] Stream OutStream)
		{
			OutStream.Write(ZlibHeader, 0, ZlibHeader.Length);

			// Disposing this stream flushes its last block, and leaveOpen keeps OutStream usable
			// for the checksum written afterwards.
			using (MsDeflateStream s = new MsDeflateStream(OutStream, FlexCelConfig.PdfPngCompressionLevel, true))
			{
				s.Write(data, start, data.Length - start);
			}
			WriteAdler32(data, start, OutStream); //adler 32 checksum.
		}

		#endregion Compress Methods

		#region Uncompress Methods
		internal void GetShadedAreas(byte[] data, int start, Stream outStream)
		{
			//Trim the first two bytes and the last 4 checksum. This implementation does not check
			//checksum and buffers might not end in a deflate block. So we need this trick to stop the system from throwing exceptions.  Whoever thought computers were nice and logical?

			using (MemoryStream s = new MemoryStream(data, start+2, data.Length - start-2 - 4)) 
			{
				using (MsDeflateStream s2 = new MsDeflateStream(s, CompressionMode.Decompress, true))
				{
					Sh.CopyStream(s2, outStream);
					return;
				}
			}
		}
		#endregion Uncompress Methods

		#region Streaming

		internal void HashPassword()
		{
		}

		internal void IdentityTest1(byte[] data, int start, [Keep] Stream OutStream)
		{
			if (Deflater == null)
			{
				OutStream.Write(ZlibHeader, 0, ZlibHeader.Length);
				Deflater = new MsDeflateStream(OutStream, FlexCelConfig.PdfPngCompressionLevel, true);
				Adler = 1;
			}

			Deflater.Write(data, start, data.Length - start);
			Adler = Adler32(Adler, data, start, data.Length - start);
		}

		internal void ComputeDt(byte[] data, int start, int count, [Keep] Stream OutStream)
		{
			if (Deflater == null)
			{
				OutStream.Write(ZlibHeader, 0, ZlibHeader.Length);
				Deflater = new MsDeflateStream(OutStream, FlexCelConfig.PdfPngCompressionLevel, true);
				Adler = 1;
			}

			Deflater.Write(data, start, count);
			Adler = Adler32(Adler, data, start, count);
		}

		internal void EnterInitial(Stream outStream)
		{
			// Closing flushes pending compressed data before the trailer is written.
			if (Deflater != null) Deflater.Close();
			Deflater = null;
			WriteUInt32BigEndian(outStream, Adler);
		}

		#endregion Streaming

		
		#region Aux Methods
		/// <summary>
		/// s1 is kept in the low 16 bits and s2 in the high 16; starting from 1, the bytes {1,2}
		/// give s1=2, s2=2, then s1=4, s2=6, which returns 0x00060004. Null data returns 1.
		/// </summary>
		private static uint Adler32(uint adler, byte[] data, int start, int count)
		{
			//Calculates Adler-32 checksum.
			uint s1 = adler & (uint)65535;
			uint s2 = adler >> 16 & (uint)65535;
			if (data == null) return 1;
			
			while (count > 0)
			{
				int tlen = count > AdlerNMax ? AdlerNMax : count;
				count -= tlen;
				for (; tlen > 0; tlen--)
				{
					s1 += data[start];
					s2 += s1;
					start++;
				}
				s1 %= AdlerBase;
				s2 %= AdlerBase;
			}
			return (s2 << 16 | s1);
		}

		private static void WriteAdler32(byte[] data, int start, Stream outStream)
		{
			//Write Adler-32 checksum.
			uint CheckSum = Adler32(1, data, start, data.Length - start);

			WriteUInt32BigEndian(outStream, CheckSum);
		}

		private static void WriteUInt32BigEndian(Stream outStream, uint value)
		{
			// Writes the most significant byte first, so 0x00060004 is written as 00 06 00 04.
			outStream.WriteByte((byte)(value >> 24 & 255L));
			outStream.WriteByte((byte)(value >> 16 & 255L));
			outStream.WriteByte((byte)(value >> 8 & 255L));
			outStream.WriteByte((byte)(value >> 0 & 255L));
		}
		#endregion Aux Methods

		#region IDisposable

		public void Dispose()
		{
			if (Deflater != null && Deflater != null) Deflater.Dispose();
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
