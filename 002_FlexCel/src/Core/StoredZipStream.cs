/*
 * Exposes a stored, uncompressed zip entry as a window over a base stream, starting at the base
 * stream's position at construction. FPosition is relative to that start, and each read or write
 * first moves the base stream to StartPosition + FPosition, so several windows can share one base
 * stream. Reads and seeks stay within 0..Length, while writes extend Length and accumulate Crc32.
 */
using System;
using System.IO;

namespace FlexCel.Core
{
    internal class StoredZipStream: Stream
    {
        #region Privates

        private readonly Stream BaseStream;
        private readonly long StartPosition;
        private long FPosition;
        private long FLength;
        private readonly bool WriteOnly;
        private uint FCrc32;

        #endregion

        #region Interface

        public StoredZipStream(Stream aStream, UrlNewTarget aBlock, bool aWriteOnly)
        {
            BaseStream = aStream;
            FPosition = 0;
            StartPosition = aStream.Position;
            // The window starts as long as the block's CompressedSize, and writes extend it.
            FLength = aBlock.CompressedSize;
            WriteOnly = aWriteOnly;
        }

        /// <summary>
        /// Valid positions run from 0 to FLength inclusive, so seeking exactly to the end is
        /// allowed.
        /// </summary>
        internal void CheckBounds(long newPosition)
        {
            if (newPosition < 0 || newPosition > FLength)
                FlxMessages.ThrowException(FlxErr.ErrReadingOutOfBounds);
        }

        public uint Crc32
        {
            get { return FCrc32; }
        }

        #endregion

        #region Overrides
        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        public override void Flush()
        {
            BaseStream.Flush();
        }

        public override long Length
        {
            get
            {
                return FLength;
            }
        }

        public override long Position
        {
            get
            {
                return FPosition;
            }
            set
            {
                Seek(value, SeekOrigin.Begin);
            }
        }


        public override int Read(byte[] buffer, int offset, int count)
        {
            if (WriteOnly) FlxMessages.ThrowException(FlxErr.ErrCantRead);
            if (BaseStream.Position != StartPosition + FPosition)
                BaseStream.Position = StartPosition + FPosition;

            // Clamp to the bytes left in the window: with FLength 100 and FPosition 90, a request
            // for 50 reads at most 10, so reads never run into the data that follows.
            if (count > FLength - FPosition)
                count = (int)(FLength - FPosition);

            int read = BaseStream.Read(buffer, offset, count);
            FPosition += read;

            return read;
        }


        public override long Seek(long offset, SeekOrigin origin)
        {
            long oldPosition = FPosition;
            switch (origin)
            {
                case SeekOrigin.Begin:
                    CheckBounds(offset);
                    BaseStream.Seek(StartPosition + offset, SeekOrigin.Begin);
                    FPosition = offset;
                    break;

                case SeekOrigin.Current:
                    CheckBounds(FPosition + offset);
                    BaseStream.Seek(StartPosition + FPosition + offset, SeekOrigin.Begin);
                    FPosition += offset;
                    break;

                case SeekOrigin.End:
                    CheckBounds(FLength + offset);
                    BaseStream.Seek(StartPosition + FLength + offset, SeekOrigin.Begin);
                    FPosition = FLength + offset;
                    break;

            }

            // In write-only mode the position may not change, so only seeks that land on the
            // current position, such as Seek(0, SeekOrigin.Current), pass.
            if (WriteOnly && FPosition != oldPosition)
                FlxMessages.ThrowException(FlxErr.ErrCantSeek);

            return FPosition;
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (BaseStream.Position != StartPosition + FPosition)
                BaseStream.Position = StartPosition + FPosition;

            BaseStream.Write(buffer, offset, count);
            // FCrc32 goes by ref to Wrapper1.ParseOneGate along with exactly the bytes written, so
            // Crc32 covers all written data in order.
            Wrapper1.ParseOneGate(ref FCrc32, buffer, offset, count);

            FPosition += count;
            // FLength grows by count on every write, whatever the position.
            FLength += count;
        }
        #endregion
    }
}
