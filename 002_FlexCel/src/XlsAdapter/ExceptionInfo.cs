/*
 * Builds an EmailAdapter that holds an image. The picture bytes are written to a MemoryStream in
 * one of three layouts chosen by imgType. A header block from XmlSerializer.GetTPForType is then
 * patched with the image type and the stream length. Two BrushSorter records describe the header
 * and the picture stream, and NormalIf2 gets the header, the second record and the stream rewound
 * to its start.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.Drawing.Text;
using System.IO;
using System.Drawing.Imaging;
using System.Security.Cryptography;

namespace FlexCel.XlsAdapter
{
	internal static class ExceptionInfo
	{
        internal static EmailAdapter RemoveKey(byte[] inputBytes, TXlsImgType imgType, Point2D imgLocation, MvxContentType imgPlacement)
        {
            byte[] objData = XmlSerializer.GetTPForType(inputBytes, 36, 2);


            using (MemoryStream stm = new MemoryStream())
            {
                // The stream starts with 16 bytes taken from offset 2 of the header block.
                stm.Write(objData, 2, 16);

                // JPEG and PNG bytes are stored as they are, bitmaps without their file header,
                // and every other type as a metafile.
                if (imgType == TXlsImgType.Jpeg || imgType == TXlsImgType.Png)
                {
                    WriteRawImage(inputBytes, imgType, stm);
                }
                else if (imgType == TXlsImgType.Bmp)
                {
                    WriteBitmap(inputBytes, imgType, stm);
                }
                else
                {
                    WriteMetafile(inputBytes, imgType, stm);
                }

                // The header is patched only after the picture is written, because the value at
                // offset 20 is the final stream length plus 8.
                objData[0] = (byte)ModelSubDto.CompileScript(imgType);
                objData[1] = 4;
                NancyEngine.RemoveMappings(objData, 18, 255);
                NancyEngine.StructComplex(objData, 20, stm.Length + 8);
                NancyEngine.StructComplex(objData, 24, 0L);
                NancyEngine.StructComplex(objData, 28, 0L);
                BrushSorter bv = new BrushSorter();
                bv.ArrayIndex = 0xF007;
                bv.RBracketToken = 2 + ((int)ModelSubDto.CompileScript(imgType) << 4);
                // ResetPalette is the value now stored at offset 20 plus the length of the header
                // block.
                bv.ResetPalette = NancyEngine.EnsureInit(objData, 20) + objData.Length;

                EmailAdapter dat = new EmailAdapter(bv, imgLocation, imgPlacement, imgLocation.TypedByRef);
                byte[] formulaData =objData;
                BrushSorter bv2 = new BrushSorter();
                bv2.ArrayIndex = ModelSubDto.GetFileSize(imgType);
                bv2.RBracketToken = (int) ModelSubDto.CreateIdMap(imgType) << 4;
                bv2.ResetPalette = stm.Length;
                // Rewinding lets NormalIf2 read the picture from the first byte.
                stm.Position = 0;
                
                dat.NormalIf2(formulaData, bv2, stm);
                return dat;
            }
        }

        private static void WriteRawImage(byte[] inputBytes, TXlsImgType imgType, Stream pictStream)
        {
            pictStream.WriteByte(0xFF);
            pictStream.Write(inputBytes, 0, inputBytes.Length);
        }

        /// <summary>
        /// When the first two bytes match the BM signature, the 14-byte file header is skipped;
        /// otherwise all bytes are written after the single marker byte.
        /// </summary>
        private static void WriteBitmap(byte[] inputBytes, TXlsImgType imgType, Stream pictStream)
        {
            int start = 0;
            if (NancyEngine.ProcessBuffers(inputBytes, 0) == 0x4D42)
            {
                start = 14; //Ignore BM and filesize.
            }
            pictStream.WriteByte(0xFF);
            pictStream.Write(inputBytes, start, inputBytes.Length - start);
        }

        /// <summary>
        /// Writes the input length, then a size header that differs for WMF and other metafiles,
        /// then a 6-byte block whose first 4 bytes are filled in later, and last the data written
        /// by Entity2.Process1.
        /// </summary>
        private static void WriteMetafile(byte[] inputBytes, TXlsImgType imgType, Stream pictStream)
        {
            #region MetafileHeader
            byte[] bytes = BitConverter.GetBytes((uint)inputBytes.Length);
            pictStream.Write(bytes, 0, bytes.Length);
            if (imgType == TXlsImgType.Wmf)
            {
                //For a MetafilePict structure in BIFF8, see Excel 2000 Record Reference, page 316
                //sizex Header are in bytes 6, 8, 10, 12, in placeable wmf
                pictStream.Write(BitConverter.GetBytes((int)BitConverter.ToInt16(inputBytes, 6)), 0, 4);
                pictStream.Write(BitConverter.GetBytes((int)BitConverter.ToInt16(inputBytes, 8)), 0, 4);
                pictStream.Write(BitConverter.GetBytes((int)BitConverter.ToInt16(inputBytes, 10)), 0, 4);
                pictStream.Write(BitConverter.GetBytes((int)BitConverter.ToInt16(inputBytes, 12)), 0, 4);
                byte[] wmfHeader = new byte[] { 0x18, 0xF0, 0xFF, 00, 0x18, 0xF0, 0xFF, 00 };
                pictStream.Write(wmfHeader, 0, wmfHeader.Length); //undocumented
            }
            else
            {
                //The header contains different information, based in the image.
                //We will skip hinstance to not copy the external reference.
                byte[] header = new byte[16];
                Array.Copy(inputBytes, 8, header, 0, 16);

                pictStream.Write(header, 0, header.Length);

                // Width and height are the differences of the values at offsets 32 and 24, and 36
                // and 28, multiplied by 360; a difference of 100 is written as 36000.
                int width = BitConverter.ToInt32(inputBytes, 32) - BitConverter.ToInt32(inputBytes, 24);
                int height = BitConverter.ToInt32(inputBytes, 36) - BitConverter.ToInt32(inputBytes, 28);
                byte[] graphWidth = BitConverter.GetBytes(width * 360);
                pictStream.Write(graphWidth, 0, graphWidth.Length);

                byte[] graphHeight = BitConverter.GetBytes(height * 360);
                pictStream.Write(graphHeight, 0, graphHeight.Length);
            }
            #endregion

            byte[] cont = new byte[] {0, 0, 0, 0, 0 /*continue*/, 0xFE};
            // pos marks the 6-byte block so its first 4 bytes can be overwritten once the data
            // length is known.
            long pos = pictStream.Position;
            pictStream.Write(cont, 0, 6);
            // The flag passed to Process1 is true only for EMF.
            if (imgType == TXlsImgType.Emf)
            {
                Entity2.Process1(inputBytes, pictStream, true);
            }
            else
            {
                Entity2.Process1(inputBytes, pictStream, false);
            }
            pictStream.Position = pos;
            // The length written covers everything after the 6-byte block; Position is then moved
            // back to the end so later writes append.
            FirstChrome.ToMongoCommit(pictStream, (uint)(pictStream.Length - pos - 6));
            pictStream.Position = pictStream.Length;
        }
	}
}
