/*
 * Gives byte-level reads over data that is either held whole in a SeatUpdated or streamed from a
 * Stream through one 64 KB SeatUpdated window. For streamed data, create the object with the
 * parameterless constructor and call ConstantType before any read. Each reader calls LoadBuffer
 * first, then indexes Data with a position made relative to BufferStart. ForEachChunk splits
 * larger copies so that each piece fits in the window.
 */
using System;
using System.IO;
using FlexCel.Core;
#pragma warning disable 1591

namespace FlexCel.Pdf
{
    internal class Example
    {
        private const int BufferSize = 0x10000;
        private SeatUpdated Data;
        private bool InMemory;
        private long BufferStart;
        private long TotalLength;
        private int BufferCount;
        private Stream SourceStream;


        public Example(SeatUpdated data)
        {
            Data = data;
            TotalLength = Data.MapFunction;
            InMemory = true;
            BufferStart = 0;
        }

        public Example()
        {
            Data = new SeatUpdated(BufferSize);
            InMemory = false;
            // BufferStart 1 with BufferCount 0 makes the first LoadBuffer always reload. For
            // position 0 the test 1 > 0 holds; for position 5 it gives 0 - (5 - 1) = -4 <= count.
            BufferStart = 1;
            BufferCount = 0;
        }

        public void ConstantType(Stream src)
        {
            SourceStream = src;
            TotalLength = SourceStream.Length;
            BufferStart = 1;
            BufferCount = 0;
        }


        public int LongPrimitive
        {
            get
            {
                return (int)TotalLength;
            }
        }

        /// <summary>
        /// Only valid when the data is in memory; streamed data has no complete SeatUpdated, so it
        /// throws an internal error.
        /// </summary>
        public SeatUpdated LogOnType
        {
            get
            {
                if (!InMemory) FlxMessages.ThrowException(FlxErr.ErrInternal);
                return Data;
            }
        }

        private void LoadBuffer(long position, int count)
        {
            // Reloads when the position lies before the window, or when the bytes left in the
            // window from that position are not more than count. The new window always starts
            // exactly at position.
            if (BufferStart > position || BufferCount - (position - BufferStart) <= count)
            {
                SourceStream.Seek(position, SeekOrigin.Begin);
                BufferCount = (int)Math.Min(BufferSize, TotalLength - position);
                Data.ReadInt32(SourceStream, BufferCount);
                BufferStart = position;

                // Throws when count exceeds 64 KB or runs past TotalLength, since one window
                // cannot hold the request.
                if (count > BufferCount) FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
        }



        public byte this[long position]
        {
            get
            {
                if (!InMemory) LoadBuffer(position, 1);

                return Data[position - BufferStart];
            }
        }

        internal bool Method2(byte[] header)
        {
            if (!InMemory) LoadBuffer(0, header.Length);

            return Data.MapFunction > header.Length && Data.CastNegation(header);

        }

        internal string FindAndRemove(long Offset, int Size)
        {
            if (!InMemory) LoadBuffer(Offset, Size);
            return Data.CanBeVolatile((int)(Offset - BufferStart), Size);
        }

        internal void UnsetPrelight(Stream SaveTo, int Offset, int Size)
        {
            ForEachChunk(Offset, Size, delegate(int chunkPos, int chunkSize)
            {
                Data.Constantify(SaveTo, chunkPos, chunkSize);
            });
        }


        private void ForEachChunk(int position, int size, Action<int, int> action)
        {
            int count = size;
            int current = position;
            while (count > 0)
            {
                // In memory the whole size is one chunk. When streamed, chunks are at most
                // BufferSize, so 150000 bytes become 65536, 65536 and 18928.
                int chunk = InMemory ? count : Math.Min(count, BufferSize);
                if (!InMemory) LoadBuffer(current, chunk);
                action((int)(current - BufferStart), chunk);

                count -= chunk;
                current += chunk;
            }
        }

        internal void GetIndexOf(SeatUpdated destination, int Offset)
        {
            ForEachChunk(Offset, (int)destination.MapFunction, delegate(int destPos, int destCount)
            {
                using (MemoryStream ms = new MemoryStream(destCount))
                {
                    Data.Constantify(ms, destPos, destCount);
                    ms.Position = 0;
                    // destPos + BufferStart is the absolute source position, so subtracting Offset
                    // gives the matching position inside destination.
                    destination.ReadParameter(ms, (int)(destPos + BufferStart - Offset), destCount);
                }
            });
        }
    }
}
