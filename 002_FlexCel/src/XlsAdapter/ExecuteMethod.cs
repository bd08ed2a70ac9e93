/*
 * Wraps a record passed to the base as id 127, together with the object record that places it, and
 * turns both into image data. VisitValue combines the object's anchor and name into image
 * properties. DeleteBlobImpl classifies the payload from its leading values. PostAsync uses that
 * type to choose how InfoFormat assembles the bytes from this record and from every continue
 * record chained after it.
 */
using FlexCel.Core;
using System.IO;
using System.Text;

namespace FlexCel.XlsAdapter;
internal class ExecuteMethod : TXlsRecord
{
    internal MongoUser EndNode;

    internal ExecuteMethod(byte[] data, MongoUser objRecord, TContinueRecord next)
        : base(127, data, next)
    {
        EndNode = objRecord;
    }

    internal TBaseImageProperties VisitValue(Encoding encoding, bool isCamera, int xlsVersion)
    {
        return new TImageProperties(EndNode.AddDirectory(), null, EndNode.EndCreate(encoding, xlsVersion))
        {
            IsCameraObject = isCamera,
        };
    }

    /// <summary>
    /// For example, 2 at offset 0 with 1 at offset 2 gives Wmf, and 9 at offset 0 gives Png. Any
    /// other combination gives Unknown, which makes PostAsync return null.
    /// </summary>
    internal TXlsImgType DeleteBlobImpl()
    {
        int imgType = GenericEnum(0);

        switch (imgType)
        {
            case 0x2:
                int imgFormat = GenericEnum(2);

                switch (imgFormat)
                {

                    case 0x1:
                        return TXlsImgType.Wmf;
                }
                break;
            case 0x9:
                return TXlsImgType.Png;
        }

        return TXlsImgType.Unknown;
    }


    internal byte[] PostAsync()
    {
        if (DeleteBlobImpl() == TXlsImgType.Png)
        {
            // Png payloads get a synthesized header and are decoded, then re-encoded as PNG. Null
            // comes back if decoding yields no image.
            using (MemoryStream inStr = InfoFormat(true))
            {
                inStr.Position = 0;
                using (TUIImage image = TUIImage.FromStream(inStr))
                {
                    if (image == null) return null;

                    using (MemoryStream out_str = new MemoryStream())
                    {
                        image.Save(out_str, TXlsImgType.Png);
                        return out_str.ToArray();
                    }
                }
            }
        }

        if (DeleteBlobImpl() == TXlsImgType.Wmf)
        {
            using (MemoryStream inStr = InfoFormat(false))
            {
                return inStr.ToArray();
            }
        }

        return null;
    }

    private MemoryStream InfoFormat(bool withHeader)
    {
        long cbOfCompPixels = GenericEnum(4);
        MemoryStream result = new MemoryStream();

        if (withHeader)
        {
            // The header is 14 bytes: a signature word at offset 0 and, at offset 2, a size of 14
            // plus the value read at offset 4.
            byte[] header = new byte[14];
            FlexCel.Core.ByteArrayConverter.SetUInt16(header, 0, 0x4D42);
            FlexCel.Core.ByteArrayConverter.SetUInt32(header, 2, (uint)(14 + cbOfCompPixels));
            result.Write(header, 0, header.Length);
        }
        // With a header the record data is copied from offset 8, otherwise from 16. For example, a
        // 100-byte record contributes 92 or 84 bytes before the continue records are appended.
        int commonShPathLength = withHeader ? 8 : 16;
        result.Write(RecordData, commonShPathLength, RecordData.Length -commonShPathLength);

        for (TContinueRecord i = NextContinue; i != null; i = i.NextContinue)
        {
            result.Write(i.RecordData, 0, i.RecordData.Length);
        }

        return result;
    }
}
