/*
 * Wraps a record built with fixed id 2173 and reads fields at offsets 14 and 18, and BindModel
 * decodes typed blocks at a caller-held offset that it advances, so calls can chain.
 */
#nullable disable

namespace FlexCel.XlsAdapter
{
    internal class TableOperation : TXlsRecord
    {
        public TableOperation(byte[] content, TContinueRecord mode) : base(2173, content, mode) { }

        public int FORMATTING_EXCEPTION_UPPER_LEFT_CELL => GenericEnum(14);
        public int FORMATTING_EXCEPTION_LOWER_RIGHT_CELL => GenericEnum(18);

        public TXFExtProperty BindModel(ref int cIndex)
        {
            TXFExtProperty caller = new()
            {
                            Tuple = (TXFExtPropertyType)GenericEnum(cIndex)
            };

            cIndex += 2;
            // The stored size includes the 4 header bytes, so a size of 10 gives a 6-byte payload.
            int blockSize = GenericEnum(cIndex) - 4;
            // Rejects sizes below 4 and payloads running past the record end; the long cast stops
            // the sum from overflowing.
            if (blockSize < 0 || (long)cIndex + 2 + blockSize > RecordData.Length)
                throw new System.IO.InvalidDataException();
            caller.decoderList = new byte[blockSize];

            cIndex += 2;
            System.Array.Copy(RecordData, cIndex, caller.decoderList, 0, caller.decoderList.Length);
            cIndex += caller.decoderList.Length;

            return caller;
        }
    }
}
