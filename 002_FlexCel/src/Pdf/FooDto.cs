/*
 * Turns an image, given as a TUIImage or as raw stream data, into the bytes and dictionary values
 * of a PDF image XObject, and writes them. The constructor fills the fields: streams that
 * TPdfPng.RaiseEvents accepts go straight to ReadPng, JPEG input is kept as DCT data, and anything
 * else is saved as PNG and then read by ReadPng. RenderBody writes the resource entry and takes
 * object positions from pw, so it must run before MozTransform, which writes the image object and,
 * when Transparency is set, a second mask object.
 */
using System;
using FlexCel.Core;
using System.Text;
using System.Globalization;
using System.IO;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Contains the image stream. This is done to avoid writing duplicated images.
	/// It implements <see cref="System.IComparable"/> only to be able to sort them if they are being kept in an ordered collection.
	/// </summary>
	internal class FooDto : IComparable
	{
		private byte[] Image;
		private readonly int Id;
		private int BitsPerComponent;
		private string Filter;
		private string ColorSpace;
		private int Width;
		private int Height;
		private string DecodeParms;
		private string Mask;
		private string SoftMask;
		private byte[] Alpha;
		private byte[] Transparency;
		/// <summary>
		/// -1 means no transparent color; otherwise red is in the lowest byte, green in the next
		/// and blue in the third.
		/// </summary>
		private readonly long TransparentColor;
		/// <summary>
		/// Both stay 0 until RenderBody takes them from pw, and ImageMaskPosition is taken only
		/// when Transparency is set.
		/// </summary>
		private int ImagePosition;
		private int ImageMaskPosition;

		#region Constructors and Destructors
		public FooDto(TUIImage image, int id, Stream imageData, long transparentColor, bool isJpeg, bool maskFromAlpha, TUIRectangle bounds)
		{
			Id = id;
			Mask = null;
			Transparency = null;
			TransparentColor = transparentColor; 
			if (imageData != null && TPdfPng.RaiseEvents(imageData))
			{
				// The check read from the stream, so it is rewound before ReadPng parses it.
				imageData.Position = 0;
				ReadPng(imageData, maskFromAlpha);
				return;
			}

			// Only an image created here from imageData is disposed in the finally block; an image
			// passed in by the caller stays open. One of image or imageData must be non-null.
			TUIImage imageToDispose = image;

			try
			{
				if (image == null && imageData != null) { imageData.Position = 0; imageToDispose = TUIImage.FromStream(imageData); }
				// isJpeg forces the JPEG path even when RawFormat says otherwise, and
				// InitJpegImage then encodes the image again as JPEG.
				if (isJpeg || imageToDispose.RawFormat == TXlsImgType.Jpeg)
				{
					InitJpegImage(imageToDispose, imageData, bounds);
				}
				else
				{
					InitPngImage(imageToDispose, maskFromAlpha, bounds);

				}
			}
			finally
			{
				if (imageToDispose != null && !ReferenceEquals(imageToDispose, image))
				{
					imageToDispose.Dispose();
				}
			}
		}

		private void InitPngImage(TUIImage image, bool maskFromAlpha, TUIRectangle bounds)
		{
			using (MemoryStream png = new MemoryStream())
			{
				SaveImage(image, bounds, png, TXlsImgType.Png);

				png.Position = 0;
				ReadPng(png, maskFromAlpha);
			}
		}

		private static void SaveImage(TUIImage image, TUIRectangle bounds, MemoryStream png, TXlsImgType ft)
		{
			// Metafiles are rasterized to bounds before saving; other images are saved at their
			// own size and bounds is not used.
			if (image.IsMetafile)
			{
				using (TUIImage img = image.RasterMetafile(bounds))
				{
					img.Save(png, ft);
				}
			}
			else
			{
				image.Save(png, ft);
			}
		}

		private void InitJpegImage(TUIImage image, Stream imageData, TUIRectangle bounds)
		{
			// Only a MemoryStream holding a JPEG is copied as is; any other stream type makes the image be
			// encoded again as JPEG below.
			MemoryStream ms = imageData as MemoryStream;
			if (ms != null && image.RawFormat == TXlsImgType.Jpeg)
			{
				Image = ms.ToArray();
			}
			else
			{
				Image = null;
			}
			// DCT data is always described as 8 bits per component, gray for 8-bit grayscale
			// sources and RGB for everything else.
			BitsPerComponent=8;
			Filter = TPdfTokens.GetString(TPdfToken.DCTDecodeName);
			DecodeParms = null;
			SoftMask = null;
			if (image.Is8bitGrayscale) ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
			else ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);

			Width = checked((int)image.Width);
			Height = checked((int)image.Height);
			if (Image == null)
			{
				using (MemoryStream stream = new MemoryStream())
				{
					SaveImage(image, bounds, stream, TXlsImgType.Jpeg);
					Image = stream.ToArray();
				}
			}
			
			// Builds a color key mask range of ±15 around each channel, clamped to 0..255.
			// Example: 0xFF1005 gives r=5, g=16, b=255 and the range 0 20 1 31 240 255.
			if (TransparentColor != -1)
			{
				int r = checked((int)(TransparentColor & (long)0x000000FF));
				int g = checked((int)((TransparentColor >> 8) & (long)0xFF));
				int b = checked((int)((TransparentColor >> 16) & (long)0xFF));
				Mask = TPdfTokens.GetString(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}", 
					Math.Max(r - 15, 0),
					Math.Min(r + 15, 0xFF),
					Math.Max(g - 15, 0),
					Math.Min(g + 15, 0xFF),
					Math.Max(b - 15, 0),
					Math.Min(b + 15, 0xFF)
					) + TPdfTokens.GetString(TPdfToken.CloseArray);
			}
		}
		#endregion
		#region Methods

		/// <summary>
		/// Extract information from a png image.
		/// </summary>
		/// <param name="stream">The image stream.</param>
		/// <param name="maskFromAlpha">If true, this image must be used to extract the alpha channel.</param>
		private void ReadPng(Stream stream, bool maskFromAlpha)
		{
			// TPdfPng.RenderClouds writes the image data into finalOutput through pi and fills
			// pi's fields; Image takes those bytes, and the rest of the method derives the PDF
			// values from pi.
			using (MemoryStream finalOutput = new MemoryStream())
			{
				IndexedNode pi = new IndexedNode(finalOutput);

				TPdfPng.RenderClouds(stream, pi);

				Image = finalOutput.ToArray();

				Width = checked((int)pi.ColumnDecProp1);
				Height = checked((int)pi.BestCandidate);
				BitsPerComponent = pi.ScriptPacks;
				// 16-bit samples are rejected with ErrInvalidPngImage.
				if (BitsPerComponent == 16) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

				int components=1;

				// MdFamily follows the PNG color types: 0 and 4 map to DeviceGray, 2 and 6 to
				// DeviceRGB with three components, and 3 to an indexed palette; any other value is
				// rejected.
				switch(pi.MdFamily)
				{
					case 0:
						ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
						// Two bytes of LastPublished form one big-endian gray value, used as both
						// ends of the color key range: bytes 0x01 0x02 give 258 258.
						if (pi.LastPublished != null && pi.LastPublished.Length >= 2) Mask = TPdfTokens.GetString(TPdfToken.OpenArray) + String.Format(CultureInfo.InvariantCulture, "{0} {0}", checked((pi.LastPublished[0] << 8) + pi.LastPublished[1])) + TPdfTokens.GetString(TPdfToken.CloseArray);
						break;
					case 2:
						ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
						components=3;
						// Same for RGB: three big-endian 16-bit values, each written twice as a
						// min/max pair.
						if (pi.LastPublished != null && pi.LastPublished.Length >= 6) Mask = TPdfTokens.GetString(TPdfToken.OpenArray) + String.Format(CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}", 
							checked((pi.LastPublished[0] << 8) + pi.LastPublished[1]),
							checked((pi.LastPublished[2] << 8) + pi.LastPublished[3]),
							checked((pi.LastPublished[4] << 8) + pi.LastPublished[5])) + TPdfTokens.GetString(TPdfToken.CloseArray);
						break;
					case 3:
						ColorSpace = DeviceRGBIndexed(pi.StdErrWriter); 

						if (pi.LastPublished != null && pi.LastPublished.Length>0) 
						{
							// For palette images SourceCode is rebuilt by TPdfPng.AsHtml from the
							// pixel data and LastPublished, and this is what Transparency picks up
							// below when maskFromAlpha is set.
							pi.SourceCode = TPdfPng.AsHtml(Image, Width, Height, pi.LastPublished, BitsPerComponent);
						}
						break;
					case 4:
						ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
						break;

					case 6:
						ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
						components = 3;
						break;
					default:
						PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
						break;
				}

				// Transparency, and with it the second mask object, exists only when maskFromAlpha
				// is true; Alpha is copied either way.
				if (maskFromAlpha) Transparency = pi.SourceCode;

				Alpha = pi.PasswordHash;
			
				if (pi.TfEofPosition != 0) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
			
				//Apply prediction
				Filter = TPdfTokens.GetString(TPdfToken.FlateDecodeName);
				// Predictor 15 tells the Flate filter that each row carries a PNG predictor byte;
				// Colors, BitsPerComponent and Columns let the reader rebuild the rows.
				DecodeParms = TPdfTokens.GetString(TPdfToken.StartDictionary) + 
						string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15) +
						string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", components) +
						string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", BitsPerComponent) +
						string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", Width) +
						TPdfTokens.GetString(TPdfToken.EndDictionary);


				// Decode parameters for the soft mask stream: one 8-bit channel with the same
				// width as the image.
				SoftMask = TPdfTokens.GetString(TPdfToken.StartDictionary) +  
					string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15) +
					string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", 1) +
					string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", 8) +
					string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", Width) +
					TPdfTokens.GetString(TPdfToken.EndDictionary);
			}
		}

		private static string DeviceRGBIndexed(byte[] Palette)
		{
			// Builds an array of the Indexed and DeviceRGB tokens, the highest palette index, and
			// the palette in hex between < and >. A 12-byte palette holds 4 entries and gives an
			// index of 3; each byte is written as two uppercase hex digits.
			string s = TPdfTokens.GetString(TPdfToken.OpenArray) 
				+ TPdfTokens.GetString(TPdfToken.IndexedName) + " "
				+ TPdfTokens.GetString(TPdfToken.DeviceRGBName) + " "
				+ string.Format(CultureInfo.InvariantCulture, "{0}", Palette.Length / 3 - 1) + " ";

			StringBuilder sb = new StringBuilder();

            for (int i = 0; i < Palette.Length; i++)
            {
                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0:X2}", Palette[i]));
            }
			return s + "<" + sb.ToString() + ">" + TPdfTokens.GetString(TPdfToken.CloseArray);
		}
		#endregion

		#region Output
		
		public void RenderBody(ModuleWriter stw, ActivityDay pw)
		{
			// Writes the resource name, ImgPrefix plus Id, and a reference to the image position,
			// which is taken from pw the first time and reused after that.
			ListComparer.GetStartOfRun(stw, TPdfTokens.GetString(TPdfToken.ImgPrefix) + Id.ToString(CultureInfo.InvariantCulture) + " ");
			if (ImagePosition <= 0) ImagePosition = pw.Redefine();
			LogRecordType.GetRedirect(stw, ImagePosition);
			// The mask position is reserved here as well, so WriteImageObject can refer to it
			// before the mask object is written.
			if (Transparency != null && ImageMaskPosition <= 0) ImageMaskPosition = pw.Redefine();
		}

		public void ValuesEquals(ModuleWriter pdfStream)
		{
				// Writes the content-stream line that draws this image by its resource name.
				ListComparer.UpdateRelease(pdfStream, TPdfTokens.GetString(TPdfToken.ImgPrefix) + Id.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.CommandDo));
		}

		public void MozTransform(ModuleWriter stw, ActivityDay pw)
		{
			WriteImageObject(stw, pw, false, ImagePosition);
			if (Transparency != null) WriteImageObject(stw, pw, true, ImageMaskPosition);
		}

#endregion
		private void WriteImageObject(ModuleWriter stw, ActivityDay pw, bool isMask, int id)
		{
			// Writes one image object at position id: the main image with its color data, or, when
			// isMask is true, the mask object.
			LogRecordType.InSearch1(pw, stw, id);
			DefaultSource.Invert(stw);
			DefaultSource.TestOneMinute(stw, TPdfToken.TypeName, TPdfToken.XObjectName);
			DefaultSource.TestOneMinute(stw, TPdfToken.SubtypeName, TPdfToken.ImageName);
			DefaultSource.CloneAndSet(stw, TPdfToken.WidthName, Width);
			DefaultSource.CloneAndSet(stw, TPdfToken.HeightName, Height);

			if (!isMask)
			{
				DefaultSource.CloneAndSet(stw, TPdfToken.BitsPerComponentName, BitsPerComponent);
				// The main image points to its mask object by position; MaskToken picks Mask when
				// Alpha exists and SMask otherwise.
				if (Transparency != null) DefaultSource.InitResolver(stw, MaskToken, LogRecordType.RemoveBuffer2(ImageMaskPosition));
				if (Mask != null) DefaultSource.InitResolver(stw, TPdfToken.MaskName, Mask);
				DefaultSource.CloneAndSet(stw, TPdfToken.LengthName, Image.Length);
				DefaultSource.InitResolver(stw, TPdfToken.ColorSpaceName, ColorSpace);
				if (DecodeParms != null) DefaultSource.InitResolver(stw, TPdfToken.DecodeParmsName, DecodeParms);
			}
			else if (Alpha != null && Mask == null)
			{
				// With alpha data and no color key mask, the mask object is a 1-bit image mask.
				WriteImageMask(stw);
			}
			else
			{
				// Otherwise the mask object is an 8-bit DeviceGray soft mask that uses the
				// SoftMask decode parameters.
				DefaultSource.CloneAndSet(stw, TPdfToken.BitsPerComponentName, 8);
				DefaultSource.CloneAndSet(stw, TPdfToken.LengthName, Transparency.Length);
				DefaultSource.TestOneMinute(stw, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
				if (SoftMask != null) DefaultSource.InitResolver(stw, TPdfToken.DecodeParmsName, SoftMask);
			}

			DefaultSource.InitResolver(stw, TPdfToken.FilterName, Filter);
			DefaultSource.ProcessSend(stw);

			CheckIdWindow.LastSearch2(stw);
			// The main object streams Image; the mask object streams Alpha when it is present,
			// otherwise Transparency.
			if (!isMask) stw.TestSort(Image);
			else if (Alpha != null) stw.TestSort(Alpha);
			else stw.TestSort(Transparency);

			CheckIdWindow.CreateView(stw);
			LogRecordType.TestInt64RefId(stw);

		}


		private TPdfToken MaskToken
		{
			get
			{
				if (Alpha!=null) return TPdfToken.MaskName;
				return TPdfToken.SMaskName;
			}
		}

		private void WriteImageMask(ModuleWriter stw)
		{
			DefaultSource.CloneAndSet(stw, TPdfToken.BitsPerComponentName, 1);
			DefaultSource.CloneAndSet(stw, TPdfToken.LengthName, Alpha.Length);
			DefaultSource.TestOneMinute(stw, TPdfToken.ImageMaskName, TPdfToken.TrueText);
		}


		#region IComparable Members

		/// <summary>
		/// Compares 2 images by their binary data. This is done only to be able to keep the images inside a SortedList so
		/// we can avoid writing duplicated images.
		/// </summary>
		/// <param name="obj">An object to compare.</param>
		/// <returns>1,-1 or 0</returns>
		public int CompareTo(object obj)
		{
			// Id is not compared, so two FooDto with the same data and masks compare equal even
			// when their ids differ. A null or non-FooDto argument makes this return 1.
			FooDto p2 = obj as FooDto;
			if (p2 == null) return 1;

			//We compare longs first, so it's extremely unlikely that we have to compare real images.
			int ret = Image.Length.CompareTo(p2.Image.Length);
			if (ret != 0) return ret;
            for (int i = 0; i < Image.Length; i++)
            {
                ret = Image[i].CompareTo(p2.Image[i]);
                if (ret != 0) return ret;
            }

			ret = String.CompareOrdinal(ColorSpace, p2.ColorSpace);
			if (ret != 0) return ret;

			//Identical images.
			ret = TransparentColor.CompareTo(p2.TransparentColor);
			if (ret != 0) return ret;
			// An image without Transparency sorts before one that has it, and two without it are
			// equal here.
			if (Transparency == null)
			{
				if (p2.Transparency != null) return -1;
				return 0;
			}
			if (p2.Transparency == null) return 1;
			ret = Transparency.Length.CompareTo(p2.Transparency.Length);
			if (ret != 0) return ret;
			for (int i = 0; i < Transparency.Length; i++)
			{
				ret = Transparency[i].CompareTo(p2.Transparency[i]);
				if (ret != 0) return ret;
			}

			//Finally, no other image matches
			return 0;
		}
#endregion
	}
}
