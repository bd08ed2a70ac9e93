/*
 * Reads a cell note from an old binary record: the row and column from the first two 16-bit fields
 * and the text from byte 6 to the end. The note is only loaded, since saving it raises an internal
 * error.
 */
using System.Text;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
	[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]



    internal class TBiff2To4NoteRecord : NormalRequest
    {
        public int Row;
        public int Col;
        public string Text;

        public TBiff2To4NoteRecord(byte[] data, Encoding encoding)
        {
            // The stored row and column are 0-based, so 1 is added to make them 1-based, e.g.
            // stored 0 becomes row 1.
            Row = ByteArrayConverter.GetUInt16(data, 0) + 1;
            Col = ByteArrayConverter.GetUInt16(data, 2) + 1;

            // The text takes every byte after the 6-byte header.
            Text = TRecordStrings.IsSwitchMode(true, data, 6, data.Length - 6, encoding);
        }

        internal override int RecordId
        {
            get
            {
                return 28;
            }
        }

        internal override byte AwaitResult()
        {
            return 0;
        }


        internal override void SaveToStream(IXlsStreamWriter cell, TSaveData picture, int startIndex)
        {
            FlxMessages.ThrowException(FlxErr.ErrInternal);
        }

    }

}
