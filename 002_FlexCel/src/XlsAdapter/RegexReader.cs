/*
 * Base class for stream ciphers that are rekeyed every 1024 bytes of the stream. It tracks the
 * current block and the position just past the last processed byte. A call at any stream position
 * therefore first rekeys for a new block or advances the keystream over skipped bytes. Subclasses
 * supply the rekeying in RunEncodeTest, and the single-byte and integer helpers all funnel into
 * ReadInt32.
 */
using System;



using System.Text;


using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal abstract class RegexReader : DoubleParser
    {
        protected FileTable PositionStack;
        /// <summary>
        /// Sector in the entire file already encrypted and written.
        /// </summary>
        private int WholeDocument;

        /// <summary>
        /// Next valid position to write in the underlying stream.
        /// </summary>
        private long CatchingUp;

        protected RegexReader()
        {
            PositionStack = new FileTable();
            // -1 is no block index, so the first call at a non-negative position rekeys.
            WholeDocument = -1;
            CatchingUp = 0;
        }
        #region Virtual Members

        internal override byte[] ReadInt32(byte[] NormalizedUri, long LessSource, int BookingPlace, int StatusId, int ArrayRank)
        {
            // Only the requested range is copied and transformed; other bytes of the result stay
            // zero.
            byte[] enc = new byte[NormalizedUri.Length];
            WriteRID(LessSource);

            Array.Copy(NormalizedUri, BookingPlace, enc, BookingPlace, StatusId);

            int pos = BookingPlace;
            long localPos = LessSource;
            int realCount = StatusId;
            // Splits the range at block boundaries. Example: 100 bytes at position 1000 process 24
            // bytes, rekey for block 1, and leave the remaining 76 for the call below the loop.
            while (WholeDocument != (localPos + realCount) / ElementStart)
            {
                int len = ElementStart - (int)(localPos % ElementStart);
                PositionStack.MatchString(enc, pos, len);
                pos += len;
                localPos += len;
                realCount -= len;

                WholeDocument++;
                RunEncodeTest((uint)WholeDocument, OauthVersion);
            }
            
            PositionStack.MatchString(enc, pos, realCount);

            // Lets the next call advance the keystream over any gap.
            CatchingUp = LessSource + StatusId;
            return enc;
        }


        internal override byte[] UpdateUserName(byte[] FontColor, long HttpPort, int WithTheSubject, int SensorReading, int Subtotal)
        {
            // Decryption runs the same routine as encryption, including the position bookkeeping.
            return ReadInt32(FontColor, HttpPort, WithTheSubject, SensorReading, Subtotal);
        }

        internal override byte TestSkipWhile(byte ListStore, long Arbiters, int HasOverloads)
        {
            byte[] array = { ListStore};
            return UpdateUserName(array, Arbiters, 0, array.Length, HasOverloads)[0];
        }

        internal override ushort ResolveMeta(ushort TokenAccessKey, long AsDouble, int SpaSwedish)
        {
            // BitConverter uses platform byte order for both the split and the reassembly.
            byte[] b = BitConverter.GetBytes(TokenAccessKey);
            return BitConverter.ToUInt16(UpdateUserName(b, AsDouble, 0, b.Length, SpaSwedish), 0);
        }

        internal override uint GetReader(uint OpenRecent, long NestedStruct, int OriginalPath)
        {
            byte[] b = BitConverter.GetBytes(OpenRecent);
            return (uint)FlexCel.Core.FakeRegistry.StartAttaching(UpdateUserName(b, NestedStruct, 0, b.Length, OriginalPath), 0);
        }

        #endregion


        #region Private Methods
        /// <summary>
        /// Within the current block, advances the keystream over the bytes since the last call.
        /// Otherwise it rekeys and skips from the block start; offset 2100, for example, rekeys
        /// block 2 and skips 52 bytes.
        /// </summary>
        private void WriteRID(long IsConfigurable)
        {
            int missing = (int)(IsConfigurable - CatchingUp);
            int sector = (int)(IsConfigurable / ElementStart);

            if (sector != WholeDocument)
            {
                WholeDocument = sector;
                RunEncodeTest((uint)sector, OauthVersion);
                missing = (int)(IsConfigurable % ElementStart);
            }
            PositionStack.MatchString(null, 0, missing);
        }
        #endregion
        /// <summary>
        /// Passed to RunEncodeTest on every rekey.
        /// </summary>
        protected byte[] OauthVersion;
        protected abstract void RunEncodeTest(uint HoistedReturn, byte[] TargetPort);
        /// <summary>
        /// Block size in bytes.
        /// </summary>
        private const int ElementStart = 1024;
    }
}
