/*
 * Decompresses one entry from a zip stream that other readers may share. It remembers its own
 * place in that stream between reads and reports the entry's declared uncompressed size, rather
 * than a measured one, as Length.
 */
using System.IO;
using System.IO.Compression;

namespace FlexCel.Core
{
    internal class InflateZipStream: DeflateStream
    {
        #region Variables
        private readonly long UncompressedLength;
        private long ZipPosition;
        private readonly Stream ZipStream;
        #endregion

        #region Interface
        public InflateZipStream(Stream aZipStream, UrlNewTarget aBlock) : base(aZipStream, CompressionMode.Decompress, true)
        {
            UncompressedLength = aBlock.UncompressedSize;
            ZipPosition = aZipStream.Position;
            ZipStream = aZipStream;
        }
        #endregion

        #region Overrides
        public override long Length
        {
            get
            {
                return UncompressedLength;
            }
        }

        public override int Read(byte[] array, int offset, int count)
        {
            // Another reader may have moved the shared stream since the last call, so go back to
            // where this decompressor stopped before reading more.
            if (ZipStream.Position != ZipPosition)
                ZipStream.Position = ZipPosition;

            int i = base.Read(array, offset, count);

            ZipPosition = ZipStream.Position;

            return i;
        }
        #endregion
    }
}
