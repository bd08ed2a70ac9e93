/*
 * Turns an image or stream into PDF image XObject data. PNG streams are decoded by TPdfPng, JPEGs
 * (or any image when useDct is set) get a DCTDecode stream, and other images are re-encoded as PNG
 * and then decoded the same way. The fields hold the dictionary values written later. LineNumbers
 * writes the resource name and assigns object numbers, ClearIndent writes the paint command, and
 * GetLine writes the image object plus an optional mask object. GetLine depends on LineNumbers
 * having run first, because only LineNumbers sets ImageObjId and MaskObjId. CompareTo orders
 * instances by their image bytes and mask data.
 */
using System;
using System.IO;
using System.Globalization;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class Migrator : IComparable
    {
        /// <summary>
        /// Stream body of the image object: either the JPEG bytes or the decoded PNG data. Its
        /// Length is written as /Length and is compared first in CompareTo.
        /// </summary>
        byte[] ImageData;

        /// <summary>
        /// transColor of -1 means no transparent colour. createCmykImageMask is passed on as
        /// createMask; when it is false, AlphaMask stays null and no mask object is written.
        /// </summary>
        public Migrator(TUIImage image, int imageID, System.IO.Stream stream, long transColor, bool useDct, bool createCmykImageMask, TUIRectangle decodeRectangle)
        {
            ImageId = imageID;
            ColorMask = null;
            AlphaMask = null;
            TransparentColor = transColor;

            if (stream != null && TPdfPng.GetState(stream))
            {
                // GetState has already looked at the stream, so the position is reset before
                // LoadPng decodes it from the start.
                stream.Position = 0;
                LoadPng(stream, createCmykImageMask);
                return;
            }

            TUIImage img = image;
            try
            {
                // When only a stream is given, the image is built here and owned by the
                // constructor, which is why the finally block disposes it.
                if (image == null && stream != null) { stream.Position = 0; img = TUIImage.FromStream(stream); }

                // useDct forces the JPEG path even when the source is not JPEG. In that case
                // LoadJpeg re-encodes the image unless it is a JPEG in a MemoryStream.
                if (useDct || img.RawFormat == TXlsImgType.Jpeg)
                {
                    LoadJpeg(img, stream, decodeRectangle);
                }
                else
                {
                    LoadFromImage(img,createCmykImageMask, decodeRectangle);
                }
            }
            finally
            {
                // Only an image created above is disposed; the caller's image is left alone.
                if (img != null && img != image) img.Dispose();
            }
        }

        /// <summary>
        /// Non-JPEG images go through an in-memory PNG and then LoadPng, so their output always
        /// uses FlateDecode with PNG predictors.
        /// </summary>
        private void LoadFromImage(TUIImage image, bool createMask, TUIRectangle decodeRectangle)
        {
            using(MemoryStream ms = new MemoryStream())
            {
                SaveImage(image, decodeRectangle, ms, TXlsImgType.Png);
                ms.Position = 0;
                LoadPng(ms, createMask);
            }

        }

        /// <summary>
        /// Metafiles are rasterized using decodeRectangle and the temporary raster is disposed
        /// after saving. Bitmaps are saved directly, so decodeRectangle has no effect for them.
        /// </summary>
        private static void SaveImage(TUIImage image, TUIRectangle decodeRectangle, MemoryStream outStream, TXlsImgType imgType)
        {
            if (image.IsMetafile)
            {
                using (TUIImage ms = image.RasterMetafile(decodeRectangle))
                {
                    ms.Save(outStream, imgType);
                }
            }
            else
            {
                image.Save(outStream, imgType);

            }

        }

        private void LoadJpeg(TUIImage image, System.IO.Stream stream, TUIRectangle decodeRectangle)
        {
            // Only a MemoryStream's JPEG bytes are embedded as they are. Any other stream, or null,
            // leaves ImageData null so the image is re-encoded as JPEG below.
            MemoryStream ms = stream as MemoryStream;
            if (ms != null && image.RawFormat == TXlsImgType.Jpeg) ImageData = ms.ToArray();
            else ImageData = null;
            // JPEG data is always 8 bits per component and gets no DecodeParms, because PDF
            // predictors apply only to Flate and LZW streams.
            BitsPerComponent = 8;
            DecodeParms = null;
            MaskDecodeParms = null;
            

            if (image.Is8bitGrayscale) ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
            else ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);

            Filter = TPdfTokens.GetString(TPdfToken.DCTDecodeName);
            ImageWidth = (int)image.Width;
            ImageHeight = (int)image.Height;

            if (ImageData == null)
            {
                using (MemoryStream ms1 = new MemoryStream())
                {
                    SaveImage(image, decodeRectangle, ms1, TXlsImgType.Jpeg);
                    ImageData = ms1.ToArray();
                }
            }

            // TransparentColor stores red in the low byte, then green, then blue. Each channel
            // becomes a colour-key range of ±15, clamped to 0..255. For example, 0x0000FF (r=255,
            // g=0, b=0) gives the values 240 255 0 15 0 15.
            if (TransparentColor != -1)
            {
                int r = (int)(TransparentColor & 0xFF);
                int g = (int)((TransparentColor >> 8) & 0xFF);
                int b = (int)((TransparentColor >> 16) & 0xFF);
                ColorMask = TPdfTokens.GetString(TPdfToken.OpenArray) +
                    String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}", Math.Max(r - 15, 0), Math.Min(r + 15, 255), Math.Max(g - 15, 0), Math.Min(g + 15, 255), Math.Max(b - 15, 0), Math.Min(b + 15, 255))
                    + TPdfTokens.GetString(TPdfToken.CloseArray);
            }
        }

        /// <summary>
        /// TrueAndFalse decodes pngStream into ms1 through pngInfo. The width, height and bit depth
        /// are then read from BaseClass, Shield and LazyTables. Depth 16 is rejected. Colors counts
        /// the components per pixel for the predictor parameters.
        /// </summary>
        private void LoadPng(Stream pngStream, bool createMask)
        {
            using (MemoryStream ms1 = new MemoryStream())
            {
                NullPointer pngInfo = new NullPointer(ms1);
                TPdfPng.TrueAndFalse(pngStream, pngInfo);
                ImageData = ms1.ToArray();
                ImageWidth = (int)pngInfo.BaseClass;
                ImageHeight = (int)pngInfo.Shield;
                BitsPerComponent = pngInfo.LazyTables;
                if (BitsPerComponent == 16) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
                int Colors = 1;

                // The cases match the PNG colour types: 0 grey, 2 RGB, 3 palette, 4 grey with
                // alpha, 6 RGB with alpha. Any other value throws.
                switch (pngInfo.TheHttpRequest)
                {
                    case 0:
                        ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
                        // The grey transparency key is one 16-bit big-endian sample used as both
                        // min and max. For example, bytes 0x00 0x80 give 128, written as 128 128.
                        if (pngInfo.TernaryOp != null && pngInfo.TernaryOp.Length >= 2)
                        {
                            ColorMask = TPdfTokens.GetString(TPdfToken.OpenArray) +
                                  String.Format(CultureInfo.InvariantCulture, "{0} {0}", (pngInfo.TernaryOp[0] << 8) + pngInfo.TernaryOp[1])
                                  + TPdfTokens.GetString(TPdfToken.CloseArray);
                        }
                        break;
                    case 2:
                        ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
                        Colors = 3;
                        // Three 16-bit big-endian samples, each repeated as min and max. For
                        // example, bytes 00 FF 00 00 00 FF give 255 255 0 0 255 255.
                        if (pngInfo.TernaryOp != null && pngInfo.TernaryOp.Length >= 6)
                        {
                            ColorMask = TPdfTokens.GetString(TPdfToken.OpenArray) +
                                String.Format(CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}", (pngInfo.TernaryOp[0] << 8) + pngInfo.TernaryOp[1], (pngInfo.TernaryOp[2] << 8) + pngInfo.TernaryOp[3], (pngInfo.TernaryOp[4] << 8) + pngInfo.TernaryOp[5])
                                + TPdfTokens.GetString(TPdfToken.CloseArray);
                        }
                        break;
                    case 3:
                        // For palette images, transparency is not a colour key. GetSentences2
                        // builds ImplMap from the decoded data and TernaryOp, and ImplMap can
                        // later become AlphaMask.
                        ColorSpace = GetIndexedColorSpace(pngInfo.ConsumerKeyBox);
                        if (pngInfo.TernaryOp != null && pngInfo.TernaryOp.Length > 0)
                        {
                            pngInfo.ImplMap = TPdfPng.GetSentences2(ImageData, ImageWidth, ImageHeight, pngInfo.TernaryOp, BitsPerComponent);
                        }
                        break;
                    case 4:
                        {
                            // Types 4 and 6 only set the colour space here; any mask for them is
                            // whatever TrueAndFalse left in ImplMap.
                            ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
                            break;
                        }
                    case 6:
                        {
                            ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
                            Colors = 3;
                            break;
                        }
                    default:
                        PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
                        break;
                }

                // BitMask is copied every time, but it is only written when AlphaMask is also set,
                // because GetLine writes a mask object only in that case.
                if (createMask) AlphaMask = pngInfo.ImplMap;
                BitMask = pngInfo.Invalid;

                if (pngInfo.SequentialScan != 0)
                {
                    PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
                }

                // Predictor 15 tells the reader that each row starts with a PNG filter byte.
                // Colors, BitsPerComponent and Columns give the row length. For example, 8-bit RGB
                // with width 100 has rows of 300 bytes plus that filter byte.
                Filter = TPdfTokens.GetString(TPdfToken.FlateDecodeName);
                DecodeParms = TPdfTokens.GetString(TPdfToken.StartDictionary) +
                    String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15) +
                    String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", Colors) +
                    String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", BitsPerComponent) +
                    String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", ImageWidth) +
                    TPdfTokens.GetString(TPdfToken.EndDictionary);

                // These parameters are used only for the 8-bit soft-mask branch of
                // WriteImageObject, not for the 1-bit BitMask.
                MaskDecodeParms = TPdfTokens.GetString(TPdfToken.StartDictionary) +
                    String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15) +
                    String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", 1) + //This is Transparent or alpha mask, always 1.
                    String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", 8) +
                    String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", ImageWidth) +
                    TPdfTokens.GetString(TPdfToken.EndDictionary);
            }
        }

        /// <summary>
        /// Builds an Indexed colour space over DeviceRGB. hival is the number of RGB triples minus
        /// one, and the palette follows as a hex string. For example, a 6-byte palette gives hival
        /// 1 and 12 hex digits.
        /// </summary>
        private static string GetIndexedColorSpace(byte[] palette)
        {

            string Ret = 
                TPdfTokens.GetString(TPdfToken.OpenArray)
                + TPdfTokens.GetString(TPdfToken.IndexedName)
                + " " + TPdfTokens.GetString(TPdfToken.DeviceRGBName)
                + " " + String.Format(CultureInfo.InvariantCulture, "{0}", palette.Length / 3 - 1)
                + " ";

            StringBuilder sb = new StringBuilder();
            for(int i = 0; i < palette.Length; i++)
            {
                sb.Append(String.Format(CultureInfo.InvariantCulture, "{0:X2}", palette[i]));
            }
            Ret += "<" + sb.ToString() + ">"; 

            Ret += TPdfTokens.GetString(TPdfToken.CloseArray);

            return Ret;
        }

        /// <summary>
        /// ImageObjId and MaskObjId stay 0 until LineNumbers assigns them. ColorMask is a
        /// colour-key array string, while AlphaMask and BitMask hold mask stream bytes.
        /// </summary>
        private readonly int ImageId;
        private int ImageWidth;
        private int ImageHeight;
        private int BitsPerComponent;
        private string ColorSpace;
        private string Filter;
        private string DecodeParms;
        private string MaskDecodeParms;
        private string ColorMask;
        private byte[] AlphaMask;
        private readonly long TransparentColor;
        private byte[] BitMask;
        private int ImageObjId;
        private int MaskObjId;
        /// <summary>
        /// Writes the resource name (ImgPrefix plus ImageId) and the image object number. A mask
        /// object number is reserved as well but not written here. Repeated calls reuse the numbers
        /// they already have.
        /// </summary>
        public void LineNumbers(MD5Wrapper dataStream, NilExpr xRef)
        {
            MdbReader.PersistCommit(dataStream, TPdfTokens.GetString(TPdfToken.ImgPrefix) + ImageId.ToString(CultureInfo.InvariantCulture) + " ");
            if (ImageObjId <= 0) { ImageObjId = xRef.ToHtmlString(); }
            ConstantFold.ETagHeader(dataStream, ImageObjId);

            if (AlphaMask != null && MaskObjId <= 0) { MaskObjId = xRef.ToHtmlString(); }
        }

        public void ClearIndent(MD5Wrapper dataStream)
        {
            // Emits the name followed by the Do operator, which paints the XObject from the page
            // content.
            MdbReader.ToTimeSpan(dataStream, TPdfTokens.GetString(TPdfToken.ImgPrefix) + ImageId.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.CommandDo));
        }

        public void GetLine(MD5Wrapper dataStream, NilExpr xRef)
        {
            // Both objects use the numbers assigned by LineNumbers. The mask object is written
            // only when an AlphaMask exists.
            WriteImageObject(dataStream, xRef, false, ImageObjId);

            if (AlphaMask != null)
            {
                WriteImageObject(dataStream, xRef, true, MaskObjId);
            }
        }


        private void WriteImageObject(MD5Wrapper dataStream, NilExpr xRef, bool isMask, int objId)
        {
            // The mask object reuses Filter. Only LoadPng can set AlphaMask, so for masks that is
            // always FlateDecode.
            ConstantFold.AddKeyword(xRef, dataStream, objId);
            HttpBootstrap.TryGetByFirst(dataStream);
            HttpBootstrap.GetStream(dataStream, TPdfToken.TypeName, TPdfToken.XObjectName);
            HttpBootstrap.GetStream(dataStream, TPdfToken.SubtypeName, TPdfToken.ImageName);
            HttpBootstrap.ReadInternal(dataStream, TPdfToken.WidthName, ImageWidth);
            HttpBootstrap.ReadInternal(dataStream, TPdfToken.HeightName, ImageHeight);

            if (!isMask)
            {
                HttpBootstrap.ReadInternal(dataStream, TPdfToken.BitsPerComponentName, BitsPerComponent);
                // The entry is /Mask when a 1-bit mask exists and there is no colour key, otherwise /SMask.
                if (AlphaMask != null) HttpBootstrap.AsInLastLine(dataStream, MaskToken, ConstantFold.WithSerializer(MaskObjId));
                // If both AlphaMask and ColorMask exist, MaskToken chooses SMask, so the colour
                // key and the soft mask sit under different keys.
                if (ColorMask != null) HttpBootstrap.AsInLastLine(dataStream, TPdfToken.MaskName, ColorMask);
                HttpBootstrap.ReadInternal(dataStream, TPdfToken.LengthName, ImageData.Length);
                HttpBootstrap.AsInLastLine(dataStream, TPdfToken.ColorSpaceName, ColorSpace);
                if (DecodeParms != null) HttpBootstrap.AsInLastLine(dataStream, TPdfToken.DecodeParmsName, DecodeParms);
            }
            else
            {
                // The condition matches MaskToken. A 1-bit image mask is written only when the
                // dictionary refers to it as /Mask; otherwise this is an 8-bit DeviceGray soft
                // mask.
                if (BitMask != null && ColorMask == null)
                {
                    WriteBitMaskParams(dataStream);
                }
                else
                {
                    HttpBootstrap.ReadInternal(dataStream, TPdfToken.BitsPerComponentName, 8);
                    HttpBootstrap.ReadInternal(dataStream, TPdfToken.LengthName, AlphaMask.Length);
                    HttpBootstrap.GetStream(dataStream, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
                    if (MaskDecodeParms != null) HttpBootstrap.AsInLastLine(dataStream, TPdfToken.DecodeParmsName, MaskDecodeParms);
                }
            }
            HttpBootstrap.AsInLastLine(dataStream, TPdfToken.FilterName, Filter);
            HttpBootstrap.RollbackTo(dataStream);

            // The raw bytes sit between these two DestValue calls, and UndoLast follows them. This
            // order has to match the object opened by AddKeyword above.
            DestValue.FuncForWrapper(dataStream);
            if (!isMask) dataStream.ConvertInvoke(ImageData);
            else
            {
                if (BitMask != null && ColorMask == null) dataStream.ConvertInvoke(BitMask);
                else dataStream.ConvertInvoke(AlphaMask);
            }

            DestValue.LogLevelTest(dataStream);
            ConstantFold.UndoLast(dataStream);
        }

        /// <summary>
        /// Has to use exactly the same condition as the branches in WriteImageObject, so the key
        /// and the mask object's format agree.
        /// </summary>
        private TPdfToken MaskToken
        {
            get
            {
                if (BitMask != null && ColorMask == null) return TPdfToken.MaskName;
                return TPdfToken.SMaskName;
            }
        }

        /// <summary>
        /// A PDF image mask must use 1 bit per component and ImageMask true, and must have no
        /// ColorSpace, which is why none is written.
        /// </summary>
        private void WriteBitMaskParams(MD5Wrapper dataStream)
        {
            HttpBootstrap.ReadInternal(dataStream, TPdfToken.BitsPerComponentName, 1);
            HttpBootstrap.ReadInternal(dataStream, TPdfToken.LengthName, BitMask.Length);
            HttpBootstrap.GetStream(dataStream, TPdfToken.ImageMaskName, TPdfToken.TrueText);
        }


        /// <summary>
        /// A null or non-Migrator argument sorts after this instance. The order of checks is data
        /// length, data bytes, ordinal colour space, transparent colour, mask presence (none
        /// first), mask length, then mask bytes. ImageId, dimensions, Filter and BitMask are not
        /// compared. For example, data lengths of 100 and 120 give a negative result.
        /// </summary>
        public int CompareTo(object obj)
        {
            Migrator other = obj as Migrator;
            if (other == null) { return 1; }

            int Result = this.ImageData.Length.CompareTo(other.ImageData.Length);
            if (Result != 0) { return Result; }

            for (int iLine = 0; iLine < ImageData.Length; iLine++)
            {
                int iCol = ImageData[iLine].CompareTo(other.ImageData[iLine]);
                if (iCol != 0) { return iCol; }
            }

            Result = String.CompareOrdinal(ColorSpace, other.ColorSpace);
            if (Result != 0) { return Result; }

            int transCompare = TransparentColor.CompareTo(other.TransparentColor);
            if (transCompare != 0) { return transCompare; }

            // When both masks are null the instances compare equal; a null mask sorts before a
            // non-null one.
            if (AlphaMask == null)
            {
                if (other.AlphaMask != null) return -1;
                else return 0;
            }
            else
            {
                if (other.AlphaMask == null) return 1;
            }

            Result = this.AlphaMask.Length.CompareTo(other.AlphaMask.Length);
            if (Result != 0) { return Result; }

            for (int iLine = 0; iLine < AlphaMask.Length; iLine++)
            {
                int iCol = this.AlphaMask[iLine].CompareTo(other.AlphaMask[iLine]);
                if (iCol != 0) { return iCol; }
            }
            return 0;
        }
    }
}
