/*
 * Turns a raster, metafile, PNG or JPEG picture into the data and dictionary entries of a PDF
 * image XObject, with an optional soft mask or stencil mask object. The constructor picks one of
 * three paths: PNG bytes go straight to LoadPng, JPEG goes to GetXML under DCTDecode, and any
 * other image is saved as PNG first and then loaded the same way. Every path fills the same
 * fields, which FromMemtable later writes out. IsSubtypeOf must run before FromMemtable, since it
 * fetches the numbers that FromMemtable passes to the object writer. CompareTo lets equal pictures
 * be found and shared.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

using FlexCel.Core;

namespace FlexCel.Pdf
{

    #region Image
    internal class EdgeDetectData:IComparable
    {
        /// <summary>
        /// Encoded stream bytes for the main image: either FlateDecode PNG rows from LoadPng or
        /// JPEG bytes from GetXML.
        /// </summary>
        private byte[] pictData;
        /// <summary>
        /// Appended to ImgPrefix to form the resource name used by IsSubtypeOf and BindCommand.
        /// </summary>
        private readonly int imagenum;
        
        private int bitsPerComponent;
        private int imageHeight;
        private int imageWidth;
        
        /// <summary>
        /// DecodeParms dictionary for the main image; it stays null on the JPEG path, so no
        /// DecodeParms entry is written there.
        /// </summary>
        private string decodeExpression;
        private string filter;
        private string colorSpace;

        /// <summary>
        /// Mask entry text: a colour-key range array built from the token or from PNG transparency
        /// data, or null when there is none.
        /// </summary>
        private string colorKeyMask;

        private string smaskDecodeParms;
        private Byte[] smask;
        /// <summary>
        /// Bytes for a stencil mask. When set, the soft mask object is written as a 1-bit ImageMask
        /// and referenced under Mask instead of SMask.
        /// </summary>
        private byte[] imageMask;

        /// <summary>
        /// Packed colour for the JPEG colour-key mask, or -1 for none; it is also compared in
        /// CompareTo.
        /// </summary>
        private readonly long token;
        /// <summary>
        /// Number for the main image object, fetched once in IsSubtypeOf while it is not positive,
        /// then reused.
        /// </summary>
        private int ignoreMaskCount;
        /// <summary>
        /// Number for the soft mask object, fetched in IsSubtypeOf only when smask is set.
        /// </summary>
        private int lastIgnoreMaskCount;

        public EdgeDetectData(TUIImage image, int imagenum, Stream im2, long token, bool useJpeg, bool getSMask, TUIRectangle clipRect)
        {
            this.imagenum = imagenum;            
            this.colorKeyMask = null;
            this.smask = null;

            this.token = token;

            // A stream holding a PNG skips every decode step. Position is reset to 0 because the
            // PNG test may have read from the stream.
            if (im2 != null && TPdfPng.TestSetHint(im2))
            {
                im2.Position = 0;
                LoadPng(im2, getSMask);
                return;
            }

			// created tracks an image loaded here from im2, so the finally block disposes that
			// image but never the caller's image.
			TUIImage created = image; 
            try
            {
				if (im2 != null && image == null)
				{
					im2.Position = 0;
					created = TUIImage.FromStream(im2); 
				}                

				// useJpeg forces the DCTDecode path even for non-JPEG images; GetXML then
				// re-encodes them as JPEG.
				if (useJpeg || created.RawFormat == TXlsImgType.Jpeg) GetXML(created, im2, clipRect);
				else OpenWriteAsync(created, getSMask, clipRect);
			}
			finally
			{
				if (created != null && !ReferenceEquals(created, image))
				{
					created.Dispose(); 
				}
			}
        }

        /// <summary>
        /// Saves the image as PNG into a temporary stream and feeds it to LoadPng, so bitmaps and
        /// metafiles share the PNG path.
        /// </summary>
        private void OpenWriteAsync(TUIImage im, bool getSmask, TUIRectangle clipRect)
        {
            using (MemoryStream imPng = new MemoryStream())
            {
                CreateFunc(im, clipRect, imPng, TXlsImgType.Png);

                imPng.Position = 0;
                LoadPng(imPng, getSmask);
            }
        }
        private static void CreateFunc(TUIImage im, TUIRectangle clipRect, MemoryStream imPng, TXlsImgType tXlsImgType)
        {
            // A metafile is first rasterised within clipRect, and only that bitmap is saved; other
            // images are saved whole.
            if (im.IsMetafile)
            {
                using (TUIImage imBmp = im.RasterMetafile(clipRect))
                {
                    imBmp.Save(imPng, tXlsImgType);
                }
            }
            else
            {
                im.Save(imPng, tXlsImgType);
            }
        }

        private void GetXML(TUIImage image, Stream im2, TUIRectangle clipRect)
        {
            // A MemoryStream holding a JPEG has its bytes embedded as they stand under DCTDecode.
            // Any other stream, or none, makes the image be re-encoded as JPEG below.
            MemoryStream memStream = im2 as MemoryStream;
            if (memStream != null && image.RawFormat == TXlsImgType.Jpeg)
            {
                pictData = memStream.ToArray();
            }
            else
            {
                pictData = null;
            }

            // JPEG data is always described as 8 bits per component with no decode parameters and
            // no soft mask parameters.
            bitsPerComponent = 8;
            decodeExpression = null;
            smaskDecodeParms = null;


            if (image.Is8bitGrayscale)
            {
                this.colorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
            }
            else
            {
                this.colorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
            }

            this.filter = TPdfTokens.GetString(TPdfToken.DCTDecodeName);

            // checked makes a width or height above int.MaxValue throw instead of wrapping.
            imageWidth = checked((int)image.Width);
            imageHeight = checked((int)image.Height);

            if (pictData == null)
            {
                using (MemoryStream imPng = new MemoryStream())
                {
                    CreateFunc(image, clipRect, imPng, TXlsImgType.Jpeg);
                    pictData = imPng.ToArray();
                }
            }
            
			// The token keeps red in bits 0–7, green in 8–15 and blue in 16–23. Each becomes a
			// range of ±15 clamped to 0..255. For example, token 0x0000FF gives r=255, g=0, b=0
			// and the array "240 255 0 15 0 15".
			if (this.token != -1)
            {
				int r = (int)(0xFF & token);
				int g = (int)((token >> 8) & 0xFF);
				int b = (int)((token >> 16) & 0xFF);
			    colorKeyMask = TPdfTokens.GetString(TPdfToken.OpenArray)
			                                 + String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}", Math.Max(r - 15, 0), Math.Min(r + 15, 0xff), Math.Max(g - 15, 0), Math.Min(g + 15, 0xff), Math.Max(b - 15, 0), Math.Min(b + 15, 0xff))
			                                 + TPdfTokens.GetString(TPdfToken.CloseArray);
            }
        }
        
        /// <summary>
        /// Re-encodes the PNG through the writer pw, then reads size, bit depth and colour type
        /// from it. It sets the colour space, the mask data and the Flate decode parameters that
        /// match the PNG rows.
        /// </summary>
        private void LoadPng(Stream im2, bool getSMask)
        {
            
            using (MemoryStream imPng = new MemoryStream())
            {
                BreakStatement pw = new BreakStatement(imPng);
                TPdfPng.TestMethod(im2, pw);

                pictData = imPng.ToArray();
                imageWidth = checked((int)pw.PublicKeyWrite);
                imageHeight = checked((int)pw.FileExtension);
                bitsPerComponent = pw.PrefixLength;

                // A 16-bit PNG is rejected.
                if (bitsPerComponent == 16)
                {
                    PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
                }

                // Number of colour components, written as Colors in DecodeParms. It stays 1 for
                // grey and palette images.
                int comps = 1;

                // The cases follow the PNG colour types: 0 grey, 2 RGB, 3 palette, 4 grey with
                // alpha, 6 RGB with alpha. Any other value throws.
                switch (pw.LessThanRole)
                {
                    case 0:
                        colorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
						if (pw.ResultBar != null && pw.ResultBar.Length >= 2)
						{
							// A grey transparency value is two big-endian bytes, used as both ends
							// of the key range. For example, bytes 0x01 0x02 give 258, so the text
							// is "258 258".
							colorKeyMask = TPdfTokens.GetString(TPdfToken.OpenArray) + String.Format(CultureInfo.InvariantCulture, "{0} {0}", (pw.ResultBar[0] << 8) + pw.ResultBar[1]) + TPdfTokens.GetString(TPdfToken.CloseArray);
						}
						break;

					case 2:
                        colorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
						comps = 3;

						if (pw.ResultBar != null && pw.ResultBar.Length >= 3 * 2)
						{							
							// RGB transparency is three big-endian 16-bit values, each repeated as
							// a min/max pair for the key range.
							colorKeyMask = TPdfTokens.GetString(TPdfToken.OpenArray) + checked(String.Format(CultureInfo.InvariantCulture,
								"{0} {0} {1} {1} {2} {2}",
								(pw.ResultBar[0] << 8) + pw.ResultBar[1], (pw.ResultBar[2] << 8) + pw.ResultBar[3], (pw.ResultBar[4] << 8) + pw.ResultBar[5])) + TPdfTokens.GetString(TPdfToken.CloseArray);
						}																			
						break;

					case 3:
                        colorSpace = NormalizeLine(pw.Update);
						if (pw.ResultBar != null && pw.ResultBar.Length != 0)
						{
							// For a palette image with transparency data, the mask bytes come from
							// GetFieldType over the decoded pixels and replace pw.VisitedNodes.
							// They become smask below if getSMask is set.
							pw.VisitedNodes = TPdfPng.GetFieldType(pictData, imageWidth, imageHeight, pw.ResultBar, bitsPerComponent);
						}
						break;

					case 4:
                        colorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
						break;

					case 6:
                        colorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
						comps = 3;
						break;
					default:
                        PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
                        break;
                }
                
                // Without getSMask, no soft mask is kept, so FromMemtable writes only the main
                // image.
                if (getSMask)
                {
                    this.smask = pw.VisitedNodes;
                }

                this.imageMask = pw.Secret;

                // A non-zero GetCount on the writer after decoding is treated as an invalid PNG.
                if (pw.GetCount != 0)
                {
                    PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
                }

                this.filter = TPdfTokens.GetString(TPdfToken.FlateDecodeName);
                // Predictor 15 marks PNG-style row prediction. Colors, BitsPerComponent and
                // Columns must match the rows written into pictData, or a reader decodes garbage.
                this.decodeExpression = TPdfTokens.GetString(TPdfToken.StartDictionary)
                        + string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15)
                        + string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", comps)
                        + string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", bitsPerComponent)
                        + string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", imageWidth)
                        + TPdfTokens.GetString(TPdfToken.EndDictionary);
                
                // The soft mask is always described as one 8-bit component per pixel, with the
                // same width as the image.
                this.smaskDecodeParms = TPdfTokens.GetString(TPdfToken.StartDictionary)
                    + string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15)
                    + string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", 1)
                    + string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", 8)
                    + string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", imageWidth)
                    + TPdfTokens.GetString(TPdfToken.EndDictionary);

            }
        }

        /// <summary>
        /// Builds an Indexed DeviceRGB colour space from palette bytes in RGB triples. The highest
        /// index is entries minus 1, and the lookup table is written as a hex string. For example,
        /// 6 bytes give 2 entries, so the highest index is 1 and the table is &lt;FF000000FF00&gt;
        /// for red and green.
        /// </summary>
        private static string NormalizeLine(byte[] palette)
        {
			string res = TPdfTokens.GetString(TPdfToken.OpenArray)
                    + TPdfTokens.GetString(TPdfToken.IndexedName) + " "
                    + TPdfTokens.GetString(TPdfToken.DeviceRGBName) + " "
                    + string.Format(CultureInfo.InvariantCulture, "{0}", checked(palette.Length / 3 - 1)) + " ";
            
			StringBuilder sb = new StringBuilder();
            for (int i = 0; i < palette.Length; i++)
            {
                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0:X2}", palette[i]));
            }
            
			string hexRes = res + "<" + sb + ">" + TPdfTokens.GetString(TPdfToken.CloseArray);
            return hexRes;
        }
        
        /// <summary>
        /// Picks the key that points the main image at its mask object: Mask for a stencil mask,
        /// SMask otherwise.
        /// </summary>
        private TPdfToken SoftMaskName
        {
            get
            {
                if (this.imageMask != null)
                {
                    return TPdfToken.MaskName;
                }

                return TPdfToken.SMaskName;
            }
        }
        
        #region ImageMask
        /// <summary>
        /// Writes the entries that turn the mask object into a 1-bit ImageMask, whose Length is the
        /// size of imageMask.
        /// </summary>
        private void ConvertValue(Int32JsonToken imgObjDict)
        {
            TypePair.ParseIndexer(imgObjDict, TPdfToken.BitsPerComponentName, 1);
            TypePair.ParseIndexer(imgObjDict, TPdfToken.LengthName, imageMask.Length);

            TypePair.DoFind(imgObjDict, TPdfToken.ImageMaskName, TPdfToken.TrueText);
        }

        #endregion ImageMask

        #region CompareTo
        /// <summary>
        /// Orders by picture bytes (length first), then colour space, then token, then soft mask. A null mask sorts
        /// before any mask. imagenum is not compared, so the same picture under two numbers
        /// compares equal.
        /// </summary>
        public int CompareTo(Object obj)
        {
            EdgeDetectData arg2 = obj as EdgeDetectData;

            if (arg2 == null) return 1;

            int res = pictData.Length.CompareTo(arg2.pictData.Length);
            if (res != 0) return res;

            // Only reached when both byte arrays have equal length, so this gives a byte-by-byte
            // order.
            for (int i = 0; i < pictData.Length; i++)
            {
                res = pictData[i].CompareTo(arg2.pictData[i]);
                if (res != 0) return res;
            }

            res = String.CompareOrdinal(colorSpace, arg2.colorSpace);
            if (res != 0) return res;

            res = token.CompareTo(arg2.token);
            if (res != 0) return res;

            if (smask == null)
            {
                if (arg2.smask != null) return -1;
                return 0;
            }

            if (arg2.smask == null) return 1;

            res = smask.Length.CompareTo(arg2.smask.Length);

            if (res != 0) return res;
            for (int i = 0; i < smask.Length; i++)
            {
                res = smask[i].CompareTo(arg2.smask[i]);
                if (res != 0) return res;
            }

            return 0;
        }
        #endregion CompareTo
        /// <summary>
        /// Writes the resource entry that maps the image name to its object, and fetches the object
        /// numbers on the first call. Later calls reuse them, so a shared image keeps one object.
        /// </summary>
        public void IsSubtypeOf(Int32JsonToken output, ReadOnlySet exportSettings)
        {
            CurrentChain.TryGetMethod(output, TPdfTokens.GetString(TPdfToken.ImgPrefix) + imagenum.ToString(CultureInfo.InvariantCulture) + " ");

            if (ignoreMaskCount <= 0)
            {
                ignoreMaskCount = exportSettings.BeforeStart();
            }

            CaptureProxy.TestOkTrue(output, ignoreMaskCount);

            if(this.smask !=null && this.lastIgnoreMaskCount <= 0)
            {
                this.lastIgnoreMaskCount = exportSettings.BeforeStart();
            }
        }

        /// <summary>
        /// Writes the content-stream operator that draws this image by its resource name.
        /// </summary>
        public void BindCommand(Int32JsonToken output)
        {
            CurrentChain.TestSelectMany(output, TPdfTokens.GetString(TPdfToken.ImgPrefix) + imagenum.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.CommandDo));
        }

		/// <summary>
		/// Writes the main image object, then the soft mask object when one exists. Both use the
		/// numbers fetched in IsSubtypeOf.
		/// </summary>
		public void FromMemtable(Int32JsonToken output, ReadOnlySet exportSettings)
		{
		    IsBoolean(output, exportSettings, false, ignoreMaskCount);

			if (smask != null)
			{
                this.IsBoolean(output, exportSettings, true, this.lastIgnoreMaskCount);
			}
		}

	    /// <summary>
	    /// Writes one image object. isSoftMask picks between the main image and its mask, and
	    /// bridgeMaskCount is the number of the object being written.
	    /// </summary>
	    private void IsBoolean(Int32JsonToken output, ReadOnlySet exportSettings, bool isSoftMask, int bridgeMaskCount)
	    {
	        CaptureProxy.IanaToWindows(exportSettings, output, bridgeMaskCount);
	        TypePair.GetMethodProps(output);

	        TypePair.DoFind(output, TPdfToken.TypeName, TPdfToken.XObjectName);

	        TypePair.DoFind(output, TPdfToken.SubtypeName, TPdfToken.ImageName);

	        TypePair.ParseIndexer(output, TPdfToken.WidthName, imageWidth);
	        TypePair.ParseIndexer(output, TPdfToken.HeightName, imageHeight);

	        if (!isSoftMask)
	        {
	            TypePair.ParseIndexer(output, TPdfToken.BitsPerComponentName, bitsPerComponent);

	            // The mask reference uses lastIgnoreMaskCount, which is the number the soft mask
	            // object gets in FromMemtable.
	            if (smask != null)
	            {
	                TypePair.GetModuleList(output, this.SoftMaskName, CaptureProxy.OnDeleteLine(lastIgnoreMaskCount));
	            }
	            if (this.colorKeyMask != null)
	            {
	                TypePair.GetModuleList(output, TPdfToken.MaskName, colorKeyMask);
	            }

	            TypePair.ParseIndexer(output, TPdfToken.LengthName, pictData.Length);

	            TypePair.GetModuleList(output, TPdfToken.ColorSpaceName, colorSpace);
	            if (decodeExpression != null) TypePair.GetModuleList(output, TPdfToken.DecodeParmsName, decodeExpression);

	        }
	        else if (imageMask != null)
	        {
	            ConvertValue(output);
	        }
	        else
	        {
	            TypePair.ParseIndexer(output, TPdfToken.BitsPerComponentName, 8);
                TypePair.ParseIndexer(output, TPdfToken.LengthName, smask.Length);
                TypePair.DoFind(output, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
                if (smaskDecodeParms != null) TypePair.GetModuleList(output, TPdfToken.DecodeParmsName, smaskDecodeParms);
	        }

	        // One Filter serves both objects, so the soft mask data must be encoded the same way
	        // as the main image.
	        TypePair.GetModuleList(output, TPdfToken.FilterName, filter);

	        TypePair.SetMaxScan(output);
	        RemoveAssembly.ProcessReceive(output);
	        // The stream bytes must match the Length written above for the same branch.
	        if (!isSoftMask) output.SetKeyColumns(pictData);
	        else if (imageMask != null) output.SetKeyColumns(imageMask);
	        else output.SetKeyColumns(this.smask);
	        RemoveAssembly.IsHtmlResponse(output);
			CaptureProxy.TestSave(output);
	    }
	}        

	#endregion Image
}
