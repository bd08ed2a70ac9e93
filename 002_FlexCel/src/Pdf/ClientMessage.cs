/*
 * Turns an image into the bytes and dictionary entries of a PDF image object, then writes that
 * object and any mask object it needs. The constructor picks one of three paths. A stream that
 * TPdfPng.HidePreview accepts is parsed directly by FillFromStream. A JPEG source, or any image
 * when allowJpegOnBW is set, goes through FromJpeg. Anything else is saved as PNG and parsed by
 * FillFromStream. These paths fill the shared fields (data, size, colour space, filter, decode
 * parameters, masks) that the writers read later. CloseInternal assigns object numbers and must
 * run before OnDelete, and CompareTo returns 0 for instances with equal data, colour space,
 * transparent colour and soft mask.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Represents some information stored in an image. It's an object because
    /// once <see cref="ClientMessage"/> objects are build, they are independent of the image,
    /// so they can be loaded and unloaded from memory independently of the image they come from.
    /// </summary>
    internal class ClientMessage :IComparable
    {
        #region Variables
        /// <summary>
        /// Appended to the image name prefix, both in the resource entry written by CloseInternal
        /// and in the paint command written by NameStartsWith.
        /// </summary>
        private readonly int ImageNumber;

        private byte[] ImageData;
        private int ImageWidth;
        private int ImageHeight;
        private int BitsPerComponent;
        private string ColorSpace;
        private string Filter;
        private string DecodeParms;
        private string MaskDecodeParms;
        /// <summary>
        /// -1 means there is no transparent colour. Otherwise the low byte is red, the next byte
        /// green and the next blue, as FromJpeg unpacks it.
        /// </summary>
        private readonly long TransparentColor;
        /// <summary>
        /// PDF colour-key array text, written as the Mask entry of the main image dictionary when
        /// it is not null.
        /// </summary>
        private string ColorKeyMask;

        /// <summary>
        /// Object numbers are allocated lazily by CloseInternal; a value of zero or below means
        /// none has been assigned yet.
        /// </summary>
        private int ObjectId;
        /// <summary>
        /// Soft mask bytes. They are kept only when flate is allowed, and their presence decides
        /// whether OnDelete writes a second object.
        /// </summary>
        private byte[] MaskData;
        private int MaskObjectId;
        /// <summary>
        /// One-bit mask bytes from the parser; when present, the mask reference uses the Mask key
        /// instead of SMask.
        /// </summary>
        private byte[] OneBitMaskData;
        #endregion

        #region Constructor
        /// <summary>
        /// Creates a new <see cref="ClientMessage"/>.
        /// </summary>
        /// <param name="image"></param>
        /// <param name="imgNo"></param>
        /// <param name="imgStream">A FlexCel stream if we already have one created. If not, the stream in the image will be used.</param>
        /// <param name="alpha">Transparent color for this image, or -1 if there is none.</param>
        /// <param name="allowJpegOnBW">The image should be released as JPEG even if it's a B/W lineart.</param>
        /// <param name="allowZiping">Allow to write images using flate (PDF 1.2+).</param>
        /// <param name="destination">Destination rectangle (original image, not in the pdf file) where the image will be placed.</param>
        public ClientMessage(
            TUIImage image, 
            int imgNo, 
            Stream imgStream,
            long alpha, 
            bool allowJpegOnBW, bool allowZiping, TUIRectangle destination
            )
        {
            ImageNumber = imgNo;
            // Both mask fields stay null unless a path below sets them, and the writers test them
            // for null to decide what to emit.
            ColorKeyMask = null;
            MaskData = null;
            TransparentColor = alpha;

            // The position is reset after the HidePreview check so that the parser starts reading
            // at the first byte.
            if (imgStream != null && TPdfPng.HidePreview(imgStream))
            {
                imgStream.Position = 0;
                FillFromStream(imgStream, allowZiping);
                return;
            }

            TUIImage imgFull = image;
            try
            {
                // With no image given, one is decoded from the stream. The finally block disposes
                // only an image created here, never the caller's.
                if (image == null && imgStream != null) { imgStream.Position = 0; imgFull = TUIImage.FromStream(imgStream); }
                // When allowJpegOnBW is set, even a non-JPEG image is encoded as JPEG.
                if (allowJpegOnBW || imgFull.RawFormat == TXlsImgType.Jpeg)
                {
                    FromJpeg(imgFull, imgStream, destination);
                }
                else
                {
                    FromBitmap(imgFull, allowZiping, destination);
                }
            }
            finally
            {
                if (imgFull != null && !ReferenceEquals(imgFull, image)) imgFull.Dispose();
            }
        }

        /// <summary>
        /// Re-encodes the image as PNG in memory, rewinds the stream and parses it, so every
        /// non-JPEG source ends in the same flate form as a stream parsed directly.
        /// </summary>
        private void FromBitmap(TUIImage image, bool allowFlate, TUIRectangle destination)
        {
            using (MemoryStream ms = new())
            {
                ReleaseImage(image, destination, ms, TXlsImgType.Png);
			
                ms.Position = 0;
                FillFromStream(ms, allowFlate);
            }
        }

        /// <summary>
        /// Metafiles are first rasterised to the destination rectangle, and that temporary raster
        /// is disposed after saving; bitmaps are saved as they are.
        /// </summary>
        private static void ReleaseImage(TUIImage image, TUIRectangle destination, MemoryStream imgStream, TXlsImgType imageFormat)
        {
            if (image.IsMetafile)
            {
                using TUIImage newImage = image.RasterMetafile(destination);
                newImage.Save(imgStream, imageFormat);
            }
            else
            {
                image.Save(imgStream, imageFormat);
            }
        }

        private void FromJpeg(TUIImage image, Stream imgStream, TUIRectangle destination)
        {
            // The bytes of a JPEG in a MemoryStream are embedded unchanged, and ToArray takes the whole
            // buffer whatever the position. Other images and stream kinds are ignored, and the image is
            // re-encoded below.
            if (imgStream is MemoryStream ms && image.RawFormat == TXlsImgType.Jpeg) ImageData = ms.ToArray();
            else ImageData = null;

            // JPEG data is always described as 8 bits per component with no decode parameters, and
            // in only a gray or an RGB colour space.
            BitsPerComponent = 8;
            DecodeParms = null;
            MaskDecodeParms = null;
            if (image.Is8bitGrayscale) ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
            else ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);

            Filter = TPdfTokens.GetString(TPdfToken.DCTDecodeName);
            ImageWidth = (int)image.Width;
            ImageHeight = (int)image.Height;

            // This is reached when the source was not a JPEG held in a MemoryStream, so the image
            // is encoded as JPEG here.
            if (ImageData == null)
            {
                using (MemoryStream ms1 =new())
                {
                    ReleaseImage(image, destination, ms1, TXlsImgType.Jpeg);
                    ImageData = ms1.ToArray();
                }
            }

            if (TransparentColor != -1)
            {
                // Each channel gets a range of plus or minus 15, clamped to 0..255. Example:
                // 0x102030 gives r=48, g=32, b=16, so the array is [33 63 17 47 1 31].
                int r = (int)(TransparentColor & 0xFF);
                int g = (int)((TransparentColor >> 8) & 0xFF);
                int b = (int)((TransparentColor >> 16) & 0xFF);

                ColorKeyMask = TPdfTokens.GetString(TPdfToken.OpenArray) +
                    string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}", Math.Max(r - 15, 0), Math.Min(r + 15, 255),
                    Math.Max(g - 15, 0), Math.Min(g + 15, 255),
                    Math.Max(b - 15, 0), Math.Min(b + 15, 255)) +
                    TPdfTokens.GetString(TPdfToken.CloseArray);
            }
        }


        /// <summary>
        /// Parses image bytes through TPdfPng.HasSet into ep, then copies the size, depth, colour
        /// space, masks and flate decode parameters into the fields. Unsupported input throws
        /// ErrInvalidPngImage: 16 bits per component, an unknown colour type, or a nonzero
        /// Gen2ItemsCount.
        /// </summary>
        private void FillFromStream(Stream imgStream, bool allowFlate)
		{
			using (MemoryStream ms1 = new())
			{
                // ep wraps ms1 so the parser writes the image bytes there and returns everything
                // else in ep's fields.
                CV_EXPROCFLAGS ep = new(ms1);
                TPdfPng.HasSet(imgStream, ep);

                ImageData = ms1.ToArray();
                ImageWidth = (int)ep.VerArgs;
                ImageHeight = (int)ep.Bracket;
                BitsPerComponent = ep.KvpType;
                if (BitsPerComponent == 16) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

                // Stays 1 for gray, indexed and gray+alpha, which use one component per pixel. It
                // becomes the Colors value in DecodeParms.
                int colors = 1;
                switch (ep.Phonenumber)
                {
                    case 0: //greyscale
                        ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);

                        // Two transparency bytes form one big-endian value used as both ends of
                        // the range. Example: {0x01, 0x00} gives 256, so the text is [256 256].
                        if (ep.FloatRect != null && ep.FloatRect.Length >= 2)
                            ColorKeyMask = TPdfTokens.GetString(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture, "{0} {0}", (ep.FloatRect[0] << 8) + ep.FloatRect[1]) + TPdfTokens.GetString(TPdfToken.CloseArray);
                        break;
                    case 2: //true color
                        ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
                        colors = 3;
                        // Six bytes give three big-endian values, one per channel, each repeated
                        // as min and max. Example: {0,255,0,0,0,16} gives [255 255 0 0 16 16].
                        if (ep.FloatRect != null && ep.FloatRect.Length >= 6)
                            ColorKeyMask = TPdfTokens.GetString(TPdfToken.OpenArray) +
                                string.Format(CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}",
                                (ep.FloatRect[0] << 8) + ep.FloatRect[1],
                                (ep.FloatRect[2] << 8) + ep.FloatRect[3],
                                (ep.FloatRect[4] << 8) + ep.FloatRect[5]
                                ) +
                                TPdfTokens.GetString(TPdfToken.CloseArray);
                        break;
                    case 3: //indexed
                        // The palette becomes the colour space itself, and GetIndexedColorSpace
                        // reads it as RGB triples.
                        ColorSpace = GetIndexedColorSpace(ep.MouseData);
                        if (ep.FloatRect != null && ep.FloatRect.Length > 0) ep.ShopVerb = TPdfPng.Unauthorized(ImageData, ImageWidth, ImageHeight, ep.FloatRect, BitsPerComponent); //If it has trans, we have to save indexed anyway.
                        break;
                    case 4: //greyscale+alpha
                        ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
                        break;
                    case 6: //truecolor+alpha
                        ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
                        colors = 3;
                        break;
                    default:
                        PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
                        break;
                }

                // Without flate, MaskData stays null and no soft mask object is written, while the
                // one-bit mask is kept either way.
                if (allowFlate) MaskData = ep.ShopVerb;
                OneBitMaskData = ep.FireOnceNow;

                if (ep.Gen2ItemsCount != 0)
                {
                    PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
                }

                Filter = TPdfTokens.GetString(TPdfToken.FlateDecodeName);

                // Predictor 15 declares PNG-style row filtering, and Colors, BitsPerComponent and
                // Columns give a reader the row size it needs to undo it. Example: an RGB image, 8
                // bits, 100 pixels wide gives Predictor 15 Colors 3 BitsPerComponent 8 Columns
                // 100.
                DecodeParms = TPdfTokens.GetString(TPdfToken.StartDictionary) + string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15) +
                    string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", colors) +
                    string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", BitsPerComponent) +
                    string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", ImageWidth) +
                    TPdfTokens.GetString(TPdfToken.EndDictionary);

                // The mask is always described as one 8-bit component per pixel, matching the
                // 8-bit DeviceGray dictionary WriteImage writes for a soft mask.
                MaskDecodeParms = TPdfTokens.GetString(TPdfToken.StartDictionary) + string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15) +
                    string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", 1) +
                    string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", 8) +
                    string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", ImageWidth) +
                    TPdfTokens.GetString(TPdfToken.EndDictionary);

            }
        }


        /// <summary>
        /// Builds an Indexed array over DeviceRGB whose highest index is the entry count minus one,
        /// followed by the palette as uppercase hex. Example: a 48-byte palette has 16 entries, so
        /// the highest index is 15, and the hex string is 96 digits.
        /// </summary>
        private static string GetIndexedColorSpace(byte[] palette)
        {
            string palArray = TPdfTokens.GetString(TPdfToken.OpenArray) + TPdfTokens.GetString(TPdfToken.IndexedName) + " " + TPdfTokens.GetString(TPdfToken.DeviceRGBName) + " "
                + string.Format(CultureInfo.InvariantCulture, "{0}", palette.Length / 3 - 1) + " ";
            StringBuilder sb = new();
            for (int i = 0; i < palette.Length; i++)
            {
                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0:X2}", palette[i]));
            }

            return palArray + "<" + sb + ">" + TPdfTokens.GetString(TPdfToken.CloseArray);
        }


        #endregion

        #region PDF Code
        /// <summary>
        /// Writes the resource name and a reference to this image's object. Object numbers come
        /// from io on the first call only, so repeated calls reuse them, and OnDelete later writes
        /// the objects under these numbers.
        /// </summary>
        public void CloseInternal(Widget1 sw, DifferentItem2 io)
        {
            LeafEnumerate.TestUsername(sw, TPdfTokens.GetString(TPdfToken.ImgPrefix) + ImageNumber.ToString(CultureInfo.InvariantCulture) + " ");

            if (ObjectId <= 0)
            {
                ObjectId = io.RemapMany();
            }
            IconCache.AllColumns(sw, ObjectId);

            if (MaskData != null && MaskObjectId <= 0)
            {
                MaskObjectId = io.RemapMany();
            }

        }
        
        /// <summary>
        /// Writes the line that paints this image by its resource name, ending in the Do command.
        /// </summary>
        public void NameStartsWith(Widget1 sw)
        {
            LeafEnumerate.VisitChoice(sw, TPdfTokens.GetString(TPdfToken.ImgPrefix) + ImageNumber.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.CommandDo));
        }

        /// <summary>
        /// Writes the main image object, then the mask object under MaskObjectId when soft mask
        /// data exists.
        /// </summary>
        public void OnDelete(Widget1 sw, DifferentItem2 io)
        {
            WriteImage( sw, io, false, ObjectId);
            if (MaskData != null)
            {
                WriteImage( sw, io, true,  MaskObjectId);
            }
        }

        /// <summary>
        /// Writes one image XObject. With makeMask false it holds the colour data and mask links.
        /// With makeMask true it holds either a one-bit image mask or an 8-bit gray soft mask. Both
        /// use the same Filter.
        /// </summary>
        private void WriteImage(Widget1 sw, DifferentItem2 io, bool makeMask, int mainId)
        {
            IconCache.GoNext(io, sw, mainId);

            //Image dictionary AND Soft mask.
            OAuthChannel.UpdatePosition(sw);
            OAuthChannel.LoadSettings(sw, TPdfToken.TypeName, TPdfToken.XObjectName);
            OAuthChannel.LoadSettings(sw, TPdfToken.SubtypeName, TPdfToken.ImageName);
            OAuthChannel.ExistingEvent(sw, TPdfToken.WidthName, ImageWidth);
            OAuthChannel.ExistingEvent(sw, TPdfToken.HeightName, ImageHeight);
            if (!makeMask)
            {
                OAuthChannel.ExistingEvent(sw, TPdfToken.BitsPerComponentName, BitsPerComponent);
                if (MaskData != null)
                {
                    // Links the mask object by reference, using the key chosen by MaskToken.
                    OAuthChannel.EditSeat(sw, MaskToken, IconCache.MapWithRemap2(MaskObjectId));
                }
                if (ColorKeyMask != null)
                {
                    OAuthChannel.EditSeat(sw, TPdfToken.MaskName, ColorKeyMask);
                }

                OAuthChannel.ExistingEvent(sw, TPdfToken.LengthName, ImageData.Length);
                OAuthChannel.EditSeat(sw, TPdfToken.ColorSpaceName, ColorSpace);
                if (DecodeParms != null) OAuthChannel.EditSeat(sw, TPdfToken.DecodeParmsName, DecodeParms);
            }
            else if (OneBitMaskData != null && ColorKeyMask == null) //If we have a single color alpha buffer on a PNG, we need the other image mask.
            {
                WriteOneBitMask(sw);
            }
            else //In this case we have two images, or some kind of alpha channel that is not 1 bit alpha. 
            {
                // The soft mask is one 8-bit gray channel, so its dictionary doesn't depend on the
                // main image's depth or colour space.
                OAuthChannel.ExistingEvent(sw, TPdfToken.BitsPerComponentName, 8);
                OAuthChannel.ExistingEvent(sw, TPdfToken.LengthName, MaskData.Length);
                OAuthChannel.LoadSettings(sw, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
                if (MaskDecodeParms != null) OAuthChannel.EditSeat(sw, TPdfToken.DecodeParmsName, MaskDecodeParms);
            }

            // Filter is shared, so the mask data must be compressed the same way as the image
            // data.
            OAuthChannel.EditSeat(sw, TPdfToken.FilterName, Filter);
            OAuthChannel.ShiftByte(sw);

            //Start of stream.

            XmlMockAdapter.AssertArgument(sw);

            // The stream body matches the dictionary: image bytes for the main object, otherwise
            // the one-bit mask if present, else the soft mask.
            if (!makeMask)
            {
                sw.GetNames(ImageData);
            }
            else if (OneBitMaskData != null)
            {
                sw.GetNames(OneBitMaskData);
            }
            else
            {
                sw.GetNames(MaskData);
            }

            XmlMockAdapter.RowSeparator(sw);


            IconCache.TestFalse(sw);
        }

        /// <summary>
        /// Mask when a one-bit buffer exists, else SMask. The one-bit case is written as an image
        /// mask, the other as a soft mask.
        /// </summary>
        private TPdfToken MaskToken
        {
            get
            {
                if (OneBitMaskData != null) return TPdfToken.MaskName;

                return TPdfToken.SMaskName;
            }
        }

        /// <summary>
        /// An image mask gets BitsPerComponent 1 and ImageMask true, and no colour space entry is
        /// written for it.
        /// </summary>
        private void WriteOneBitMask(Widget1 sw)
        {
            OAuthChannel.ExistingEvent(sw, TPdfToken.BitsPerComponentName, 1);
            OAuthChannel.ExistingEvent(sw, TPdfToken.LengthName, OneBitMaskData.Length);
            OAuthChannel.LoadSettings(sw, TPdfToken.ImageMaskName, TPdfToken.TrueText);
        }

        #endregion

        #region Equals

        /// <summary>
        /// Orders by data length, then by data bytes, then by colour space, then by transparent colour,
        /// then by soft mask. Only ImageData, ColorSpace, TransparentColor and MaskData are compared. Any other object type
        /// sorts before this one.
        /// </summary>
        public int CompareTo(object obj)
        {
            // A null argument also returns 1.
            if (obj is not ClientMessage sd) return 1;

            {//First time just compare sizes
                // Comparing lengths first also makes sure both arrays have the same length before
                // the indexed loop runs.
                int c = ImageData.Length.CompareTo(sd.ImageData.Length);
                if (c != 0) return c;
            }

            for (int i = 0; i < ImageData.Length; i++)
            {
                int c = ImageData[i].CompareTo(sd.ImageData[i]);
                if (c != 0) return c;
            }

            int c0 = String.CompareOrdinal(ColorSpace, sd.ColorSpace);
            if (c0 != 0) return c0;

            int c1 = TransparentColor.CompareTo(sd.TransparentColor);
            if (c1 != 0) return c1;

            // An instance without a soft mask sorts before one with a soft mask, and two without
            // one are equal at this point.
            if (MaskData == null)
            {
                if (sd.MaskData != null) return -1;
                return 0;
            }

            if (sd.MaskData == null) return 1;

            {//Second time just compare sizes
                int c = MaskData.Length.CompareTo(sd.MaskData.Length);
                if (c != 0) return c;
            }

            for (int i = 0; i < MaskData.Length; i++)
            {
                int c = MaskData[i].CompareTo(sd.MaskData[i]);
                if (c != 0) return c;
            }

            return 0;
        }
        #endregion
    }

    /// <summary>
    /// Holds the results TPdfPng.HasSet produces for FillFromStream. The stream passed in receives
    /// the image bytes, read back with ToArray. VerArgs and Bracket are the width and height,
    /// KvpType the bits per component and Phonenumber the colour type. MouseData is the palette,
    /// FloatRect the transparency bytes, ShopVerb the soft mask, FireOnceNow the one-bit mask, and
    /// Gen2ItemsCount must be zero.
    /// </summary>
    internal sealed class CV_EXPROCFLAGS
    {
        internal long Bracket;
        internal long VerArgs;
        internal byte KvpType;
        internal byte Phonenumber;
        internal byte Builder;
        internal byte NotMaster;
        internal byte Gen2ItemsCount;
        internal double EmailTextBox;
        internal double Chain1;
        internal MemoryStream WholeBirthDate;

        internal byte[] MouseData;
        internal byte[] FloatRect;
        internal byte[] ShopVerb;
        internal byte[] FireOnceNow;

        internal CV_EXPROCFLAGS(MemoryStream ms)
        {
            WholeBirthDate = ms;
        }
    }
}
