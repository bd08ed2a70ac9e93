/*
 * Turns an image into a PDF image XObject and writes it out. The constructor picks a path: PNG
 * streams are decoded directly by LoadPng, JPEG sources (or any source when PNG is refused) are
 * stored as DCT data by LoadJpeg, and any other image is re-saved as PNG and then decoded. Each
 * loader fills the shared fields: pixel bytes, size, bit depth, colour space, filter, decode
 * parameters and optional masks. Write uses the object ids that WriteReference reserves, so the
 * reference must be written first. CompareTo orders images by content.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.IO;
using System.Globalization;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Represents an image on the PDF document.
	/// </summary>
	internal class TPdfImage: IComparable
	{
		private byte[] data;
		private int objectId;
		private int width;
		private int height;
		private int depth;
		private string colorspace;
		private string decodeparms;
		private string alphaDecodeParms;
		/// <summary>
		/// Colour-key Mask array text: a low/high pair per colour channel, written as the Mask
		/// entry of the main image.
		/// </summary>
		private string mask;
		private string filter;
		private byte[] alpha;
		/// <summary>
		/// One-bit mask from the PNG decoder; when set, it replaces alpha as the mask stream body
		/// and is linked as Mask instead of SMask.
		/// </summary>
		private byte[] mask1bpp;
		/// <summary>
		/// Packed RGB with red in the lowest byte; -1 means no colour key.
		/// </summary>
		private long colorkey;
		/// <summary>
		/// Zero until WriteReference reserves an id, which it does only when alpha is kept.
		/// </summary>
		private int objectId_alpha;
		private int objectId_image;

		public TPdfImage(TUIImage Image, int ObjectId, Stream ms, long ColorKey, bool DoNotUsePNG, bool KeepAlpha, TUIRectangle CropBox)
		{
			objectId = ObjectId;
			mask = null;
			alpha = null;
			colorkey = ColorKey;

            // A PNG stream is decoded as it is, and the Image argument is not used on this path.
            if (ms != null && TPdfPng.IsPng(ms))
            {
                // Rewinds so LoadPng reads the stream from its start after the IsPng check.
                ms.Position = 0;
                LoadPng(ms, KeepAlpha);
            }
            else
            {

                TUIImage image = Image;
                try
                {
                    // When only a stream is given, the image is built from it; the finally block
                    // disposes that temporary image but leaves a caller-supplied Image alone.
                    if (Image == null && ms != null) { ms.Position = 0; image = TUIImage.FromStream(ms); }
                    // JPEG sources keep their DCT encoding; DoNotUsePNG forces JPEG output for
                    // every non-PNG source.
                    if (DoNotUsePNG || image.RawFormat == TXlsImgType.Jpeg)
                    {
                        LoadJpeg(image, ms, CropBox); //ms can still be used.
                    }
                    else
                    {
                        ConvertToPng(image, KeepAlpha, CropBox);

                    }
                }
                finally
                {
                    if (image != null && image != Image)
                    {
                        image.Dispose();
                    }
                }
            }
		}

        private void ConvertToPng(TUIImage image, bool KeepAlpha, TUIRectangle CropBox)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // The image is saved as PNG into memory and then decoded exactly like a PNG
                // stream.
                SaveImage(image, CropBox, ms, TXlsImgType.Png);                
                ms.Position = 0;
                LoadPng(ms, KeepAlpha);
            }
        }

        private static void SaveImage(TUIImage image, TUIRectangle CropBox, MemoryStream destFile, TXlsImgType format)
        {
            // Metafiles are rasterized to a bitmap cropped to CropBox before saving; other images
            // are saved whole and CropBox is not used.
            if (image.IsMetafile)
            {
                using (TUIImage bitmap = image.RasterMetafile(CropBox))
                {
                    bitmap.Save(destFile, format);
                }
            }
            else
            {
                image.Save(destFile, format);
            }
        }

		private void LoadJpeg(TUIImage image, Stream destFile, TUIRectangle CropBox)
		{
            // Only a MemoryStream holding a JPEG gives the original bytes; otherwise the image is
            // re-saved as JPEG below.
            MemoryStream ms = destFile as MemoryStream;
            if (ms != null && image.RawFormat == TXlsImgType.Jpeg) data = ms.ToArray();
            else data = null;

            // JPEG data is always stored as 8 bits per component with no decode parameters;
            // DCTDecode does all decompression.
            depth = 8;
            decodeparms = null;
            alphaDecodeParms = null;
			if (image.Is8bitGrayscale)
				colorspace = PdfName.Map(TPdfToken.DeviceGrayName);
			else
				colorspace = PdfName.Map(TPdfToken.DeviceRGBName);

            filter = PdfName.Map(TPdfToken.DCTDecodeName);

			width = (int)image.Width;
			height = (int)image.Height;

			if (data == null)
			{
				using(MemoryStream ms2 = new MemoryStream())
				{
                    SaveImage(image, CropBox, ms2, TXlsImgType.Jpeg);
					data = ms2.ToArray();
				}
			}

			// Masks a band of ±15 around the key on each channel, clamped to 0..255. Example:
			// colorkey 0x0000FF gives r=255, g=0, b=0 and the ranges 240 255 0 15 0 15.
			if (colorkey != -1)
			{
				int r = (int)((colorkey >> 0) & 0xFF);
				int g = (int)((colorkey >> 8) & 0xFF);
				int b = (int)((colorkey >> 16) & 0xFF);
				mask = PdfName.Map(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}", Math.Max(r - 15, 0), Math.Min(r + 15,255),
					Math.Max(g- 15,0), Math.Min(g + 15,255), Math.Max(b - 15,0), Math.Min(b + 15,255)) + PdfName.Map(TPdfToken.CloseArray);
			}
		}

		private void LoadPng(Stream ms, bool KeepAlpha)
		{
            using (MemoryStream decoded = new MemoryStream())
            {
                // ReadPng writes the image data into the decoded stream through info; because it
                // is written with FlateDecode and Predictor 15, the data is kept as
                // Flate-compressed PNG scanlines.
                PngImageInfo info = new PngImageInfo(decoded);
                TPdfPng.ReadPng(ms, info);
                data = decoded.ToArray();
                width = (int)info.Width;
                height = (int)info.Height;
                depth = info.BitDepth;
                // 16-bit samples are rejected.
                if (depth == 16) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

                int channels = 1;
                // PNG colour types: 0 grey, 2 RGB, 3 palette, 4 grey with alpha, 6 RGB with alpha;
                // channels counts only the colour samples.
                switch (info.ColorType)
                {
                    case 0:
                        {
                            colorspace = PdfName.Map(TPdfToken.DeviceGrayName);
                            if (info.Transparency != null && info.Transparency.Length >= 2)
                            {
                                // The tRNS grey value is a big-endian 16-bit number. Example:
                                // bytes 0x00 0x80 give 128 and the range 128 128, masking only
                                // that exact value.
                                mask = PdfName.Map(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture, "{0} {0}", (info.Transparency[0] << 8) + info.Transparency[1]) + PdfName.Map(TPdfToken.CloseArray);
                            }
                            break;
                        }
                    case 2:
                        {
                            colorspace = PdfName.Map(TPdfToken.DeviceRGBName);
                            channels = 3;
                            if (info.Transparency != null && info.Transparency.Length >= 6)
                            {
                                mask = PdfName.Map(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}", (info.Transparency[0] << 8) + info.Transparency[1], (info.Transparency[2] << 8) + info.Transparency[3], (info.Transparency[4] << 8) + info.Transparency[5]) + PdfName.Map(TPdfToken.CloseArray);
                            }
                            break;
                        }
                    case 3:
                        {
                            // Palette images use an Indexed colour space built from the palette
                            // bytes.
                            colorspace = GetTypeToken(info.Palette);
                            if (info.Transparency != null && info.Transparency.Length > 0)
                            {
                                //We'll need to map each index color to an alpha mask.
                                info.SMask = TPdfPng.GetPaletteAlpha(data, width, height, info.Transparency, depth);
                            }

                            break;
                        }
                    // For types 4 and 6 only the colour samples are described here; any alpha
                    // comes from info.SMask below.
                    case 4:
                        {
                            colorspace = PdfName.Map(TPdfToken.DeviceGrayName);
                            break;
                        }
                    case 6:
                        {
                            colorspace = PdfName.Map(TPdfToken.DeviceRGBName);
                            channels = 3;
                            break;
                        }
                    default:
                        {
                            PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
                            break;
                        }
                }
                // Without KeepAlpha the soft mask is dropped; mask1bpp is still stored, but Write
                // emits a mask object only when alpha is set.
                if (KeepAlpha) alpha = info.SMask;
                mask1bpp = info.OneBitMask;
                // Interlaced PNGs are rejected.
                if (info.InterlaceMethod != 0) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

                filter = PdfName.Map(TPdfToken.FlateDecodeName);
                // Example: a 100-pixel-wide 8-bit RGB image gives Predictor 15, Colors 3,
                // BitsPerComponent 8 and Columns 100.
                decodeparms = PdfName.Map(TPdfToken.StartDictionary) + string.Format(CultureInfo.InvariantCulture, PdfName.Map(TPdfToken.PredictorName) + " {0} ", 15) +
                    string.Format(CultureInfo.InvariantCulture, PdfName.Map(TPdfToken.ColorsName) + " {0} ", channels) +
                    string.Format(CultureInfo.InvariantCulture, PdfName.Map(TPdfToken.BitsPerComponentName) + " {0} ", depth) +
                    string.Format(CultureInfo.InvariantCulture, PdfName.Map(TPdfToken.ColumnsName) + " {0} ", width) +
                PdfName.Map(TPdfToken.EndDictionary);

                // The alpha stream is always one 8-bit channel with the same width.
                alphaDecodeParms = PdfName.Map(TPdfToken.StartDictionary) + string.Format(CultureInfo.InvariantCulture, PdfName.Map(TPdfToken.PredictorName) + " {0} ", 15) +
                    string.Format(CultureInfo.InvariantCulture, PdfName.Map(TPdfToken.ColorsName) + " {0} ", 1) +
                    string.Format(CultureInfo.InvariantCulture, PdfName.Map(TPdfToken.BitsPerComponentName) + " {0} ", 8) +
                    string.Format(CultureInfo.InvariantCulture, PdfName.Map(TPdfToken.ColumnsName) + " {0} ", width) +
                PdfName.Map(TPdfToken.EndDictionary);
            }
		}

        /// <summary>
        /// Builds the Indexed array: base DeviceRGB, the highest index, then the palette as a hex
        /// string. Example: a 4-colour palette has 12 bytes, so the highest index is 3 and the
        /// string holds 24 hex digits.
        /// </summary>
        private static string GetTypeToken(byte[] paletteData)
        {
            StringBuilder sb = new StringBuilder();
            string ret = PdfName.Map(TPdfToken.OpenArray);
            ret += PdfName.Map(TPdfToken.IndexedName) + " ";
            ret += PdfName.Map(TPdfToken.DeviceRGBName) + " ";
            ret += string.Format(CultureInfo.InvariantCulture, "{0}", (paletteData.Length / 3) - 1) + " ";

            for (int i = 0; i < paletteData.Length; i++)
            {
                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0:X2}", paletteData[i]));
            }
            return ret + "<" + sb.ToString() + ">" + PdfName.Map(TPdfToken.CloseArray);
        }

        /// <summary>
        /// Writes the image name and a reference into a resource dictionary; ids are reserved on
        /// the first call and reused on later ones, and the alpha id is reserved here so Write can
        /// link it.
        /// </summary>
        public void WriteReference(PdfStream val, PdfWriter writer)
        {
            PdfText.Write(val, PdfName.Map(TPdfToken.ImgPrefix) + this.objectId.ToString(CultureInfo.InvariantCulture) + " ");
            if (objectId_image <= 0) objectId_image = writer.NextObj();
            ObjectWriter.WriteReference(val, objectId_image);

            if (this.alpha != null)
            {
                if (objectId_alpha <= 0) objectId_alpha = writer.NextObj();               
            }
        }

        /// <summary>
        /// Paints the image by its resource name with the Do operator.
        /// </summary>
        public void CompleteNonRaw(PdfStream val)
        {
            PdfText.WriteLine(val, PdfName.Map(TPdfToken.ImgPrefix) + this.objectId.ToString(CultureInfo.InvariantCulture) + " " + PdfName.Map(TPdfToken.CommandDo));
        }

		/// <summary>
		/// Writes the main image first, then its mask object when alpha is set.
		/// </summary>
		public void Write(PdfStream val, PdfWriter writer)
		{
            WriteImageObj(val, writer, false, objectId_image);

			if (this.alpha != null)
			{
                WriteImageObj(val, writer, true, objectId_alpha);
			}
		}

        private void WriteImageObj(PdfStream val, PdfWriter writer, bool IsSmask, int obId)
        {
            ObjectWriter.BeginObj(writer, val, obId);

            PdfDict.WriteStart(val);

            PdfDict.WriteTokenProp(val, TPdfToken.TypeName, TPdfToken.XObjectName);
            PdfDict.WriteTokenProp(val, TPdfToken.SubtypeName, TPdfToken.ImageName);
            PdfDict.WriteIntProp(val, TPdfToken.WidthName, width);
            PdfDict.WriteIntProp(val, TPdfToken.HeightName, height);
            // The main image carries the bit depth, the link to the mask object and the colour-key
            // mask.
            if (!IsSmask)
            {
                PdfDict.WriteIntProp(val, TPdfToken.BitsPerComponentName, depth);
                if (alpha != null) PdfDict.WriteProp(val, MaskToken, ObjectWriter.GetReference(objectId_alpha));
                if (mask != null) PdfDict.WriteProp(val, TPdfToken.MaskName, mask);
                PdfDict.WriteIntProp(val, TPdfToken.LengthName, data.Length);
                PdfDict.WriteProp(val, TPdfToken.ColorSpaceName, colorspace);
                if (decodeparms != null) PdfDict.WriteProp(val, TPdfToken.DecodeParmsName, decodeparms);
            }
            else if (mask1bpp != null && mask == null)
            {
                WriteImageMask(val);
            }
            else
            {
                PdfDict.WriteIntProp(val, TPdfToken.BitsPerComponentName, 8);
                PdfDict.WriteIntProp(val, TPdfToken.LengthName, alpha.Length);
                PdfDict.WriteTokenProp(val, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
                if (alphaDecodeParms != null) PdfDict.WriteProp(val, TPdfToken.DecodeParmsName, alphaDecodeParms);
            }
            // The Filter is shared by the main image and its mask object.
            PdfDict.WriteProp(val, TPdfToken.FilterName, filter);

            PdfDict.WriteEnd(val);
            PdfStreamBlock.WriteStreamStart(val);
            if (!IsSmask)
            {
                val.Write(data);
            }
            else if(mask1bpp != null)
            {
                val.Write(mask1bpp);
            }
            else
            {
                val.Write(alpha);
            }
            PdfStreamBlock.WriteStreamEnd(val);
            ObjectWriter.EndObj(val);
        }

        /// <summary>
        /// Mask when a one-bit mask exists, SMask otherwise; it matches the kind of mask object
        /// Write produces.
        /// </summary>
        private TPdfToken MaskToken
        {
            get
            {
                if (mask1bpp != null) return TPdfToken.MaskName;
                return TPdfToken.SMaskName;
            }
        }

        private void WriteImageMask(PdfStream ms)
        {
            PdfDict.WriteIntProp(ms, TPdfToken.BitsPerComponentName, 1);
            PdfDict.WriteIntProp(ms, TPdfToken.LengthName, mask1bpp.Length);
            PdfDict.WriteTokenProp(ms, TPdfToken.ImageMaskName, TPdfToken.TrueText);
        }

		#region IComparable Members

		/// <summary>
		/// Compares by data length first, then bytes, colour space, colour key and alpha. Size and
		/// mask are not compared.
		/// </summary>
		public int CompareTo(object obj)
		{
			TPdfImage im = obj as TPdfImage;
			if (im == null) return 1;

			// Comparing lengths first means the byte loop never indexes past the other image's
			// data.
			int res = data.Length.CompareTo(im.data.Length);
			if (res != 0) return res;

			for (int i = 0; i <data.Length; i++) 
			{
				res = data[i].CompareTo(im.data[i]);
				if (res != 0) return res;
			}

			res = String.CompareOrdinal(colorspace, im.colorspace);
			if (res != 0) return res;

			res =  colorkey.CompareTo(im.colorkey);
			if (res != 0) return res;

			// An image without alpha sorts before one with alpha; when neither has alpha, the
			// images are equal.
			if (alpha == null) 
			{
				if (im.alpha != null) return -1;
				return 0;
			}
			else if(im.alpha == null)
			{
				return 1;
			}

			res = alpha.Length.CompareTo(im.alpha.Length);
			if (res != 0) return res;

			for (int i = 0; i <alpha.Length; i++) 
			{
				res = alpha[i].CompareTo(im.alpha[i]);
				if (res != 0) return res;
			}

			return 0;		
		}

		#endregion
	}
}
