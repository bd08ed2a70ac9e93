/*
 * Keeps a byte buffer as 65536-byte sectors with a shorter last sector, so large data never needs
 * one contiguous array. Reads and copies that cross sector borders go through WalkFromTo, which
 * hands each in-sector piece to a callback. The struct holds only references to the sector arrays,
 * so copies of it share and see the same bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    [Keep]
    internal struct TChunkByteArray
    {
        public const int SectorSize = 65536;

        private readonly int DataSize;
        private readonly byte[][] Data;

        public TChunkByteArray (int aDataSize)
        {
            DataSize = aDataSize;
            Data = new byte[SectorCount(aDataSize)][];
            for (int i = 0; i < Data.Length - 1; i++)
            {
                Data[i] = new byte[SectorSize];
            }
            // Last sector takes the remainder: 100000 bytes give sectors of 65536 and 34464,
            // exactly 65536 gives one full sector, and 0 gives one empty sector.
            Data[Data.Length - 1] = new byte[(aDataSize - 1) % SectorSize + 1];
        }

        public TChunkByteArray(byte[] aData): this(aData.Length)
        {
            for (int i = 0; i < Data.Length - 1; i++)
            {
               System.Array.Copy(aData, SectorSize * i, Data[i], 0, SectorSize);
            }
            System.Array.Copy(aData, SectorSize * (Data.Length - 1), Data[Data.Length - 1 ], 0, Data[Data.Length - 1].Length);
        }

        static private int SectorCount (int aDataSize)
        {
            // Rounds up; for 0 the integer division of -1 truncates to 0, yielding one sector.
            return (aDataSize -1) / SectorSize + 1;
        }

        public long Length
        {
            get
            {
                return DataSize;
            }
        }

        public byte this[long index]
        {
            get
            { 
                // Index 70000 maps to sector 1, offset 4464.
                return Data[index / SectorSize][index % SectorSize];
            }
        }

        /// <summary>
        /// Only sector 0 is filled; TFontDataReader uses it as its sliding window.
        /// </summary>
        internal void FillFirstSector(Stream reader, int BytesToRead)
        {
            FlexCel.Core.Sh.Read(reader, Data[0], 0, BytesToRead);
        }

        internal bool StartsWith(byte[] signature)
        {
            return FlxUtils.CompareMem(signature, Data[0], 0);
        }

        public string GetUnicodeString(int Start, int Size)
        {
            int i1 = Start / SectorSize;
            int j1 = Start % SectorSize;
            // Decodes in place when the range fits in one sector; otherwise the bytes are gathered
            // into a temporary array first. Both paths decode big-endian UTF-16.
            if (j1 + Size <= Data[i1].Length)
            {
                return System.Text.Encoding.BigEndianUnicode.GetString(Data[i1], j1 , Size);
            }
            byte[] data = new byte[Size];
            CopyTo(data, Start, 0, Size);
            return System.Text.Encoding.BigEndianUnicode.GetString(data, 0, data.Length);
        }


        void CopyTo(byte[] target, int StartSource, int StartTarget, int Size)
        {
            WalkFromTo(StartSource, Size, (chk, pos, ResultPos, SizeToCopy) => System.Array.Copy(chk, pos, target, StartTarget + ResultPos, SizeToCopy));
        }

        internal void CopyFrom(TChunkByteArray orig, int StartOrig, int Size, int StartTarget)
        {
            WalkFromTo(StartTarget, Size, (chk, pos, ResultPos, SizeToCopy) => orig.CopyTo(chk, StartOrig + ResultPos, pos, SizeToCopy));
        }

        internal void CopyFrom(Stream source, int startSource, int Size)
        {
            WalkFromTo(startSource, Size, (chk, pos, _, SizeToCopy) => FlexCel.Core.Sh.Read(source, chk, pos, SizeToCopy));
        }

        internal void WriteTo(Stream target, int Start, int Size)
        {
            WalkFromTo(Start, Size, (chk, pos, _, SizeToCopy) => target.Write(chk, pos, SizeToCopy));
        }

        /// <summary>
        /// Callback gets the sector, the offset inside it, the offset from the range start and the
        /// byte count; Start 65530 with Size 10 yields (sector 0, 65530, 0, 6) then (sector 1, 0,
        /// 6, 4). The range must end within the data, or indexing moves past the last sector.
        /// </summary>
        void WalkFromTo(int Start, int Size, Action<byte[], int, int, int> chunk)
        {
            int ToCopy = Size;

            int currentChunk = Start / SectorSize;
            int startInChnk = Start % SectorSize;
            int ResultPos = 0;
            while (ToCopy > 0)
            {
                int SizeToCopy = Math.Min(ToCopy, Data[currentChunk].Length - startInChnk);
                chunk(Data[currentChunk], startInChnk, ResultPos, SizeToCopy);

                ResultPos += SizeToCopy;
                startInChnk = 0;
                ++currentChunk;
                ToCopy -= SizeToCopy;
            }
        }

        internal void Walk(Action<byte[]> chunk)
        {
            for (int i = 0; i < Data.Length; i++)
            {
                chunk(Data[i]);
            }
        }
    }
}
