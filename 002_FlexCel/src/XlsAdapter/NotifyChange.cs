/*
 * Builds a picture record from raw image bytes. TryMoveTo assembles the image payload in a memory
 * stream, picking one of three private writers by image type, then fills a header buffer and two
 * AtomicLong headers and hands them, with the stream, to a new PdbReader. JPEG and PNG are copied
 * whole, BMP may lose its first 14 bytes, and every other type gets a size-and-bounds preamble
 * followed by data written through PageRange.DuplicateToken. Each writer appends after the 16
 * bytes TryMoveTo writes first, so these calls must stay in this order.
 */
namespace FlexCel.XlsAdapter
{
	using System;
	using System.IO;
	using FlexCel.Core;


    /// <summary>
    /// Helper class to create images.
    /// </summary>
    internal static class NotifyChange
    {
        internal static PdbReader TryMoveTo(byte[] NextCommandId, FlexCel.Core.TXlsImgType SaveAll, Attendee Object1, TgaHeader IsTableEntity)
        {
            // CenterPoint is the header buffer used throughout: its bytes from offset 2 go into
            // the stream before the payload, and its header slots are filled afterwards.
            byte[] CenterPoint = FlexCel.Core.LinqToMongo.GetRunLength(NextCommandId, 36, 2);

            using (System.IO.MemoryStream CtxSplitText = new System.IO.MemoryStream())
            {
                CtxSplitText.Write(CenterPoint, 2, 16);

                if (SaveAll == TXlsImgType.Jpeg || SaveAll == TXlsImgType.Png)
                {
                    StatusMessage4(NextCommandId, SaveAll, CtxSplitText);
                }
                else if (SaveAll == TXlsImgType.Bmp)
                {
                    StartSearch(NextCommandId, SaveAll, CtxSplitText);
                }
                else
                {
                    NavigatorDone(NextCommandId, SaveAll, CtxSplitText);
                }

                // The first two header bytes are set only after the 16 copied bytes were written,
                // so the stream keeps the values the buffer held before this.
                CenterPoint[0] = (byte)EchoModule.MergeGenerated(SaveAll);
                CenterPoint[1] = 0x04;

                BaseToken.GetSymbols(CenterPoint, 0x12, 0xFF);
                // Offset 0x14 receives the payload length plus 8. With a 1000-byte stream it holds
                // 1008, and the source header below reads it back and adds the header length.
                BaseToken.NameConflict(CenterPoint, 0x14, CtxSplitText.Length + 8);
                BaseToken.NameConflict(CenterPoint, 0x18, 0);
                BaseToken.NameConflict(CenterPoint, 0x1C, 0);

                //Source
                AtomicLong UpdateToday1 = new AtomicLong()
                {
                    ScopeOption = 0x0F047,
                    Databases = ((int)EchoModule.MergeGenerated(SaveAll) << 04) + 0x02,
                    AutoIndexId = BaseToken.ReadUsingInfo(CenterPoint, 0x14) + CenterPoint.Length
                };

                PdbReader PvkSave = new PdbReader(UpdateToday1, Object1, IsTableEntity, Object1.SnapshotData); 

                //Destiny
                AtomicLong TextColor = new AtomicLong();
                // The destination header counts only the stream payload, unlike the source header,
                // which also counts the buffer.
                TextColor.ScopeOption = EchoModule.WriteJson(SaveAll);
                TextColor.Databases = (int)EchoModule.AddWrapper(SaveAll) << 04;
                TextColor.AutoIndexId = CtxSplitText.Length;
                // The stream is rewound so that it is handed over from its first byte rather than
                // from the end left by the writers.
                CtxSplitText.Position = 0;

                //Write the image
                PvkSave.GetHTML(CenterPoint, TextColor, CtxSplitText);

                return PvkSave;
            }
        }

        private static void StatusMessage4(byte[] OPIdentifier, TXlsImgType WMajority, Stream HeaderText)
        {
            // A single 0xFF byte comes before the unchanged image bytes.
            HeaderText.WriteByte(0xFF);
            HeaderText.Write(OPIdentifier, 0, OPIdentifier.Length);
        }

        private static void StartSearch(byte[] Drawable, TXlsImgType FloatValue, Stream StatsPeriodSec)
        {
            int SpecificMax = 0;
            // When the first two bytes read as 'M'*256+'B', the first 14 bytes are skipped;
            // otherwise the whole array is copied. A matching 1014-byte array yields 1000 copied
            // bytes.
            if (BaseToken.GetVariables(Drawable, 0) == (ushort)'M' * 256 + 'B')
                SpecificMax = 14;

            StatsPeriodSec.WriteByte(0xFF);
            StatsPeriodSec.Write(Drawable, SpecificMax, Drawable.Length - SpecificMax);
        }

        private static void NavigatorDone(byte[] MaxRedirects, TXlsImgType CurrentTool, Stream Touched)
        {
            // The payload starts with the input length as a 4-byte unsigned integer.
            byte[] TypeInfos = BitConverter.GetBytes((uint)MaxRedirects.Length);
            Touched.Write(TypeInfos, 0, TypeInfos.Length);
            if (CurrentTool == TXlsImgType.Wmf)
            {
                // Four 16-bit values at offsets 6, 8, 10 and 12 are widened to 32 bits with their
                // sign kept, so -5 is written as -5 and not as 65531.
                Touched.Write(BitConverter.GetBytes((int)BitConverter.ToInt16(MaxRedirects, 6)), 0, 4);
                Touched.Write(BitConverter.GetBytes((int)BitConverter.ToInt16(MaxRedirects, 8)), 0, 4);
                Touched.Write(BitConverter.GetBytes((int)BitConverter.ToInt16(MaxRedirects, 10)), 0, 4);
                Touched.Write(BitConverter.GetBytes((int)BitConverter.ToInt16(MaxRedirects, 12)), 0, 4);

                byte[] ReceiverTarget = new byte[] { 0x18, 0xF0, 0xFF, 0x00, 0x18, 0xF0, 0xFF, 0x00 };
                Touched.Write(ReceiverTarget, 0, ReceiverTarget.Length);
            }
            else
            {
                byte[] NewFor = new byte[16];
                // Bytes 8 through 23 of the input are copied unchanged.
                Array.Copy(MaxRedirects, 8, NewFor, 0, NewFor.Length);

                Touched.Write(NewFor, 0, NewFor.Length);

                // The int32 at offset 24 is subtracted from the one at 32, and the one at 28 from
                // the one at 36. With 10 and 110 the difference is 100, which is written as 36000
                // after scaling by 360.
                int SensorValue = BitConverter.ToInt32(MaxRedirects, 32) - BitConverter.ToInt32(MaxRedirects, 24);
                int FileForDownload = BitConverter.ToInt32(MaxRedirects, 36) - BitConverter.ToInt32(MaxRedirects, 28);

                byte[] WholeSalePrice = BitConverter.GetBytes(SensorValue * 360);
                Touched.Write(WholeSalePrice, 0, WholeSalePrice.Length);

                byte[] LastName = BitConverter.GetBytes(FileForDownload * 360);
                Touched.Write(LastName, 0, LastName.Length);

            }
            // Six placeholder bytes reserve the place where a size is written back later.
            TypeInfos = new byte[] { 0, 0, 0, 0, 0, 0xFE };

            long KeepTemp = Touched.Position;
            Touched.Write(TypeInfos, 0, 6);
            if (CurrentTool == TXlsImgType.Emf)
                PageRange.DuplicateToken(MaxRedirects, Touched, true);
            else
                PageRange.DuplicateToken(MaxRedirects, Touched, false);

            // Returning to the placeholder writes the count of bytes that followed it, leaving out
            // the 6 placeholder bytes. Moving to Length afterwards restores the end position for
            // any later writes.
            Touched.Position = KeepTemp;
            PluginFinder.AppendPolygon(Touched, (uint)(Touched.Length - KeepTemp - 6));
            Touched.Position = Touched.Length;
        }
    }
}
