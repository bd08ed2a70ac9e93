/*
 * Turns raw image bytes into a MetricsLevel built from two RopeTextReader headers, a fixed byte
 * array and a data stream. PointsEqual starts the stream with 16 bytes taken from the array. It
 * then appends the image body in one of three layouts chosen by TXlsImgType, and finally fills the
 * type and length fields in the array from the finished stream. Jpeg, Png, Tiff and Gif are copied
 * whole after a 0xFF byte, and BMP drops its 14-byte file header. Every other type gets size
 * fields, a 6-byte block and the output of HoganCompiler.CanParse.
 */
using System;
using System.IO;
using System.Text;

using FlexCel.Core;

namespace FlexCel.XlsAdapter;

internal static class LeafSTMember
{
    internal static MetricsLevel PointsEqual(
        byte[] Unread,
        TXlsImgType CanBeSet,
        GlowData Plugin,
        MongoMessage SomeString)
    {
        // This array comes from GetBodyBytes with 36 and 2. Bytes 2 to 17 are copied into the
        // stream below, and bytes 0, 1 and 18 to 31 are rewritten after the body is written.
        byte[] OptimizedPathCount = TypeIcon.GetBodyBytes(Unread, 36, 2);
        using (MemoryStream S5 = new() { })
        {
            S5.Write(OptimizedPathCount, 2, 16);

            if (CanBeSet == TXlsImgType.Jpeg || CanBeSet == TXlsImgType.Png || CanBeSet == TXlsImgType.Tiff || CanBeSet == TXlsImgType.Gif)
            {
                UpsertProject(Unread, CanBeSet, S5);
            }
            else if (CanBeSet == TXlsImgType.Bmp)
            {
                LogMessage(Unread, CanBeSet, S5);
            }
            else
            {
                ValidateInput(Unread, CanBeSet, S5);
            }

            OptimizedPathCount[0] = (byte)(int)ChildSource.Test3438(CanBeSet);
            OptimizedPathCount[1] = 0x04;
            FlexCel.Core.ByteArrayOps.SetUInt16(OptimizedPathCount, 18, 0xff);

            // The stored size is the stream length plus 8, so a 1000-byte stream stores 1008; the
            // outer header's SymMethod then adds the array length to that value.
            FlexCel.Core.ByteArrayOps.SetUInt32(OptimizedPathCount, 20, S5.Length + 8);
            FlexCel.Core.ByteArrayOps.SetUInt32(OptimizedPathCount, 24, 0);
            FlexCel.Core.ByteArrayOps.SetUInt32(OptimizedPathCount, 28, 0);

            MetricsLevel I = new(
                new RopeTextReader()
                {
                    FubuRequest = 0xF007,
                    OffsetTable = 2 + ((int)ChildSource.Test3438(CanBeSet) << 4),
                    SymMethod = FlexCel.Core.ByteArrayOps.GetUInt32(OptimizedPathCount, 20) + OptimizedPathCount.Length
                },
                Plugin, SomeString, Plugin.QueriedType);

            RopeTextReader BlipHeader = new();
            BlipHeader.FubuRequest = ChildSource.AdjustUrlPath(CanBeSet);
            BlipHeader.OffsetTable = (int)ChildSource.TestCopyTo(CanBeSet) << 4;
            BlipHeader.SymMethod = S5.Length;
            // The stream is rewound so that ReadJson receives it positioned at its start instead
            // of after the last write.
            S5.Position = 0;

            I.ReadJson(OptimizedPathCount, BlipHeader, S5);
            return I;
        }
    }

    private static void UpsertProject(byte[] Lines, TXlsImgType Settings, Stream CommitDate)
    {
        //Type
        CommitDate.WriteByte(0xFF);
        //Data
        CommitDate.Write(Lines, 0, Lines.Length);
    }

    private static void LogMessage(byte[] ProcessPath, TXlsImgType CommType, Stream ServerMapping)
    {
        int HashOffset = 0;
        // Example: a 1000-byte file that starts with BM has 986 bytes written after the 0xFF byte;
        // data with any other start is copied whole.
        if (FlexCel.Core.ByteArrayOps.GetUInt16(ProcessPath, 0) == 0x4D42) //BM bitmap
        {
            HashOffset = 14; //always for BMP.
        }

        //Type
        ServerMapping.WriteByte(0xFF);
        //Data
        ServerMapping.Write(ProcessPath, HashOffset, ProcessPath.Length - HashOffset);
    }

    private static void ValidateInput(byte[] CarryOnLoss, TXlsImgType DoubleNull, Stream SocketProvider)
    {
        // The data length goes first, as a 32-bit unsigned value in BitConverter's byte order.
        byte[] LongValueL = System.BitConverter.GetBytes((uint)CarryOnLoss.Length);
        //Image size
        SocketProvider.Write(LongValueL, 0, LongValueL.Length);

        if (DoubleNull == TXlsImgType.Wmf)
        {
            // Four 16-bit values at offsets 6, 8, 10 and 12 are each widened to 32 bits, so 8
            // input bytes become 16 output bytes; a fixed 8-byte block follows them.
            SocketProvider.Write(BitConverter.GetBytes((int)BitConverter.ToInt16(CarryOnLoss, 6)), 0, 4);
            SocketProvider.Write(BitConverter.GetBytes((int)BitConverter.ToInt16(CarryOnLoss, 8)), 0, 4);
            SocketProvider.Write(BitConverter.GetBytes((int)BitConverter.ToInt16(CarryOnLoss, 10)), 0, 4);
            SocketProvider.Write(BitConverter.GetBytes((int)BitConverter.ToInt16(CarryOnLoss, 12)), 0, 4);

            byte[] HTbDataCount = new byte[] {0x18, 0xf0, 0xff, 0x00, 0x18, 0xf0, 0xff, 0x00};
            SocketProvider.Write(HTbDataCount, 0, HTbDataCount.Length);
        }
        else
        {
            byte[] FirstBody = new byte[16];
            // Copies 16 bytes from offset 8, then writes two differences scaled by 360: if offset
            // 32 holds 100 and offset 24 holds 40, the difference is 60 and 21600 is written.
            Array.Copy(CarryOnLoss, 8, FirstBody, 0, FirstBody.Length);
            SocketProvider.Write(FirstBody, 0, FirstBody.Length);

            int IDirect = BitConverter.ToInt32(CarryOnLoss, 32) - BitConverter.ToInt32(CarryOnLoss, 24);
            int MaskBits = BitConverter.ToInt32(CarryOnLoss, 36) - BitConverter.ToInt32(CarryOnLoss, 28);
            byte[] EntryLength = BitConverter.GetBytes(IDirect * 360);
            SocketProvider.Write(EntryLength, 0, EntryLength.Length);

            byte[] SizeWorkLand = BitConverter.GetBytes(MaskBits * 360);
            SocketProvider.Write(SizeWorkLand, 0, SizeWorkLand.Length);
        }
        byte[] myNum = [0, 0, 0, 0, 0, 0xFE];

        // The start of the 6-byte block is saved so it can be overwritten after CanParse has
        // written the body.
        long FilterFlags = SocketProvider.Position;
        SocketProvider.Write(myNum, 0, myNum.Length);

        if (DoubleNull == TXlsImgType.Emf)
        {
            HoganCompiler.CanParse(CarryOnLoss, SocketProvider, true);
        }
        else
        {
            HoganCompiler.CanParse(CarryOnLoss, SocketProvider, false);
        }

        SocketProvider.Position = FilterFlags;
        // Stores the count of bytes written after the 6-byte block; if the block starts at 40 and
        // the stream ends at 1046, this is 1000. The position then returns to the end.
        Sh.Write32(SocketProvider, (uint)(SocketProvider.Length - FilterFlags - 6));
        SocketProvider.Position = SocketProvider.Length;
    }
}
