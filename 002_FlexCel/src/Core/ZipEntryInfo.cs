/*
 * Holds one ZIP entry's metadata. The name, uncompressed size, compression mode and timestamp are
 * fixed at construction. Crc32, DataStartOffset and CompressedSize have setters, so they can be
 * filled in after the entry exists. ZipDirectory indexes these objects by FileName.
 */
using System;

namespace FlexCel.Core
{
    internal class ZipEntryInfo
    {
        private readonly string fFileName;
        public string FileName { get { return fFileName; } }

        private readonly long fDecompressedSize;
        public long DecompressedSize { get { return fDecompressedSize; } }

        private readonly TCompressionMode fEncodingMethod;
        public TCompressionMode EncodingMethod { get { return fEncodingMethod; } }

        private readonly DateTime fLastWriteTime;
        public DateTime LastWriteTime { get { return fLastWriteTime; } }

        private uint fCrc32;
        public uint Crc32 { get { return fCrc32; } set { fCrc32 = value; } }

        private long fDataStartOffset;
        public long DataStartOffset { get { return fDataStartOffset; } set { fDataStartOffset = value; } }

        private long fCompressedSize;
        public long CompressedSize { get { return fCompressedSize; } set { fCompressedSize = value; } }

        public ZipEntryInfo(string pkFileName, long pDecompressedSize, TCompressionMode pEncodingMethod, DateTime pLastWriteTime, uint pCrc32, long pDataStartOffset, long pCompressedSize)
        {
            // The name is stored without a check. ZipDirectory.Add uses it as a dictionary key, so
            // a null name raises an exception there.
            fFileName = pkFileName;
            fDecompressedSize = pDecompressedSize;
            fEncodingMethod = pEncodingMethod;
            fLastWriteTime = pLastWriteTime;
            fCrc32 = pCrc32;
            fDataStartOffset = pDataStartOffset;
            fCompressedSize = pCompressedSize;
        }
    }
}
