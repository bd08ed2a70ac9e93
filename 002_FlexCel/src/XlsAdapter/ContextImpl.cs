/*
 * Builds a TBseRecord from raw image bytes. TestMinLocal takes a header array from
 * BaseType.ValidateString and writes a payload chosen by image type into a memory stream. It then
 * fills the header's size fields from that stream. Raster types get a marker byte and their data,
 * while metafiles get a size and a bounds block, then data passed through RequireJs.BuildHelpCard.
 */
#nullable disable
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal static class ContextImpl
{
    internal static TBseRecord TestMinLocal(byte[] methodInfo, TXlsImgType type, TDrawingGroupCache pdf, TDrawingContext xls)
    {
        byte[] baseHash = BaseType.ValidateString(methodInfo, 36, 2);
        using (MemoryStream internalTokens = new MemoryStream())
        {
            // The payload starts with the 16 header bytes at offset 2. Later writes to the header
            // touch only bytes 0, 1 and 18 onward, so these 16 bytes match in both.
            internalTokens.Write(baseHash, 2, 16);
            if (type is TXlsImgType.Jpeg or TXlsImgType.Png or TXlsImgType.Tiff or TXlsImgType.Gif)
                ReloadState(methodInfo, type, internalTokens);
            else if (type is TXlsImgType.Bmp)
                InsertAt(methodInfo, type, internalTokens);
            else
                CreateTestCase(methodInfo, type, internalTokens);

            baseHash[0] = (byte)BlogModel.CreateCallback(type);
            baseHash[1] = 4;
            FlexCel.Core.ByteArrayConverter.SetUInt16(baseHash, 18, 0xFF);
            // Offset 20 stores the payload length plus 8, so a 1000-byte stream stores 1008.
            FlexCel.Core.ByteArrayConverter.SetUInt32(baseHash, 20, internalTokens.Length + 8);

            FlexCel.Core.ByteArrayConverter.SetUInt32(baseHash, 24, 0);
            FlexCel.Core.ByteArrayConverter.SetUInt32(baseHash, 28, 0);
            
            // The record length is that stored value plus the header's byte count. The header
            // needs at least 32 bytes, since offset 28 is written.
            TBseRecord ret = new TBseRecord(new TDrawingRecordHeader() { TypeHash = 0xF007, OffsetHash = 2 + ((int)BlogModel.CreateCallback(type) << 4), LengthHash = FlexCel.Core.ByteArrayConverter.GetUInt32(baseHash, 20) + baseHash.Length }, pdf, xls, pdf.FIsAliased);
            TDrawingRecordHeader finalData = new TDrawingRecordHeader() { TypeHash = BlogModel.GetStreamEvent(type), OffsetHash = (int)BlogModel.CredRead(type) << 4, LengthHash = internalTokens.Length };
            // Rewound so DoSomething reads the payload from its first byte.
            internalTokens.Position = 0;
            ret.DoSomething(baseHash, finalData, internalTokens);
            return ret;
        }
    }

    /// <summary>
    /// Writes a marker byte followed by the whole image data.
    /// </summary>
    private static void ReloadState(byte[] cgCamera, TXlsImgType type, Stream resourceValue)
    {
        resourceValue.WriteByte(0xFF);
        resourceValue.Write(cgCamera, 0, cgCamera.Length);
    }

    /// <summary>
    /// Writes a marker byte followed by the bitmap data, skipping the file header if there is one.
    /// </summary>
    private static void InsertAt(byte[] bgHandleRecord, TXlsImgType type, Stream resourceValue)
    {
        int pos = 0;
        // If the first two bytes read as 0x4D42, the first 14 bytes are dropped, so a 1014-byte
        // array writes 1000 bytes after the marker.
        if (FlexCel.Core.ByteArrayConverter.GetUInt16(bgHandleRecord, 0) == 0x4D42) pos = 14;
        resourceValue.WriteByte(0xFF);
        resourceValue.Write(bgHandleRecord, pos, bgHandleRecord.Length - pos);
    }

    /// <summary>
    /// Writes a metafile header followed by the metafile data.
    /// </summary>
    private static void CreateTestCase(byte[] bgHandleRecord, TXlsImgType type, Stream resourceValue)
    {
        // The size of the metafile as stored: BuildHelpCard leaves out the placeable header of a WMF.
        bool placeable = type == TXlsImgType.Wmf && bgHandleRecord.Length > 4 && (uint)FlexCel.Core.ByteArrayConverter.GetUInt32(bgHandleRecord, 0) == DotChildA.HeaderKey;
        // For a placeable WMF of 5000 bytes, the size written is 5000 minus DotChildA.StructSize;
        // any other metafile writes its full length.
        byte[] gap = BitConverter.GetBytes((uint)(bgHandleRecord.Length - (placeable ? DotChildA.StructSize : 0)));
        resourceValue.Write(gap, 0, gap.Length);

        if (type == TXlsImgType.Wmf)
        {
            // Four 16-bit values from offsets 6 to 12 are each widened to 32 bits, giving a
            // 16-byte block.
            resourceValue.Write(BitConverter.GetBytes((int)BitConverter.ToInt16(bgHandleRecord, 6)), 0, 4);
            resourceValue.Write(BitConverter.GetBytes((int)BitConverter.ToInt16(bgHandleRecord, 8)), 0, 4);
            resourceValue.Write(BitConverter.GetBytes((int)BitConverter.ToInt16(bgHandleRecord, 10)), 0, 4);
            resourceValue.Write(BitConverter.GetBytes((int)BitConverter.ToInt16(bgHandleRecord, 12)), 0, 4);

            byte[] defaults = new byte[] {0x18, 0xF0, 0xFF, 0x00, 0x18, 0xF0, 0xFF, 0x00 };
            resourceValue.Write(defaults, 0, defaults.Length);
        }
        else
        {
            byte[] o1Region = new byte[16];
            Array.Copy(bgHandleRecord, 8, o1Region, 0, o1Region.Length);
            resourceValue.Write(o1Region, 0, o1Region.Length);

            // Width and height are the differences of the 32-bit values at 32 and 24, and at 36
            // and 28, each scaled by 360. A span from 0 to 100 gives 36000.
            int width = BitConverter.ToInt32(bgHandleRecord, 32) - BitConverter.ToInt32(bgHandleRecord, 24);
            int height = BitConverter.ToInt32(bgHandleRecord, 36) - BitConverter.ToInt32(bgHandleRecord, 28);

            byte[] xlsStyleGradient = BitConverter.GetBytes(width * 360);
            resourceValue.Write(xlsStyleGradient, 0, xlsStyleGradient.Length);
            byte[] xpsFixToFixedTSByRef = BitConverter.GetBytes(height * 360);
            resourceValue.Write(xpsFixToFixedTSByRef, 0, xpsFixToFixedTSByRef.Length);
        }

        void methodOffset()
         {
            byte[] arrayValue = new byte[] {0, 0, 0, 0,0,0xFE};
            // The six-byte placeholder goes in first so that its start can be patched with the
            // size once BuildHelpCard has written the data after it.
            long lengthPos = resourceValue.Position;
            resourceValue.Write(arrayValue, 0, 6);

            if (type == TXlsImgType.Emf)
                RequireJs.BuildHelpCard(bgHandleRecord, resourceValue, true);
            else
                RequireJs.BuildHelpCard(bgHandleRecord, resourceValue, false);

            resourceValue.Position = lengthPos;
            // The size is what BuildHelpCard wrote: with the placeholder at 40 and the stream
            // ending at 540, it writes 494.
            Sh.Write32(resourceValue, (uint)(resourceValue.Length - lengthPos - 6));

            resourceValue.Position = resourceValue.Length; //skip the stream.
        }
        methodOffset();
    }
}
