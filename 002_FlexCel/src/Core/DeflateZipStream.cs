/*
 * Compresses data written to it with Deflate straight into a shared zip stream. It also counts the
 * uncompressed bytes and passes each written buffer to Wrapper1.ParseOneGate, which accumulates
 * Crc32. Length reports how far the underlying stream has moved since construction,
 * p_FirstPosition gives where the entry began, and p_SLength gives the uncompressed total.
 */
using System.IO;
using System.IO.Compression;

namespace FlexCel.Core
{
    internal class DeflateZipStream: DeflateStream
    {
        #region Tokens
        private long UncompressedLength;

        private readonly long StartPosition;

        private uint FCrc32;

        public uint Crc32
        {
            get { return FCrc32; }
        }

        #endregion

        #region Privates
        private readonly Stream ZipStream;
        #endregion

        #region Interface
        /// <summary>
        /// leaveOpen is true, so disposing this stream finishes the compressed data without closing
        /// the zip stream.
        /// </summary>
        public DeflateZipStream([Keep]Stream aZipStream, UrlNewTarget aBlock) : base(aZipStream, ExcelFile.XlsxCompressionLevel, true)
        {
            ZipStream = aZipStream;
            StartPosition = aZipStream.Position;
        }

        public override long Length
        {
            get
            {
                return ZipStream.Position - StartPosition;
            }
        }

        internal long p_FirstPosition
        {
            get
            {
                return StartPosition;
            }
        }

        internal long p_SLength
        {
            get
            {
                return UncompressedLength;
            }
        }


        public override void Write(byte[] buffer, int offset, int count)
        {
            base.Write(buffer, offset, count);
            Wrapper1.ParseOneGate(ref FCrc32, buffer, offset, count);
            UncompressedLength += count;
        }

        #endregion
    }
}
