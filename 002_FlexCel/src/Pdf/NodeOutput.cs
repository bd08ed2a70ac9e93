/*
 * Turns an image into the data for a PDF image XObject. PNG data, either a raw stream that
 * TPdfPng.TestBsonDouble accepts or an image re-encoded as PNG, goes through SetIndex, which
 * parses it into Flate data with size, bit depth, color space, an optional color-key range and
 * optional mask bytes. JPEG sources, and other images when MaskToGrayscale is set, end up as DCT
 * data. FindAncestor writes the resource entry and assigns the object numbers that GetILOffset
 * later writes the image and mask objects under, so it runs first. GetNodeByIndex writes the draw
 * command, and CompareTo orders images so identical ones can be shared.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.IO;
using System.Globalization;
using System.Drawing.Imaging;


namespace FlexCel.Pdf
{
    internal class NodeOutput : IComparable
    {
        byte[] ImageStream;
        int Idx;
        int Width;
        int Height;
        /// <summary>
        /// Bits per component for the image dictionary: 8 on the JPEG path, the parsed depth on the
        /// PNG path.
        /// </summary>
        int RequiresSecure;
        string ColorSpace;
        /// <summary>
        /// DecodeParms for the mask stream; stays null on the JPEG path.
        /// </summary>
        string NextScreen;
        /// <summary>
        /// DecodeParms for the main image stream; stays null on the JPEG path.
        /// </summary>
        string StartLocations;
        /// <summary>
        /// Color-key range written as the image's Mask entry; null when there is none.
        /// </summary>
        string DecodeString;
        /// <summary>
        /// Filter name: DCTDecode for JPEG data, FlateDecode for PNG data.
        /// </summary>
        string XrefTags;
        /// <summary>
        /// When set together with MaskStream and no color key, the mask object is written as a
        /// 1-bit stencil from these bytes.
        /// </summary>
        byte[] SMaskStream;
        /// <summary>
        /// Bytes of the separate mask object; only set on the PNG path, and only when
        /// DownsampleImages is true.
        /// </summary>
        byte[] MaskStream;
        /// <summary>
        /// -1 means no color key.
        /// </summary>
        long MaskColor;
        /// <summary>
        /// Object number of the mask object; assigned in FindAncestor only when MaskStream is set.
        /// </summary>
        int ResourceRef;
        /// <summary>
        /// Object number under which GetILOffset writes the image object; assigned on the first
        /// FindAncestor call.
        /// </summary>
        int MaskRef;

        public NodeOutput(TUIImage ImageToInsert, int Index, Stream ImageStream, long MaskColorKey, bool MaskToGrayscale, bool DownsampleImages, TUIRectangle DownsampleRectangle)
        {
            this.Idx = Index;
            DecodeString = null;
            MaskStream = null;
            MaskColor = MaskColorKey;

            // A stream that TPdfPng.TestBsonDouble accepts is parsed as it is, with no decode and
            // re-encode; Position is reset so parsing starts at the first byte.
            if (ImageStream != null && TPdfPng.TestBsonDouble(ImageStream))
            {
                ImageStream.Position = 0;
                SetIndex(ImageStream, DownsampleImages);
                return;
            }

            TUIImage Image = ImageToInsert;
            try
            {
                // With no image given, one is decoded from the stream; the finally block disposes
                // only an image created here, never the caller's.
                if (ImageToInsert == null && ImageStream != null)
                {
                    ImageStream.Position = 0;
                    Image = TUIImage.FromStream(ImageStream);
                }


                // MaskToGrayscale sends non-JPEG images down the JPEG path too, where they are
                // re-encoded as JPEG.
                if (MaskToGrayscale || Image.RawFormat == TXlsImgType.Jpeg)
                {
                    ProcessJpg(Image, ImageStream, DownsampleRectangle);
                }
                else
                {
                    ProcessPng(Image, DownsampleImages, DownsampleRectangle);
                }
            }
            finally
            {
                if (Image != null && Image != ImageToInsert) Image.Dispose();
            }
        }

        /// <summary>
        /// Re-encodes the image as PNG in memory so SetIndex receives the one format it parses.
        /// </summary>
        private void ProcessPng(TUIImage Image, bool DownsampleImages, TUIRectangle DownsampleRectangle)
        {
            using (MemoryStream OutStream = new MemoryStream())
            {
                SaveImage(Image, DownsampleRectangle, OutStream, TXlsImgType.Png);
                OutStream.Position = 0;

                SetIndex(OutStream, DownsampleImages);
            }
        }

        /// <summary>
        /// Metafiles are first rasterized over DownsampleRectangle, and the temporary bitmap is
        /// disposed after saving; other images are saved as they are.
        /// </summary>
        private static void SaveImage(TUIImage Image, TUIRectangle DownsampleRectangle, MemoryStream OutStream, TXlsImgType ImageFormat)
        {
            if (Image.IsMetafile)
            {
                using (TUIImage Bmp = Image.RasterMetafile(DownsampleRectangle))
                    Bmp.Save(OutStream, ImageFormat);
            }
            else
            {
                Image.Save(OutStream, ImageFormat);
            }
        }

        private void ProcessJpg(TUIImage Image, Stream ImageStream, TUIRectangle DownsampleRectangle)
        {
            // Only a MemoryStream holding JPEG data is reused as the JPEG bytes. Anything else makes
            // the image be encoded again.
            MemoryStream MStream = ImageStream as MemoryStream;
            if (MStream != null && Image.RawFormat == TXlsImgType.Jpeg)
                this.ImageStream = MStream.ToArray();
            else
                this.ImageStream = null;

            // JPEG data is written with 8 bits per component, as gray or RGB depending on
            // Is8bitGrayscale.
            this.RequiresSecure = 8;
            this.StartLocations = null;
            this.NextScreen = null;
            if (Image.Is8bitGrayscale)
                this.ColorSpace = IsExpression.EmitArrayNew(TPdfToken.DeviceGrayName);
            else
                this.ColorSpace = IsExpression.EmitArrayNew(TPdfToken.DeviceRGBName);

            this.XrefTags = IsExpression.EmitArrayNew(TPdfToken.DCTDecodeName);

            this.Width = (int)Image.Width;
            this.Height = (int)Image.Height;
            // Re-encodes as JPEG when the source bytes could not be reused.
            if (this.ImageStream == null)
            {
                using (MemoryStream Str = new MemoryStream())
                {
                    SaveImage(Image, DownsampleRectangle, Str, TXlsImgType.Jpeg);
                    this.ImageStream = Str.ToArray();
                }
            }

            // Builds a color-key range of ±15 around each channel, clamped to 0..255, taking red
            // from the lowest byte. Example: 0x0010FF20 gives r=32, g=255, b=16 and the array [17
            // 47 240 255 1 31].
            if (MaskColor != -1)
            {
                int r = (int)(MaskColor & 255);
                int g = (int)((MaskColor >> 8) & 255);
                int b = (int)((MaskColor >> 16) & 255);
                this.DecodeString = IsExpression.EmitArrayNew(TPdfToken.OpenArray) +
                    String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}",
                    Math.Max(r - 15, 0),
                    Math.Min(r + 15, 255),
                    Math.Max(g - 15, 0),
                    Math.Min(g + 15, 255),
                    Math.Max(b - 15, 0),
                    Math.Min(b + 15, 255)) + IsExpression.EmitArrayNew(TPdfToken.CloseArray);
            }
        }

        /// <summary>
        /// TPdfPng.ValidateArray fills the EffectHelper with size, depth, color type, palette and
        /// transparency and leaves the image data in ImgStream; those results become this object's
        /// fields.
        /// </summary>
        private void SetIndex(Stream InStream, bool DownsampleImages)
        {
            using (MemoryStream ImgStream = new MemoryStream())
            {
                EffectHelper IP = new EffectHelper(ImgStream);

                TPdfPng.ValidateArray(InStream, IP);
                ImageStream = ImgStream.ToArray();
                Width = (int)IP.ImportLess;
                Height = (int)IP.TimeZoneLabel;
                RequiresSecure = IP.RelockedData;

                if (RequiresSecure == 16) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

                // Colors per pixel for the Predictor DecodeParms: 3 for the RGB types, 1 for the
                // gray and palette types.
                int BytesPix = 1;
                // The cases follow PNG color types: 0 gray, 2 RGB, 3 palette, 4 gray with alpha, 6
                // RGB with alpha; any other value is rejected.
                switch (IP.DefaultShards)
                {
                    case 0:
                        ColorSpace = IsExpression.EmitArrayNew(TPdfToken.DeviceGrayName);
                        // Gray transparency is one 16-bit big-endian value, written as a range
                        // with equal ends; bytes 0x01 0x02 give [258 258].
                        if (IP.TimeoutTimer != null && IP.TimeoutTimer.Length >= 2)
                        {
                            DecodeString = IsExpression.EmitArrayNew(TPdfToken.OpenArray) +
                                String.Format(CultureInfo.InvariantCulture, "{0} {0}", (IP.TimeoutTimer[0] << 8) + IP.TimeoutTimer[1]) +
                                IsExpression.EmitArrayNew(TPdfToken.CloseArray);
                        }
                        break;

                    case 2:
                        ColorSpace = IsExpression.EmitArrayNew(TPdfToken.DeviceRGBName);
                        BytesPix = 3;
                        // RGB transparency is three 16-bit values, each repeated as both the
                        // minimum and the maximum.
                        if (IP.TimeoutTimer != null && IP.TimeoutTimer.Length >= 6)
                        {
                            DecodeString = IsExpression.EmitArrayNew(TPdfToken.OpenArray) +
                                String.Format(CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}", (IP.TimeoutTimer[0] << 8) + IP.TimeoutTimer[1], (IP.TimeoutTimer[2] << 8) + IP.TimeoutTimer[3], (IP.TimeoutTimer[4] << 8) + IP.TimeoutTimer[5]) +
                                IsExpression.EmitArrayNew(TPdfToken.CloseArray);
                        }
                        break;

                    case 3:
                        ColorSpace = IndexedToRGB(IP.ScreenBlendOp);
                        // For a palette, IP.TypeLoadHelper is replaced with data that
                        // TPdfPng.GetXmlContents builds from the image bytes and the transparency
                        // entries; that data is what can become MaskStream below.
                        if (IP.TimeoutTimer != null && IP.TimeoutTimer.Length > 0)
                            IP.TypeLoadHelper = TPdfPng.GetXmlContents(ImageStream, Width, Height, IP.TimeoutTimer, RequiresSecure);
                        break;

                    case 4:
                        ColorSpace = IsExpression.EmitArrayNew(TPdfToken.DeviceGrayName);
                        break;

                    case 6:
                        ColorSpace = IsExpression.EmitArrayNew(TPdfToken.DeviceRGBName);
                        BytesPix = 3;
                        break;

                    default:
                        PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
                        break;
                }

                // Without DownsampleImages no MaskStream is kept, so no separate mask object is
                // written.
                if (DownsampleImages)
                    MaskStream = IP.TypeLoadHelper;

                // SMaskStream is only used when MaskStream is also set.
                SMaskStream = IP.SecretUri;

                if (IP.DataContext != 0)
                    PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

                XrefTags = IsExpression.EmitArrayNew(TPdfToken.FlateDecodeName);

                // Predictor 15 tells the reader that the Flate data carries PNG row filters;
                // Colors, BitsPerComponent and Columns must match the data for rows to decode.
                // Example: a 100-pixel RGB row at 8 bits gives << /Predictor 15 /Colors 3
                // /BitsPerComponent 8 /Columns 100 >>.
                StartLocations = IsExpression.EmitArrayNew(TPdfToken.StartDictionary) +
                    String.Format(CultureInfo.InvariantCulture, IsExpression.EmitArrayNew(TPdfToken.PredictorName) + " {0} ", 15) +
                    String.Format(CultureInfo.InvariantCulture, IsExpression.EmitArrayNew(TPdfToken.ColorsName) + " {0} ", BytesPix) +
                    String.Format(CultureInfo.InvariantCulture, IsExpression.EmitArrayNew(TPdfToken.BitsPerComponentName) + " {0} ", RequiresSecure) +
                    String.Format(CultureInfo.InvariantCulture, IsExpression.EmitArrayNew(TPdfToken.ColumnsName) + " {0} ", Width) +
                    IsExpression.EmitArrayNew(TPdfToken.EndDictionary);

                // The mask stream has a single 8-bit channel, so only Columns changes with the
                // image.
                NextScreen = IsExpression.EmitArrayNew(TPdfToken.StartDictionary) +
                    String.Format(CultureInfo.InvariantCulture, IsExpression.EmitArrayNew(TPdfToken.PredictorName) + " {0} ", 15) +
                    String.Format(CultureInfo.InvariantCulture, IsExpression.EmitArrayNew(TPdfToken.ColorsName) + " {0} ", 1) +
                    String.Format(CultureInfo.InvariantCulture, IsExpression.EmitArrayNew(TPdfToken.BitsPerComponentName) + " {0} ", 8) +
                    String.Format(CultureInfo.InvariantCulture, IsExpression.EmitArrayNew(TPdfToken.ColumnsName) + " {0} ", Width) +
                    IsExpression.EmitArrayNew(TPdfToken.EndDictionary);
            }
        }

        /// <summary>
        /// Builds [/Indexed /DeviceRGB hival &lt;hex&gt;], where hival is the last palette index; a
        /// 12-byte table holds 4 RGB entries, so hival is 3 and the hex string has 24 digits.
        /// </summary>
        private static string IndexedToRGB(byte[] ColorTable)
        {
            string result = IsExpression.EmitArrayNew(TPdfToken.OpenArray) +
                IsExpression.EmitArrayNew(TPdfToken.IndexedName) + " " +
                IsExpression.EmitArrayNew(TPdfToken.DeviceRGBName) + " " +
                String.Format(CultureInfo.InvariantCulture, "{0}", (ColorTable.Length / 3) - 1) + " ";

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < ColorTable.Length; i++)
            {
                sb.Append(String.Format(CultureInfo.InvariantCulture, "{0:X2}", ColorTable[i]));
            }

            return result + "<" + sb.ToString() + ">" + IsExpression.EmitArrayNew(TPdfToken.CloseArray);
        }

        /// <summary>
        /// Writes the resource entry ImgN with the image's object number, assigned on first use and
        /// reused after. When a mask exists it also reserves the mask's number, so GetILOffset and
        /// the image's mask reference agree.
        /// </summary>
        public void FindAncestor(SpinLock2 ConvertResult, BlackBranchVal Direct)
        {
            ConvertResult.GenTestForInts(IsExpression.EmitArrayNew(TPdfToken.ImgPrefix) + Idx.ToString(CultureInfo.InvariantCulture) + " ");
            if (MaskRef <= 0)
                MaskRef = Direct.KeyDown6();

            ConvertResult.Configured(MaskRef);

            if (MaskStream != null) //soft mask
            {
                if (ResourceRef <= 0)
                    ResourceRef = Direct.KeyDown6();
            }
        }

        /// <summary>
        /// The name here must match the ImgN entry that FindAncestor wrote.
        /// </summary>
        public void GetNodeByIndex(SpinLock2 Aggr)
        {
            Aggr.IsString(IsExpression.EmitArrayNew(TPdfToken.ImgPrefix) + Idx.ToString(CultureInfo.InvariantCulture) + " " + IsExpression.EmitArrayNew(TPdfToken.CommandDo));
        }

        /// <summary>
        /// Writes the image object, then the mask object when MaskStream is set; both numbers come
        /// from FindAncestor.
        /// </summary>
        public void GetILOffset(SpinLock2 Ms, BlackBranchVal Ar)
        {
            GetParameters(Ms, Ar, false, MaskRef);

            if (MaskStream != null) //SoftMask
            {
                GetParameters(Ms, Ar, true, ResourceRef);
            }
        }

        /// <summary>
        /// ConvertProperties false writes the image object. True writes the mask object: a 1-bit
        /// stencil when SMaskStream is set and there is no color key, otherwise 8-bit DeviceGray
        /// from MaskStream.
        /// </summary>
        private void GetParameters(SpinLock2 Ms, BlackBranchVal Ar, bool ConvertProperties, int Aggregator_id)
        {
            Ar.Exception2(Ms, Aggregator_id);
            Ms.AsText();
            Ms.SetUiManager(TPdfToken.TypeName, TPdfToken.XObjectName);
            Ms.SetUiManager(TPdfToken.SubtypeName, TPdfToken.ImageName);
            Ms.TestCase(TPdfToken.WidthName, Width);
            Ms.TestCase(TPdfToken.HeightName, Height);
            if (!ConvertProperties)
            {
                Ms.TestCase(TPdfToken.BitsPerComponentName, RequiresSecure);

                if (MaskStream != null) //SoftMask
                {
                    // The image refers to the mask object by ResourceRef, under the key that
                    // SwitchToken picks.
                    Ms.MakeShared(SwitchToken, PdbLine.AcquireLease(ResourceRef));
                }

                if (DecodeString != null)
                {
                    Ms.MakeShared(TPdfToken.MaskName, DecodeString);
                }

                Ms.TestCase(TPdfToken.LengthName, ImageStream.Length);
                Ms.MakeShared(TPdfToken.ColorSpaceName, ColorSpace);
                if (StartLocations != null)
                {
                    Ms.MakeShared(TPdfToken.DecodeParmsName, StartLocations);
                }

            }
            else if (SMaskStream != null && DecodeString == null)
            {
                BuildNodeData(Ms);
            }
            else
            {
                Ms.TestCase(TPdfToken.BitsPerComponentName, 8);
                Ms.TestCase(TPdfToken.LengthName, MaskStream.Length);
                Ms.SetUiManager(TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
                if (NextScreen != null)
                {
                    Ms.MakeShared(TPdfToken.DecodeParmsName, NextScreen);
                }
            }

            // The mask object uses the same filter as the image.
            Ms.MakeShared(TPdfToken.FilterName, XrefTags);

            Ms.TestSkip();
            MD5Hash.IsUpperCase(Ms);
            // The stream body chosen here has to match the Length entry written above.
            if (!ConvertProperties)
                Ms.GetRecipient(ImageStream);
            else if (SMaskStream != null)
                Ms.GetRecipient(SMaskStream);
            else
                Ms.GetRecipient(MaskStream);

            MD5Hash.EnumLiftUp(Ms);
            Ms.SetShouldRaise();

        }

        /// <summary>
        /// Key for the mask reference: Mask when stencil bytes exist, SMask for a grayscale mask.
        /// </summary>
        private TPdfToken SwitchToken
        {
            get { return SMaskStream != null ? TPdfToken.MaskName : TPdfToken.SMaskName; }
        }

        /// <summary>
        /// A stencil has 1 bit per component and ImageMask true, so no ColorSpace is written for
        /// it.
        /// </summary>
        private void BuildNodeData(SpinLock2 Ms)
        {
            Ms.TestCase(TPdfToken.BitsPerComponentName, 1);
            Ms.TestCase(TPdfToken.LengthName, SMaskStream.Length);
            Ms.SetUiManager(TPdfToken.ImageMaskName, TPdfToken.TrueText);
        }

        /// <summary>
        /// Compares length, then bytes, then color space, then mask color, then mask, so only identical output is
        /// shared. null sorts first.
        /// </summary>
        public int CompareTo(object Val)
        {
            NodeOutput o = Val as NodeOutput;
            if (o == null) return 1;

            // Lengths are compared first, so the byte loop never reads past the shorter array.
            int result = ImageStream.Length.CompareTo(o.ImageStream.Length);
            if (result != 0) return result;

            for (int i = 0; i < ImageStream.Length; i++)
            {
                result = ImageStream[i].CompareTo(o.ImageStream[i]);
                if (result != 0) return result;
            }
            result = String.CompareOrdinal(ColorSpace, o.ColorSpace);
            if (result != 0) return result;
            // Width, Height, bit depth and SMaskStream are not part of the ordering.
            int imgResult = MaskColor.CompareTo(o.MaskColor);
            if (imgResult != 0) return imgResult;

            if (MaskStream == null) return o.MaskStream == null ? 0 : -1;//no mask before mask.
            if (o.MaskStream == null) return 1;

            result = MaskStream.Length.CompareTo(o.MaskStream.Length);
            if (result != 0) return result;

            for (int i = 0; i < MaskStream.Length; i++)
            {
                result = MaskStream[i].CompareTo(o.MaskStream[i]);
                if (result != 0) return result;
            }

            return 0;


        }
    }
}
