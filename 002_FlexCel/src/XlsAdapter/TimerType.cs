/*
 * Fixed record with id 151 holding two 16-bit values, read from offsets 0 and 2 of the data. Its
 * body is always 4 bytes, and copies are memberwise clones because the fields are plain ints.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class TimerType : TBaseRecord
    {
        internal int SystemFilename;
        internal int AlphaUpper;
        protected override TBaseRecord DoCopy(TCopyContext context)
        {
            return (TBaseRecord)MemberwiseClone();
        }

        /// <summary>
        /// Reads only the first four bytes as two unsigned 16-bit values; any later bytes are
        /// ignored.
        /// </summary>
        internal TimerType(int recordId, byte[] data)
        {
            SystemFilename = ByteArrayConverter.GetUInt16(data, 0);
            AlphaUpper = ByteArrayConverter.GetUInt16(data, 2);
        }

        internal TimerType(int systemFilename, int alphaUpper)
        {
            SystemFilename = systemFilename;
            AlphaUpper = alphaUpper;
        }

        internal override int RecordId
        {
            get
            {
                return 151;
            }
        }

        /// <summary>
        /// The header length comes from TotalDataSize, so body and header stay consistent at 4 bytes.
        /// The first value written is the index argument, not SystemFilename.
        /// </summary>
        internal override void SaveToStream(IXlsStreamWriter writer, TSaveData info, int index)
        {
            writer.MakeVariable(151, checked((ushort)TotalDataSize()));
            writer.TryGetFilePath(index);
            writer.ToHtml(AlphaUpper);
        }

        /// <summary>
        /// 4 header bytes plus the 4 data bytes, so always 8.
        /// </summary>
        internal override int TotalStreamSize()
        {
            return checked(4 + TotalDataSize());
        }

        internal override int TotalDataSize()
        {
            return 4;
        }

    }
}
