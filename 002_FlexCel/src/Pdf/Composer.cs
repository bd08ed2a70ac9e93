/*
 * Turns an image into a PDF image object plus an optional mask object. The constructor takes one
 * of two paths. The JPEG path uses DCTDecode and keeps the JPEG bytes as they are. The PNG path
 * uses Flate with a predictor. Either way it fills in the sample bytes, size, colour space, filter
 * and any colour-key, soft or stencil mask. Callers then use SetMethodProps to write the image
 * name and reserve object ids, TestDistinctDZ to write the paint command, and ToMont to write the
 * objects under those ids. CompareTo lets identical images be detected so they can share one
 * object.
 */
using System;
using System.Text;
using System.Globalization;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Pdf
{
    internal class Composer : IComparable
    {
        /// <summary>
        /// Stream body of the main object: JPEG bytes (reused or re-encoded), or the sample bytes
        /// produced by TPdfPng.
        /// </summary>
        private byte[] Data;
        private int ImgWidth;
        private int ImgHeight;
        private int BitsPerComponent;
        private int ObjNum;

        /// <summary>
        /// Predictor dictionary text for the main image; stays null on the JPEG path, so no
        /// DecodeParms entry is written.
        /// </summary>
        private string DecodeParms;
        private string SMaskDecodeParms;
        /// <summary>
        /// Colour-key range array text written as the Mask entry; null when there is none.
        /// </summary>
        private string Mask;

        private string Filter;
        private string ColorSpace;
        /// <summary>
        /// Soft mask bytes. When these are non-null, a second object id is reserved and a second
        /// object is written.
        /// </summary>
        private byte[] SMaskData;
        /// <summary>
        /// 1-bit stencil bytes. When present, the mask object becomes an ImageMask and the main
        /// image references it under the Mask key.
        /// </summary>
        private byte[] StencilData;

        /// <summary>
        /// -1 means no colour key. Otherwise red is the low byte, green the next and blue the one
        /// after.
        /// </summary>
        private long TransparentColor;

        /// <summary>
        /// Filled by SetMethodProps; ToMont needs it set first.
        /// </summary>
        private int ImageObjId;
        private int SMaskObjId;

        /// <summary>
        /// A stream that TPdfPng accepts goes straight to the PNG decoder. Otherwise the image,
        /// loaded from the stream when Image is null, is JPEG-encoded if ForceJpeg is set or it is
        /// already a JPEG, and is saved as PNG and decoded in all other cases.
        /// </summary>
        public Composer(TUIImage Image, int aObjNum, Stream ImageStream, long aTransparentColor, bool ForceJpeg)
        {
            ObjNum = aObjNum;
            
            Mask = null;
            SMaskData = null;
            TransparentColor = aTransparentColor;

            if (ImageStream != null && TPdfPng.IsCLSCompliant(ImageStream))
            {
                // Decoding starts again from position 0, so the stream is read from the start
                // whatever position the check left it at.
                ImageStream.Position = 0;
                DecodePngToData(ImageStream);
                return;
            }

            TUIImage InImage = Image;
            try
            {
                if (Image == null && ImageStream != null)
                {
                    ImageStream.Position = 0;
                    InImage = TUIImage.FromStream(ImageStream);
                }

                if (ForceJpeg || InImage.RawFormat == TXlsImgType.Jpeg)
                {
                    DecodeJpegToData(InImage, ImageStream);
                }
                else
                {
                    DecodePngToData(InImage);
                }
            }
            finally
            {
                // Disposes only an image loaded here from the stream; the caller's Image is left
                // to the caller.
                if (InImage != null && !ReferenceEquals(InImage, Image))
                {
                    InImage.Dispose();
                }
            }

        }

        /// <summary>
        /// Re-encodes the image as PNG in memory so the stream overload can pull out its samples.
        /// </summary>
        private void DecodePngToData(TUIImage Image)
        {
            using (MemoryStream m = new MemoryStream())
            {
                Image.Save(m, TXlsImgType.Png);
                m.Position = 0;
                DecodePngToData(m);
            }
        }

        private void DecodeJpegToData(TUIImage Image, Stream InStream)
        {
            // Only a MemoryStream holding a JPEG is reused as the raw JPEG bytes. Any other stream
            // leaves Data null and the image is re-encoded further down.
            MemoryStream ms = InStream as MemoryStream;
            if (ms != null && Image.RawFormat == TXlsImgType.Jpeg)
            {
                Data = ms.ToArray();
            }
            else
            {
                Data = null;
            }

            BitsPerComponent = 8;

            DecodeParms = null;
            SMaskDecodeParms = null;
            // Grayscale JPEGs get a one-channel colour space and all others RGB; BitsPerComponent
            // is fixed at 8 above.
            if (Image.Is8bitGrayscale)
            {
                ColorSpace = SimpleTrigger.WriteAsync(TPdfToken.DeviceGrayName);
            }
            else
            {
                ColorSpace = SimpleTrigger.WriteAsync(TPdfToken.DeviceRGBName);
            }

            Filter = SimpleTrigger.WriteAsync(TPdfToken.DCTDecodeName);

            ImgWidth = (int)Image.Width;
            ImgHeight = (int)Image.Height;

            if (Data == null)
            {
                using (MemoryStream MyInStream = new MemoryStream())
                {
                    Image.Save(MyInStream, TXlsImgType.Jpeg);
                    Data = MyInStream.ToArray();
                }
            }

            // Builds a colour-key range of 15 either side of each channel, clipped to 0..255, so
            // pixels near the key colour after lossy JPEG coding are still masked. E.g. 0x0000FF
            // (red 255) gives 240 255 0 15 0 15.
            if (TransparentColor != -1)
            {
                int red = (int)(TransparentColor & 0xff);
                int green = (int)((TransparentColor >> 8) & 0xff);
                int blue = (int)((TransparentColor >> 16) & 0xff);

                Mask = SimpleTrigger.WriteAsync(TPdfToken.OpenArray) +
                    string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}", Math.Max(red - 15, 0), Math.Min(red + 15, 255),
                    Math.Max(green - 15, 0), Math.Min(green + 15, 255), Math.Max(blue - 15, 0), Math.Min(blue + 15, 255)) +
                SimpleTrigger.WriteAsync(TPdfToken.CloseArray);
            }
        }

        /// <summary>
        /// Runs the PNG through TPdfPng into a temporary stream, then sets the fields from the
        /// CaretData results according to the PNG colour type held in SendingLock.
        /// </summary>
        private void DecodePngToData(Stream InStream)
        {
            using (MemoryStream TempStream = new MemoryStream())
            {
                CaretData PI = new CaretData(TempStream);
                TPdfPng.GetConfigFile(InStream, PI);

                Data = TempStream.ToArray();
                ImgWidth = (int)PI.RpAssociations;
                ImgHeight = (int)PI.OriginalBounds;
                BitsPerComponent = PI.VarArg;

                // 16-bit samples are rejected.
                if (BitsPerComponent == 16) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

                // Channel count later written as Colors in DecodeParms; it stays 1 for the gray
                // and palette types.
                int Components = 1;
                switch (PI.SendingLock)
                {
                    // Grayscale: the first two Setupv2 bytes are read as one big-endian value,
                    // used as both ends of a one-value key range; e.g. bytes 0x01 0x00 give [256
                    // 256].
                    case 0:
                        ColorSpace = SimpleTrigger.WriteAsync(TPdfToken.DeviceGrayName);
                        if (PI.Setupv2 != null && PI.Setupv2.Length >= 2)
                        {
                            Mask = SimpleTrigger.WriteAsync(TPdfToken.OpenArray) +
                            string.Format(CultureInfo.InvariantCulture, "{0} {0}", (PI.Setupv2[0] << 8) + PI.Setupv2[1]) +
                                    SimpleTrigger.WriteAsync(TPdfToken.CloseArray);
                        }
                        break;
                    // RGB: three big-endian 16-bit values from six Setupv2 bytes, each used as
                    // both ends of its channel's key range.
                    case 2:
                        ColorSpace = SimpleTrigger.WriteAsync(TPdfToken.DeviceRGBName);
                        Components = 3;
                        if (PI.Setupv2 != null && PI.Setupv2.Length >= 3 * 2)
                        {
                            Mask = SimpleTrigger.WriteAsync(TPdfToken.OpenArray) +
                                                        string.Format(CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}",
                                                                (PI.Setupv2[0] << 8) + PI.Setupv2[1],
                                                                (PI.Setupv2[2] << 8) + PI.Setupv2[3],
                                                                (PI.Setupv2[4] << 8) + PI.Setupv2[5]) +
                                                        SimpleTrigger.WriteAsync(TPdfToken.CloseArray);
                        }

                        break;
                    // Palette: the colour space is an indexed map. When transparency bytes exist,
                    // TPdfPng.CloseAsync builds the soft mask from the samples and those bytes.
                    case 3:
                        ColorSpace = MakeColorMap(PI.NotStarted);
                        if (PI.Setupv2 != null && PI.Setupv2.Length > 0)
                        {
                            PI.ArithmeticMask = TPdfPng.CloseAsync(Data, ImgWidth, ImgHeight, PI.Setupv2, BitsPerComponent);
                        }
                        break;
                    // Types 4 and 6 carry alpha. No key mask is built here; any soft mask comes
                    // from what GetConfigFile left in ArithmeticMask.
                    case 4:
                        ColorSpace = SimpleTrigger.WriteAsync(TPdfToken.DeviceGrayName);
                        break;
                    case 6:
                        ColorSpace = SimpleTrigger.WriteAsync(TPdfToken.DeviceRGBName);
                        Components = 3;
                        break;
                    default:
                        PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage); //This should never happen.
                        break;
                }

                // Copied after the switch, so the mask built for palette images is included.
                SMaskData = PI.ArithmeticMask;
                StencilData = PI.SampleCount;

                // Checked only after the fields are set, so a decoding failure flagged by TPdfPng
                // still throws before the object is used.
                if (PI.HasCancelled != 0)
                {
                    PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
                }

                //Create Predictor entry. We always use this, as it makes compression much better. 
                Filter = SimpleTrigger.WriteAsync(TPdfToken.FlateDecodeName);
                // Predictor 15 marks each row as starting with a PNG filter-type byte. Colors,
                // BitsPerComponent and Columns let the reader work out the row length; e.g. 8-bit
                // RGB 100 pixels wide gives 300 bytes plus the filter byte per row.
                DecodeParms = SimpleTrigger.WriteAsync(TPdfToken.StartDictionary) + String.Format(CultureInfo.InvariantCulture,
                    SimpleTrigger.WriteAsync(TPdfToken.PredictorName) + " {0} ", 15) +
                    String.Format(CultureInfo.InvariantCulture,
                    SimpleTrigger.WriteAsync(TPdfToken.ColorsName) + " {0} ", Components) +
                    String.Format(CultureInfo.InvariantCulture,
                    SimpleTrigger.WriteAsync(TPdfToken.BitsPerComponentName) + " {0} ", BitsPerComponent) +
                    String.Format(CultureInfo.InvariantCulture,
                    SimpleTrigger.WriteAsync(TPdfToken.ColumnsName) + " {0} ", ImgWidth) +
                    SimpleTrigger.WriteAsync(TPdfToken.EndDictionary);

                // The soft mask is one 8-bit channel, so only Columns follows the image.
                SMaskDecodeParms = SimpleTrigger.WriteAsync(TPdfToken.StartDictionary) + String.Format(CultureInfo.InvariantCulture,
                    SimpleTrigger.WriteAsync(TPdfToken.PredictorName) + " {0} ", 15) +
                    String.Format(CultureInfo.InvariantCulture,
                    SimpleTrigger.WriteAsync(TPdfToken.ColorsName) + " {0} ", 1) +
                    String.Format(CultureInfo.InvariantCulture,
                    SimpleTrigger.WriteAsync(TPdfToken.BitsPerComponentName) + " {0} ", 8) +
                    String.Format(CultureInfo.InvariantCulture,
                    SimpleTrigger.WriteAsync(TPdfToken.ColumnsName) + " {0} ", ImgWidth) +
                    SimpleTrigger.WriteAsync(TPdfToken.EndDictionary);
            }
        }

        /// <summary>
        /// Builds an array of the Indexed and DeviceRGB tokens, the highest index, and the palette
        /// bytes as two-digit hex. E.g. a 6-byte palette gives highest index 6/3-1 = 1 and 12 hex
        /// digits.
        /// </summary>
        private static string MakeColorMap(byte[] Pal)
        {
            string ret = SimpleTrigger.WriteAsync(TPdfToken.OpenArray) + SimpleTrigger.WriteAsync(TPdfToken.IndexedName) + " " +
                        SimpleTrigger.WriteAsync(TPdfToken.DeviceRGBName) + " " +
                        string.Format(CultureInfo.InvariantCulture, "{0}", Pal.Length / 3 - 1) + " ";

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < Pal.Length; i++)
            {
                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0:X2}", Pal[i]));
            }
            return ret + "<" + sb.ToString() + ">" + SimpleTrigger.WriteAsync(TPdfToken.CloseArray);
        }

        /// <summary>
        /// Must run before ToMont. It writes the image name (ImgPrefix plus ObjNum) to DataStream
        /// and takes one object id from XRef, plus a second only when a soft mask exists.
        /// </summary>
        public void SetMethodProps(Kernel32 DataStream, CSharpLanguage XRef)
        {
            CharacterInput.AddUrl(DataStream, SimpleTrigger.WriteAsync(TPdfToken.ImgPrefix) + ObjNum.ToString(CultureInfo.InvariantCulture) + " ");
            ImageObjId = XRef.SplitLines(DataStream);
            XorBlendOp.GetVariables(DataStream, ImageObjId);

            if (SMaskData != null)
            {
                SMaskObjId = XRef.SplitLines(DataStream);
            }
        }

        /// <summary>
        /// Writes the paint command under the same name that SetMethodProps writes.
        /// </summary>
        public void TestDistinctDZ(Kernel32 DataStream)
        {
            CharacterInput.GetConversion(DataStream, SimpleTrigger.WriteAsync(TPdfToken.ImgPrefix) + ObjNum.ToString(CultureInfo.InvariantCulture) + " " +
                SimpleTrigger.WriteAsync(TPdfToken.CommandDo));
        }

        /// <summary>
        /// Writes the main object, then the mask object, under the ids reserved by SetMethodProps.
        /// </summary>
        public void ToMont(Kernel32 DataStream, CSharpLanguage XRef)
        {
            WriteImage(DataStream, XRef, false, ImageObjId);
            if (SMaskData != null)
            {
                WriteImage(DataStream, XRef, true, SMaskObjId);
            }
        }

        /// <summary>
        /// Writes one object: the dictionary entries, then the stream body. The main image gets bit
        /// depth, mask reference, colour key, length, colour space and decode parameters. A mask
        /// object gets either the 1-bit stencil entries or 8-bit gray entries with the mask's own
        /// predictor.
        /// </summary>
        private void WriteImage(Kernel32 Cur, CSharpLanguage XRef, bool IsMask, int ObjId)
        {
            XRef.TestEditGreen(ObjId, Cur);
            XorBlendOp.SetCountZero(Cur, ObjId);
            Driver.RShiftSByte(Cur);

            Driver.EnableTimer(Cur, TPdfToken.TypeName, SimpleTrigger.WriteAsync(TPdfToken.XObjectName));
            Driver.EnableTimer(Cur, TPdfToken.SubtypeName, SimpleTrigger.WriteAsync(TPdfToken.ImageName));
            Driver.ScanProperties(Cur, TPdfToken.WidthName, ImgWidth);
            Driver.ScanProperties(Cur, TPdfToken.HeightName, ImgHeight);

            if (!IsMask)
            {
                Driver.ScanProperties(Cur, TPdfToken.BitsPerComponentName, BitsPerComponent);

                if (SMaskData != null)
                {
                    // The mask object is referenced under MaskToken: Mask when stencil bytes
                    // exist, SMask otherwise.
                    Driver.EnableTimer(Cur, MaskToken, XorBlendOp.TrySetValue2(SMaskObjId));
                }
                if (Mask != null)
                {
                    Driver.EnableTimer(Cur, TPdfToken.MaskName, Mask);
                }
                Driver.ScanProperties(Cur, TPdfToken.LengthName, Data.Length);
                Driver.EnableTimer(Cur, TPdfToken.ColorSpaceName, ColorSpace);
                if (DecodeParms != null)
                {
                    Driver.EnableTimer(Cur, TPdfToken.DecodeParmsName, DecodeParms);
                }
            }
            else if (StencilData != null && Mask == null)
            {
                // Stencil entries are written only when stencil bytes exist and no colour key is
                // set; otherwise the gray soft-mask entries below are used.
                WriteStencilMask(Cur);
            }
            else
            {
                Driver.ScanProperties(Cur, TPdfToken.BitsPerComponentName, 8);
                Driver.ScanProperties(Cur, TPdfToken.LengthName, SMaskData.Length);
                Driver.EnableTimer(Cur, TPdfToken.ColorSpaceName, SimpleTrigger.WriteAsync(TPdfToken.DeviceGrayName));
                if (SMaskDecodeParms != null)
                {
                    Driver.EnableTimer(Cur, TPdfToken.DecodeParmsName, SMaskDecodeParms);
                }
            }

            // The mask object gets the same Filter as the image; mask data comes only from the PNG
            // path, where this is Flate.
            Driver.EnableTimer(Cur, TPdfToken.FilterName, Filter);
            Driver.ReadAsBytes(Cur);
            RefreshToken.TriggerResumed(Cur);
            if (!IsMask)
            {
                Cur.OnProjections(Data);
            }
            else
            {
                if (StencilData != null)
                {
                    Cur.OnProjections(StencilData);
                }
                else
                {
                    Cur.OnProjections(SMaskData);
                }
            }
            RefreshToken.OnUpdate(Cur);
            XorBlendOp.ReadAll(Cur);
        }
        
        /// <summary>
        /// Key the main image uses for its reference to the mask object.
        /// </summary>
        private TPdfToken MaskToken
        {
            get
            {
                if (StencilData != null) return TPdfToken.MaskName;
        		return TPdfToken.SMaskName;
            }
        }

        /// <summary>
        /// A 1-bit image mask needs no colour space entry; ImageMask set to true stands in for one.
        /// </summary>
        private void WriteStencilMask(Kernel32 DataStream)
        {
            Driver.ScanProperties(DataStream, TPdfToken.BitsPerComponentName, 1);
            Driver.ScanProperties(DataStream, TPdfToken.LengthName, StencilData.Length);
            Driver.EnableTimer(DataStream, TPdfToken.ImageMaskName, SimpleTrigger.WriteAsync(TPdfToken.TrueText));
        }

        /// <summary>
        /// Orders by data length first, then bytes, then colour space, then transparent colour, then soft mask. Equal
        /// results let duplicate images share one object. A missing soft mask sorts before a
        /// present one. Anything that is not a Composer sorts first.
        /// </summary>
        public int CompareTo(object obj)
        {
            Composer wim = obj as Composer;
            if (wim == null) return 1;

            int r;
            // Comparing lengths first ensures the byte loop below never reads past the end of
            // wim.Data.
            r = Data.Length.CompareTo(wim.Data.Length);
            if (r != 0) return r;

            for (int i = 0; i < Data.Length; i++)
            {
                r = Data[i].CompareTo(wim.Data[i]);
                if (r != 0) return r;
            }

            r = String.CompareOrdinal(ColorSpace, wim.ColorSpace);
            if (r != 0) return r;

            r = TransparentColor.CompareTo(wim.TransparentColor);
            if (r != 0) return r;

            // Images that differ only in whether they have a soft mask must not share one object,
            // so a missing mask sorts before a present one.
            if (SMaskData == null)
            {
                if (wim.SMaskData != null) return -1;
                return 0;
            }
            if (wim.SMaskData == null) return 1;

            r = SMaskData.Length.CompareTo(wim.SMaskData.Length);
            if (r != 0) return r;

            for (int i = 0; i < SMaskData.Length; i++)
            {
                r = SMaskData[i].CompareTo(wim.SMaskData[i]);
                if (r != 0) return r;
            }

            return 0;
        }
    }
}
