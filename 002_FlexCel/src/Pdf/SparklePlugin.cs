/*
 * Turns a picture into a PDF image XObject: raw stream bytes, colour space, filter, decode
 * parameters and an optional soft or bit mask. The constructor picks one of three paths. A stream
 * that TPdfPng.LogData accepts is parsed as PNG directly. A forced or native JPEG is embedded as
 * DCT data. Anything else is re-encoded to PNG in memory and then parsed. BuildRegEx must run
 * before GetCheckSum, because it reserves the object ids that GetCheckSum writes under. CompareTo
 * orders images by content.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class SparklePlugin : IComparable
    {
        /// <summary>
        /// Stream bytes of the image object: JPEG file bytes, or the output that
        /// TPdfPng.TestAssignment wrote for a PNG.
        /// </summary>
        private byte[] ImageData;
        private readonly int ImageId;
        private int ImageWidth, ImageHeight;
        private int BitsPerComponent;
        private string ColorSpace;
        private string Filter;
        private string DecodeParms;
        private string SMaskDecodeParms;
        /// <summary>
        /// PDF Mask array of colour ranges, or null when there is no colour-key transparency.
        /// </summary>
        private string ColorKeyMask;
        /// <summary>
        /// Soft-mask bytes. It is non-null only on the PNG path with useAlpha, and it decides
        /// whether a second XObject is written.
        /// </summary>
        private byte[] SMaskData;
        private byte[] BitMaskData;
        /// <summary>
        /// -1 means none; otherwise the low byte is red, the next is green and the next is blue.
        /// </summary>
        private readonly long TransparentColor;
        /// <summary>
        /// Both ids stay 0 until BuildRegEx reserves them.
        /// </summary>
        private int ImageObjectId;
        private int SMaskObjectId;

        public SparklePlugin(TUIImage image, int imageId, Stream imageStream, long transparentColor, bool forceJpeg, bool useAlpha, TUIRectangle bounds)
        {
            ImageId = imageId;
            ColorKeyMask = null;
            SMaskData = null;
            TransparentColor = transparentColor;
            // A stream that passes the PNG check is rewound and parsed without decoding it into a
            // TUIImage.
            if (imageStream != null && TPdfPng.LogData(imageStream))
            {
                imageStream.Position = 0;
                LoadPng(imageStream, useAlpha);
                return;
            }

            TUIImage img = image;
            try
            {
                // An image decoded here from the stream is owned by this constructor and released
                // in the finally block.
                if (image == null && imageStream != null)
                {
                    imageStream.Position = 0;
                    img = TUIImage.FromStream(imageStream);
                }

                // forceJpeg sends even non-JPEG images through the JPEG path, where they are
                // re-encoded.
                if (forceJpeg || img.RawFormat == TXlsImgType.Jpeg)
                {
                    LoadJpeg(img, imageStream, bounds);
                    return;
                }
                LoadAsPng(img, useAlpha, bounds);
            }
            finally
            {
                // Only an image created here is disposed; the caller's image is left alone.
                if (img != null && !ReferenceEquals(img, image)) img.Dispose();
            }
        }

        /// <summary>
        /// Re-encodes the image as PNG in memory so that every non-JPEG input goes through the same
        /// LoadPng parser.
        /// </summary>
        private void LoadAsPng(TUIImage image, bool useAlpha, TUIRectangle bounds)
        {
            using (var pngStream = new MemoryStream())
            {
                SaveImage(image, bounds, pngStream, TXlsImgType.Png);
                pngStream.Position = 0;
                LoadPng(pngStream, useAlpha);
            }
        }

        private static void SaveImage(TUIImage image, TUIRectangle bounds, MemoryStream output, TXlsImgType imageType)
        {
            // Metafiles are rasterised within bounds first, and that temporary raster is disposed
            // after saving.
            if (image.IsMetafile)
            {
                using (TUIImage raster = image.RasterMetafile(bounds))
                    raster.Save(output, imageType);
            }
            else image.Save(output, imageType);
        }

        private void LoadJpeg(TUIImage image, Stream imageStream, TUIRectangle bounds)
        {
            var memStream = imageStream as MemoryStream;
            // When the caller's stream is a MemoryStream holding a JPEG its bytes are embedded as they are; any
            // other stream leads to re-encoding below.
            if (memStream != null && image.RawFormat == TXlsImgType.Jpeg) ImageData = memStream.ToArray();
            else ImageData = null;

            // A DCT stream is always written as 8 bits per component with no decode parameters.
            BitsPerComponent = 8;
            DecodeParms = null;
            SMaskDecodeParms = null;
            if (image.Is8bitGrayscale)
            {
                ColorSpace = CommandBinder.GetAccessToken(TPdfToken.DeviceGrayName);
            }
            else ColorSpace = CommandBinder.GetAccessToken(TPdfToken.DeviceRGBName);

            Filter = CommandBinder.GetAccessToken(TPdfToken.DCTDecodeName);
            ImageWidth = (int)image.Width;
            ImageHeight = (int)image.Height;

            // This is reached when the source was not a MemoryStream or not a native JPEG, so the
            // image is encoded as JPEG here.
            if (ImageData == null)
            {
                using (var jpegStream = new MemoryStream())
                {
                    SaveImage(image, bounds, jpegStream, TXlsImgType.Jpeg);
                    ImageData = jpegStream.ToArray();
                }
            }

            // Each channel gets a ±15 key range clamped to 0–255. For example, TransparentColor
            // 0xFF gives red 255, green 0 and blue 0, so the ranges are 240 255 0 15 0 15.
            if (TransparentColor != -1)
            {
                int red = (int)(TransparentColor & 0xFF), green = (int)((TransparentColor >> 8) & 0xFF), blue = (int)((TransparentColor >> 16) & 0xFF);
                ColorKeyMask = CommandBinder.GetAccessToken(TPdfToken.OpenArray) +
                    String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}",
                        Math.Max(red - 15, 0), Math.Min(red + 15, 255),
                        Math.Max(green - 15, 0), Math.Min(green + 15, 255),
                        Math.Max(blue - 15, 0), Math.Min(blue + 15, 255)) +
                    CommandBinder.GetAccessToken(TPdfToken.CloseArray);
            }
        }

        private void LoadPng(Stream pngStream, bool useAlpha)
        {
            using (var output = new MemoryStream())
            {
                FindAllCommand pngInfo = new FindAllCommand(output);
                // TestAssignment writes the image data into output and fills pngInfo; every field
                // below is read after it returns.
                TPdfPng.TestAssignment(pngStream, pngInfo);

                ImageData = output.ToArray();
                ImageWidth = (int)pngInfo.DLeftToRight;
                ImageHeight = (int)pngInfo.WriteConcern;
                BitsPerComponent = pngInfo.ChainConfigs;
                // 16-bit samples are rejected rather than converted.
                if (BitsPerComponent == 16) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

                int numComponents = 1;
                // ShowNextEvent holds the PNG colour type: 0 grey, 2 RGB, 3 palette, 4 grey with
                // alpha, 6 RGB with alpha. Any other value throws.
                switch (pngInfo.ShowNextEvent)
                {
                    case 0:
                        {
                            ColorSpace = CommandBinder.GetAccessToken(TPdfToken.DeviceGrayName);
                            // A grey transparency entry is one big-endian 16-bit sample used as
                            // both ends of the range. For example, bytes 0x00 0x80 give [128 128].
                            if (pngInfo.IsInitialized != null && pngInfo.IsInitialized.Length >= 2)
                                ColorKeyMask = CommandBinder.GetAccessToken(TPdfToken.OpenArray) +
                                    String.Format(CultureInfo.InvariantCulture, "{0} {0}", (pngInfo.IsInitialized[0] << 8) + pngInfo.IsInitialized[1]) +
                                    CommandBinder.GetAccessToken(TPdfToken.CloseArray);
                            break;
                        }
                    case 2:
                        {
                            ColorSpace = CommandBinder.GetAccessToken(TPdfToken.DeviceRGBName);
                            numComponents = 3;
                            // An RGB transparency entry holds three big-endian 16-bit samples,
                            // each repeated as the minimum and maximum of its range.
                            if (pngInfo.IsInitialized != null && pngInfo.IsInitialized.Length >= 6)
                                ColorKeyMask = CommandBinder.GetAccessToken(TPdfToken.OpenArray) +
                                    String.Format(CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}",
                                        (pngInfo.IsInitialized[0] << 8) + pngInfo.IsInitialized[1],
                                        (pngInfo.IsInitialized[2] << 8) + pngInfo.IsInitialized[3],
                                        (pngInfo.IsInitialized[4] << 8) + pngInfo.IsInitialized[5]) +
                                    CommandBinder.GetAccessToken(TPdfToken.CloseArray);
                            break;
                        }
                    case 3:
                        {
                            ColorSpace = GetIndexedColorSpace(pngInfo.BlockCaretRaw);
                            // Palette transparency is turned into Thisadjust by UnscaleSize, so it
                            // can become the soft mask below.
                            if (pngInfo.IsInitialized != null && pngInfo.IsInitialized.Length != 0)
                                pngInfo.Thisadjust = TPdfPng.UnscaleSize(ImageData, ImageWidth, ImageHeight, pngInfo.IsInitialized, BitsPerComponent);
                            break;
                        }
                    case 4:
                        {
                            ColorSpace = CommandBinder.GetAccessToken(TPdfToken.DeviceGrayName);
                            break;
                        }
                    case 6:
                        {
                            ColorSpace = CommandBinder.GetAccessToken(TPdfToken.DeviceRGBName);
                            numComponents = 3;
                            break;
                        }
                    default:
                        PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
                        break;
                }

                // Without useAlpha, SMaskData stays null and no mask object is written.
                // BitMaskData is still kept and changes SMaskKey.
                if (useAlpha) SMaskData = pngInfo.Thisadjust;
                BitMaskData = pngInfo.QnaMsgEvent;

                // A non-zero NoMatch from the parser marks the PNG as invalid.
                if (pngInfo.NoMatch != 0) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

                Filter = CommandBinder.GetAccessToken(TPdfToken.FlateDecodeName);
                // Predictor 15 lets the reader undo PNG row filters. Colors and BitsPerComponent
                // describe one pixel, and Columns is the row width in pixels.
                DecodeParms = CommandBinder.GetAccessToken(TPdfToken.StartDictionary) +
                    String.Format(CultureInfo.InvariantCulture, CommandBinder.GetAccessToken(TPdfToken.PredictorName) + " {0} ", 15) +
                    String.Format(CultureInfo.InvariantCulture, CommandBinder.GetAccessToken(TPdfToken.ColorsName) + " {0} ", numComponents) +
                    String.Format(CultureInfo.InvariantCulture, CommandBinder.GetAccessToken(TPdfToken.BitsPerComponentName) + " {0} ", BitsPerComponent) +
                    String.Format(CultureInfo.InvariantCulture, CommandBinder.GetAccessToken(TPdfToken.ColumnsName) + " {0} ", ImageWidth) +
                    CommandBinder.GetAccessToken(TPdfToken.EndDictionary);

                // The soft mask is always a single 8-bit channel with the same width.
                SMaskDecodeParms = CommandBinder.GetAccessToken(TPdfToken.StartDictionary) +
                    String.Format(CultureInfo.InvariantCulture, CommandBinder.GetAccessToken(TPdfToken.PredictorName) + " {0} ", 15) +
                    String.Format(CultureInfo.InvariantCulture, CommandBinder.GetAccessToken(TPdfToken.ColorsName) + " {0} ", 1) +
                    String.Format(CultureInfo.InvariantCulture, CommandBinder.GetAccessToken(TPdfToken.BitsPerComponentName) + " {0} ", 8) +
                    String.Format(CultureInfo.InvariantCulture, CommandBinder.GetAccessToken(TPdfToken.ColumnsName) + " {0} ", ImageWidth) +
                    CommandBinder.GetAccessToken(TPdfToken.EndDictionary);
            }
        }

        /// <summary>
        /// Builds an Indexed colour space over DeviceRGB from palette bytes in RGB triples. The
        /// highest index is entries minus one. For example, 6 bytes give 2 entries, index 1 and hex
        /// FF000000FF00.
        /// </summary>
        private static string GetIndexedColorSpace(byte[] palette)
        {
            string header = CommandBinder.GetAccessToken(TPdfToken.OpenArray) + CommandBinder.GetAccessToken(TPdfToken.IndexedName) + " " +
                CommandBinder.GetAccessToken(TPdfToken.DeviceRGBName) + " " +
                String.Format(CultureInfo.InvariantCulture, "{0}", palette.Length / 3 - 1) + " ";

            var hex = new StringBuilder();
            for (int i = 0; i < palette.Length; i++)
                hex.Append(String.Format(CultureInfo.InvariantCulture, "{0:X2}", palette[i]));

            return header + "<" + hex.ToString() + ">" + CommandBinder.GetAccessToken(TPdfToken.CloseArray);
        }

        public void BuildRegEx(AbstractParser writer, LayerActions xref)
        {
            // Writes the resource name as ImgPrefix plus the id, then the object id through
            // Refund.ProcessBundles.
            ChaserCaughtUp.CreateKeyInput(writer, CommandBinder.GetAccessToken(TPdfToken.ImgPrefix) + ImageId.ToString(CultureInfo.InvariantCulture) + " ");
            // Ids are reserved once per instance; a soft-mask id is reserved only when mask data
            // exists.
            if (ImageObjectId <= 0) ImageObjectId = xref.JValueEquals();
            Refund.ProcessBundles(writer, ImageObjectId);
            if (SMaskData != null && SMaskObjectId <= 0) SMaskObjectId = xref.JValueEquals();
        }

        /// <summary>
        /// Writes the image name followed by the Do operator, which paints the image in a content
        /// stream.
        /// </summary>
        public void GetRunning(AbstractParser writer)
        {
            ChaserCaughtUp.EmitDispose(writer, CommandBinder.GetAccessToken(TPdfToken.ImgPrefix) + ImageId.ToString(CultureInfo.InvariantCulture) + " " +
                CommandBinder.GetAccessToken(TPdfToken.CommandDo));
        }

        /// <summary>
        /// Writes the main image object, then the mask object under SMaskObjectId when a soft mask
        /// exists.
        /// </summary>
        public void GetCheckSum(AbstractParser writer, LayerActions xref)
        {
            WriteImageObject(writer, xref, false, ImageObjectId);
            if (SMaskData != null) WriteImageObject(writer, xref, true, SMaskObjectId);
        }

        private void WriteImageObject(AbstractParser writer, LayerActions xref, bool isMask, int objectId)
        {
            Refund.EndBreakLease(xref, writer, objectId);
            NamingStyle.GetPort(writer);
            NamingStyle.GetBlobStorage(writer, TPdfToken.TypeName, TPdfToken.XObjectName);
            NamingStyle.GetBlobStorage(writer, TPdfToken.SubtypeName, TPdfToken.ImageName);
            NamingStyle.CreateTypeface(writer, TPdfToken.WidthName, ImageWidth);
            NamingStyle.CreateTypeface(writer, TPdfToken.HeightName, ImageHeight);
            // The main image refers to its mask and carries the colour space, colour key and
            // decode parameters. The mask object is either a 1-bit image mask or an 8-bit
            // DeviceGray soft mask.
            if (!isMask)
            {
                NamingStyle.CreateTypeface(writer, TPdfToken.BitsPerComponentName, BitsPerComponent);
                // The reference uses Mask when bit-mask data exists and SMask otherwise; see
                // SMaskKey.
                if (SMaskData != null) NamingStyle.WriteName(writer, SMaskKey, Refund.Selector(SMaskObjectId));
                if (ColorKeyMask != null)
                {
                    NamingStyle.WriteName(writer, TPdfToken.MaskName, ColorKeyMask);
                }
                NamingStyle.CreateTypeface(writer, TPdfToken.LengthName, ImageData.Length);
                NamingStyle.WriteName(writer, TPdfToken.ColorSpaceName, ColorSpace);
                if (DecodeParms != null)
                {
                    NamingStyle.WriteName(writer, TPdfToken.DecodeParmsName, DecodeParms);
                }
            }
            else if (BitMaskData != null && ColorKeyMask == null) WriteBitMaskHeader(writer);
            else
            {
                NamingStyle.CreateTypeface(writer, TPdfToken.BitsPerComponentName, 8);
                NamingStyle.CreateTypeface(writer, TPdfToken.LengthName, SMaskData.Length);
                NamingStyle.GetBlobStorage(writer, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
                if (SMaskDecodeParms != null)
                {
                    NamingStyle.WriteName(writer, TPdfToken.DecodeParmsName, SMaskDecodeParms);
                }
            }
            NamingStyle.WriteName(writer, TPdfToken.FilterName, Filter);
            NamingStyle.AddParameter(writer);
            // The header is complete at this point; the stream body written next uses the same
            // main, bit-mask or soft-mask choice as the header.
            TwitterStream.ExportGraph(writer);

            if (!isMask)
            {
                writer.GetPredicate(ImageData);
            }
            else if (BitMaskData != null) writer.GetPredicate(BitMaskData);
            else writer.GetPredicate(SMaskData);

            TwitterStream.SetFullName(writer);
            Refund.SpeedTest(writer);
        }

        /// <summary>
        /// Selects the dictionary key the main image uses to point at its mask object.
        /// </summary>
        private TPdfToken SMaskKey
        {
            get
            {
                if (BitMaskData != null) return TPdfToken.MaskName;
                return TPdfToken.SMaskName;
            }
        }

        /// <summary>
        /// Writes a 1-bit stencil mask header marked as an image mask.
        /// </summary>
        private void WriteBitMaskHeader(AbstractParser writer)
        {
            NamingStyle.CreateTypeface(writer, TPdfToken.BitsPerComponentName, 1);
            NamingStyle.CreateTypeface(writer, TPdfToken.LengthName, BitMaskData.Length);
            NamingStyle.GetBlobStorage(writer, TPdfToken.ImageMaskName, TPdfToken.TrueText);
        }

        /// <summary>
        /// Orders images by data length, then data bytes, then colour space, then transparent colour,
        /// then mask. An image without a mask sorts first. Id and size are not compared.
        /// </summary>
        public int CompareTo(object obj)
        {
            SparklePlugin other = obj as SparklePlugin;
            // Null or any object of another type sorts before this one.
            if (other == null) return 1;

            {
                int diff = ImageData.Length.CompareTo(other.ImageData.Length);
                if (diff != 0) return diff;
            }
            // Both arrays have equal length here, so indexing other.ImageData stays in range.
            for (int i = 0; i < ImageData.Length; i++)
            {
                int diff = ImageData[i].CompareTo(other.ImageData[i]);
                if (diff != 0) return diff;
            }

            int sdiff = String.CompareOrdinal(ColorSpace, other.ColorSpace);
            if (sdiff != 0) return sdiff;

            int idiff = TransparentColor.CompareTo(other.TransparentColor);
            if (idiff != 0) return idiff;

            // The mask bytes are compared in the same way as the image bytes, after the null
            // checks.
            if (SMaskData == null)
            {
                if (other.SMaskData != null) return -1;
                return 0;
            }
            if (other.SMaskData == null) return 1;

            {
                int diff = SMaskData.Length.CompareTo(other.SMaskData.Length);
                if (diff != 0) return diff;
            }
            for (int i = 0; i < SMaskData.Length; i++)
            {
                int diff = SMaskData[i].CompareTo(other.SMaskData[i]);
                if (diff != 0) return diff;
            }
            return 0;
        }
    }
}
