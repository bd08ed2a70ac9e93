/*
 * Byte-stream helpers for binary reading and writing. Read fills an exact byte count, Write32
 * writes a 32-bit value low byte first, and the remaining methods pass straight to the stream.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Core
{
	/// <summary>
	/// Class used to simplify Stream Operations. Some operations are way easier to write.
	/// </summary>
	[Keep]
	internal static class Sh
	{
		internal static void Read(Stream aStream, byte[] data, int iniOfs, int count)
		{
			Read(aStream, data, iniOfs, count, true);
		}

		/// <summary>
		/// Stream.Read may return fewer bytes than asked, so it loops. At end of stream it throws
		/// if nothing was read or ThrowOnEOF is set; otherwise it zero-fills the rest and stops.
		/// </summary>
		internal static void Read(Stream aStream, byte[] data, int iniOfs, int count, bool ThrowOnEOF)
		{
			int ofset = iniOfs;
			int cnt = count;
			while (cnt > 0)
			{
				int n = aStream.Read(data, ofset, cnt);
				if (n <= 0)
				{
					if (cnt == count || ThrowOnEOF) throw new EndOfStreamException(FlxMessages.GetString(FlxErr.ErrEofReached, cnt));

					//If we have read at least something, fill the rest with 0.
					for (int i = count - cnt; i < count; i++) data[iniOfs + i] = 0;
					n = cnt;
				}
				ofset += n;
				cnt -= n;
			}
		}

		internal static void Write(Stream aStream, byte[] data, int offset, int count)
		{
			aStream.Write(data, offset, count);
		}

		internal static void CopyStream(Stream Inf, Stream OutStream)
		{
			Inf.CopyTo(OutStream);
		}

		/// <summary>
		/// Writes little-endian: 0x01020304 becomes the bytes 04 03 02 01.
		/// </summary>
		internal static void Write32(Stream aStream, uint p)
		{
			aStream.WriteByte((byte)p);
			aStream.WriteByte((byte)(p >> 8));
            aStream.WriteByte((byte)(p >> 16));
			aStream.WriteByte((byte)(p >> 24));
		}

		internal static void WriteByte(Stream aStream, byte p)
		{
			aStream.WriteByte(p);
		}
	}
}
