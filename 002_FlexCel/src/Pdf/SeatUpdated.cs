/*
 * Stores a fixed-size byte array split into 64 KB pages, so no single array has to hold all of it.
 * Reads, writes, decoding and copies all go through ForEachChunk, which splits a span at page
 * boundaries. Because this is a struct, copies share the same page arrays.
 */
using System;
using System.IO;
using FlexCel.Core;
#pragma warning disable 1591

namespace FlexCel.Pdf
{
    internal struct SeatUpdated
    {
		public const int PageBlob = 0x10000;
		private readonly int TotalSize;
		private readonly byte[][] Buffers;

		public SeatUpdated(int size)
		{
			this.TotalSize = size;
			// The page count is (size - 1) / 64K + 1, and the last page holds the rest. So 150000
			// bytes give three pages, the last of 18928; 65536 gives one full page; 0 gives one
			// empty page.
			Buffers = new byte[BufferCount(size)][];
			for (int i = 0; i < Buffers.Length - 1; i++)
			{
				Buffers[i] = new byte[PageBlob];
			}
			Buffers[Buffers.Length - 1] = new byte[(size - 1) % PageBlob + 1];
		}

		public SeatUpdated(byte[] data) : this(data.Length)
		{
			for (int i = 0; i < Buffers.Length - 1; i++)
			{
				Array.Copy(data, PageBlob * i, Buffers[i], 0, PageBlob);
			}
			Array.Copy(data, PageBlob * (Buffers.Length - 1), Buffers[Buffers.Length - 1], 0, Buffers[Buffers.Length - 1].Length);
		}


		private static int BufferCount(int size)
		{
			return (size - 1) / PageBlob + 1;
		}

		public long MapFunction
		{
			get { return TotalSize; }
		}


		public byte this[long offset]
		{
			get
			{
				return Buffers[offset / PageBlob][offset % PageBlob];
			}
		}

		/// <summary>
		/// Reads with one Stream.Read call into page 0 only, which Example uses as its window.
		/// </summary>
		internal void ReadInt32(Stream stream, int count)
		{
			stream.Read(Buffers[0], 0, count);
		}

        internal bool CastNegation(byte[] header)
        {
            return FlexCel.Core.GeoJsonPoint.AsText(header, Buffers[0], 0);
        }

		public string CanBeVolatile(int StreamPos, int ByteCount)
        {
			int buffer = StreamPos / PageBlob;
			int pos = StreamPos % PageBlob;

			// A span inside one page is decoded in place; otherwise it is first gathered into a
			// new array.
			if (pos + ByteCount <= Buffers[buffer].Length)
			{
				return System.Text.Encoding.BigEndianUnicode.GetString(Buffers[buffer], pos, ByteCount);
			}
			byte[] bytes = new byte[ByteCount];
			ReadBytes(bytes, StreamPos, 0, ByteCount);
			
			return System.Text.Encoding.BigEndianUnicode.GetString(bytes, 0, bytes.Length);
		}

		private void ReadBytes(byte[] data, int position, int dataOffset, int count)
		{
			ForEachChunk(position, count, delegate(byte[] chunk, int chunkPos, int done, int size)
			{
				Array.Copy(chunk, chunkPos, data, dataOffset + done, size);
			});
		}

		internal void IsElement(SeatUpdated source, int sourcePos, int count)
		{
			ForEachChunk(0, count, delegate(byte[] chunk, int chunkPos, int done, int size)
			{
				source.ReadBytes(chunk, sourcePos + done, chunkPos, size);
			});
		}


        internal void ReadParameter(Stream stream, int position, int count)
		{
			ForEachChunk(position, count, delegate(byte[] chunk, int chunkPos, int done, int size)
			{
				int read = 0;
				while (read < size)
				{
					int n = stream.Read(chunk, chunkPos + read, size - read);
					// A read returning 0 ends the filling of this chunk; later chunks still read
					// from the stream.
					if (n <= 0) break;
					read += n;
				}
			});
		}

        internal void Constantify(Stream stream, int position, int count)
		{
			ForEachChunk(position, count, delegate(byte[] chunk, int chunkPos, int done, int size)
			{
				stream.Write(chunk, chunkPos, size);
			});
		}

        private void ForEachChunk(int position, int count, Action<byte[], int, int, int> action)
		{
			int remaining = count;
			int buffer = position / PageBlob;
			int pos = position % PageBlob;
			int done = 0;
			while (remaining > 0)
			{
				// Only the first chunk starts mid-page. Position 65000 with count 1000 gives 536
				// bytes from page 0, then 464 from page 1 at offset 0.
				int bytesToRead = Math.Min(remaining, Buffers[buffer].Length - pos);
				action(Buffers[buffer], pos, done, bytesToRead);
				done += bytesToRead;
				pos = 0;
				buffer++;

				remaining -= bytesToRead;
			}
		}

        /// <summary>
        /// Calls action once per page, in order; the last page may be shorter than PageBlob.
        /// </summary>
        internal void GetPrecedence(Action<byte[]> action)
		{
			for (int i = 0; i < Buffers.Length; i++)
			{
				action(Buffers[i]);
			}
		}
	}
}
