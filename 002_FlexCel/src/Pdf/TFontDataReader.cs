/*
 * Reads font bytes either from a TChunkByteArray holding the whole font or, when built empty,
 * through one 65536-byte window refilled from a stream. In window mode Start is the stream offset
 * of the window's first byte, every read calls GoToSector first, and Reset must supply the stream
 * before any read. WriteInto and GetSubset use WalkFromTo to split ranges into window-sized
 * pieces.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    [Keep]
    internal class TFontDataReader
    {
        private const int SectorSize = 65536;

        readonly TChunkByteArray FontData;
        readonly bool IsFullData;
        long Start;
        long DataLength;
        int BytesInSector;
        System.IO.Stream Reader;

        public TFontDataReader(TChunkByteArray aFontData)
        {
            FontData = aFontData;
            DataLength = aFontData.Length;
            IsFullData = true;
            Start = 0;
        }

        public TFontDataReader()
        {
            FontData = new TChunkByteArray(SectorSize);
            IsFullData = false;
            // Start 1 with zero loaded bytes forces the first GoToSector to load: index 0 lies
            // before Start, and any later index leaves a negative byte count.
            Start = 1;
            BytesInSector = 0;
        }

        public void Reset(System.IO.Stream aReader)
        {
            Reader = aReader;
            DataLength = Reader.Length;
            Start = 1;
            BytesInSector = 0;
        }

        /// <summary>
        /// Throws OverflowException when the data exceeds int.MaxValue bytes.
        /// </summary>
        public int Length => checked((int)DataLength);

        public TChunkByteArray FullFont
        {
            get
            {
                if (!IsFullData)
                {
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
                }
                return FontData;
            }
        }

        void GoToSector(long index, int len)
        {
            // Reloads when index is before the window or the bytes left from index do not exceed
            // len; with Start 0 and 65536 loaded, index 65530 and len 10 leave 6, so the window
            // moves to 65530.
            if (Start > index || BytesInSector - (index - Start) <= len)
            {
                Reader.Seek(index, System.IO.SeekOrigin.Begin);
                BytesInSector = (int)Math.Min(SectorSize, DataLength - index);
                FontData.FillFirstSector(Reader, BytesInSector);
                Start = index;

                // A request longer than what could be loaded, such as one past the stream end, is
                // an internal error.
                if (len > BytesInSector)
                    FlxMessages.ThrowException(FlxErr.ErrInternal);
            }
        }

        public byte this[long index]
        {
            get
            {
                if (!IsFullData)
                {
                    GoToSector(index, 1);
                }
                return FontData[index - Start];
            }
        }

        internal bool HasSignature(byte[] Signature)
        {
            if (!IsFullData)
            {
                GoToSector(0, Signature.Length);
            }

            if (FontData.Length <= Signature.Length) return false;
            return FontData.StartsWith(Signature);
        }

        internal string GetUnicodeString(long Start0, int Size)
        {
            if (!IsFullData)
            {
                GoToSector(Start0, Size);
            }

            return FontData.GetUnicodeString((int)(Start0 - Start), Size);
        }

        internal void WriteInto(System.IO.Stream Target, int offs, int Size)
        {
            WalkFromTo(offs, Size, (pos, SizeToCopy) => FontData.WriteTo(Target, pos, SizeToCopy));
        }

        void WalkFromTo(int offs, int Size, Action<int, int> chunk)
        {
            int toCopy = Size;
            int curOffs = offs;
            while (toCopy > 0)
            {
                // Full data is handled in one piece; window mode caps each piece at one sector and
                // loads it before the callback sees a window-relative position.
                int chunkLength = IsFullData ? toCopy : Math.Min(toCopy, SectorSize);
                
                if (!IsFullData)
                {
                    GoToSector(curOffs, chunkLength);
                }

                chunk((int)(curOffs - Start), chunkLength);

                toCopy -= chunkLength;
                curOffs += chunkLength;
            }
        }

        internal void GetSubset(TChunkByteArray NewData, int offs)
        {
            // Target offset is the absolute position minus offs, so the subset starts at 0 of
            // NewData whichever window holds it.
            WalkFromTo(offs, (int)NewData.Length, (pos, SizeToCopy) => NewData.CopyFrom(FontData, pos, SizeToCopy, (int)(pos + Start - offs)));
        }
    }
}
