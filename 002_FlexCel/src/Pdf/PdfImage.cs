/*
 * Builds PDF image objects from pictures and sums scaled glyph widths. SspiHandle's constructor
 * sends PNG streams straight to LoadPng and JPEGs, or any image when conversion is forced, to
 * LoadJpeg. Every other image is re-encoded as PNG and then loaded. RemoveBuffer2 writes the image
 * reference and reserves object numbers. ReadBString later writes the image object, plus a mask
 * object when a soft mask exists, under those numbers, so RemoveBuffer2 must run first.
 * RunStrategy carries decoded PNG values from TPdfPng to LoadPng.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Globalization;
using FlexCel.Core;
using FlexCel.Render;

#pragma warning disable 1591 // Missing XML Comment
namespace FlexCel.Pdf
{
	#region internal class SspiHandle
	internal class SspiHandle: IComparable
	{
		#region Variables
		private byte[] ImageData;
		private readonly int ImageId;
		private int Width;
		private int Height;
		private int BitsPerComponent;
		private string ColorSpace;
		private string Filter;

		private string DecodeParms;
		private string SMaskDecodeParms;

		private string Mask;
		private byte[] SMask;
		private byte[] Mask1Bit;

		//for comparer
		private readonly long TransparentColor;

		/// <summary>
		/// Both ids stay 0 until RemoveBuffer2 takes numbers from xRef.TryGet. Any value above 0 is
		/// reused, so repeated calls refer to the same objects.
		/// </summary>
		private int ImageObjId;
		private int SMaskObjId;
		#endregion	

		#region Ctor
		public SspiHandle(TUIImage img, int imageId, Stream imageStream, long transparentColor, bool forceConversion, bool jpx, TUIRectangle srcRect)
		{
			ImageId = imageId;

			Mask = null;
			SMask = null;
			TransparentColor = transparentColor;

			// A stream that TPdfPng.ParseBooleanOr recognises is never decoded into a TUIImage. It
			// is rewound so LoadPng reads from the start, whatever the check consumed.
			if (imageStream != null && TPdfPng.ParseBooleanOr(imageStream))
			{					
				imageStream.Position = 0;
				LoadPng(imageStream, jpx);
				return;
			}

			TUIImage localImg = img;
			try
			{
				// When only a stream is given, the image is decoded here and belongs to this
				// constructor. The finally block disposes only that local copy and never the
				// caller's img.
				if (img == null && imageStream != null) { imageStream.Position = 0; localImg = TUIImage.FromStream(imageStream); }

				// forceConversion sends any image through the JPEG path, which re-encodes non-JPEG
				// data as JPEG.
				if (forceConversion || localImg.RawFormat == TXlsImgType.Jpeg)
				{
					LoadJpeg(localImg, imageStream, srcRect);
					return;
				}

				ConvertImgToPng(localImg, jpx, srcRect);
			}
			finally
			{
				if (localImg != null && localImg != img) localImg.Dispose();
			}
		}
		#endregion

		#region Private Functions
		/// <summary>
		/// Re-encodes the image as PNG in memory so that it follows the same LoadPng path as a
		/// native PNG stream.
		/// </summary>
		private void ConvertImgToPng(TUIImage img, bool jpx, TUIRectangle srcRect)
		{
			using (MemoryStream imgData = new MemoryStream())
			{
				WriteImgNotJpeg(img, srcRect, imgData, TXlsImgType.Png);
				imgData.Position = 0;
				LoadPng(imgData, jpx);
			}
		}

		//this is really ugly cosde, but it is the only one that will work with white metafiles.
		private static void WriteImgNotJpeg(TUIImage img, TUIRectangle srcRect, MemoryStream imgData, TXlsImgType xlsImgType)
		{
			// Metafiles are rasterised to srcRect first, and the temporary bitmap is disposed
			// after saving.
			if (img.IsMetafile)
			{
				using (TUIImage appImg = img.RasterMetafile(srcRect))
				{
					appImg.Save(imgData, xlsImgType);
				}
			}
			else
				img.Save(imgData, xlsImgType);
		}

		private void LoadJpeg(TUIImage img, Stream imgStream, TUIRectangle srcRect)
		{
			// A JPEG MemoryStream's whole buffer is used as the JPEG data whatever its Position. Other
			// streams force a re-encode below.
			ImageData = (imgStream is MemoryStream && img.RawFormat == TXlsImgType.Jpeg)? ((MemoryStream)imgStream).ToArray(): null;
			BitsPerComponent = 8;
			DecodeParms = null;
			SMaskDecodeParms = null;
			ColorSpace = img.Is8bitGrayscale ? TPdfTokens.GetString(TPdfToken.DeviceGrayName) : TPdfTokens.GetString(TPdfToken.DeviceRGBName);
			Filter = TPdfTokens.GetString(TPdfToken.DCTDecodeName);
			Width = checked((int)img.Width);
			Height = checked((int)img.Height);

			if (ImageData == null)
			{
				//No MemoryStream. We need to fetch all image in a MemoryStream.
				using (MemoryStream jpegData = new MemoryStream())
				{
					WriteImgNotJpeg(img, srcRect, jpegData, TXlsImgType.Jpeg);
					ImageData = jpegData.ToArray();
				}
			}

			// With -1 the JPEG gets no Mask entry.
			if (TransparentColor == -1)
				return;

			int trRed = (int)(TransparentColor & 0xFF);
			int trGreen = (int)((TransparentColor >> 8) & 0xFF);
			int trBlue = (int)((TransparentColor >> 16) & 0xFF);

			// Red is the low byte of TransparentColor, green the next and blue the third. Each
			// channel becomes a range of ±15 clamped to 0..255. For 0xFF8040, red 64, green 128
			// and blue 255 give 49 79 113 143 240 255.
			Mask = TPdfTokens.GetString(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}", Math.Max(trRed - 15, 0), Math.Min(trRed + 15, 255), Math.Max(trGreen - 15, 0), Math.Min(trGreen + 15, 255), Math.Max(trBlue - 15, 0), Math.Min(trBlue + 15, 255)) + TPdfTokens.GetString(TPdfToken.CloseArray);
		}

		private void LoadPng(Stream imageStream, bool jpx)
		{
			using (MemoryStream msData = new MemoryStream())
			{
				// rd goes to TPdfPng.AsTask together with msData, and msData's bytes become
				// ImageData.
				RunStrategy rd = new RunStrategy(msData);
				TPdfPng.AsTask(imageStream, rd);

				ImageData = msData.ToArray();
				Width = checked((int)rd.IfPossible);
				Height = checked((int)rd.OriginalValue);
				BitsPerComponent = rd.Sub2ProperName;
					
				// 16-bit PNGs throw instead of being converted.
				if (BitsPerComponent == 16) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

				int numColors = 1;

				// numColors is 1 except for the RGB types, where it is 3, and it feeds the Colors
				// entry of DecodeParms. An unknown colour type throws.
				switch (rd.Options)
				{
					case 0: //gray without alpha
						ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
						// Two big-endian bytes form one gray value, used as both ends of the
						// colour-key range. Bytes 0x01 0x02 give 258 258.
						if (rd.IndentString != null && rd.IndentString.Length >= 2)
						{
							Mask = TPdfTokens.GetString(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture, "{0} {0}", (rd.IndentString[0] << 8) + rd.IndentString[1]) + TPdfTokens.GetString(TPdfToken.CloseArray);
						}
						break;

					case 2: //rgb
						ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
						numColors = 3;
						if (rd.IndentString != null && rd.IndentString.Length >= 6)
						{
							Mask = TPdfTokens.GetString(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}", (rd.IndentString[0] << 8) + rd.IndentString[1], (rd.IndentString[2] << 8) + rd.IndentString[3], (rd.IndentString[4] << 8) + rd.IndentString[5]) + TPdfTokens.GetString(TPdfToken.CloseArray);
						}
						break;

					case 3: //indexed.
						ColorSpace = GetIndexedPalette(rd.CntUsage);
						if (rd.IndentString != null && rd.IndentString.Length > 0)
						{
							// With palette transparency, TPdfPng.ParseBlockItem builds mask bytes
							// from the index data, and these replace rd.Contrast.
							rd.Contrast = TPdfPng.ParseBlockItem(ImageData, Width, Height, rd.IndentString, BitsPerComponent);
						}
						break;

					case 4: //gray with alpha.
						ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
						break;

					case 6: //rgba
						ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
						numColors = 3;
						break;

					default: PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage); break;
				}

				// rd.Contrast becomes the soft mask only when jpx is set, while Mask1Bit is taken
				// in every case.
				if (jpx)
					SMask = rd.Contrast;
				Mask1Bit = rd.ReadEvent;

				if (rd.Stamps != 0) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

				Filter = TPdfTokens.GetString(TPdfToken.FlateDecodeName);
				// Predictor 15 is the PDF value for PNG row predictors. Colors, BitsPerComponent
				// and Columns describe the row layout, so they must match the image.
				DecodeParms = TPdfTokens.GetString(TPdfToken.StartDictionary) + string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15) + string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", numColors) + string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", BitsPerComponent) + string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", Width) + TPdfTokens.GetString(TPdfToken.EndDictionary);
				// The mask's parameters always declare one 8-bit channel, with the same width as
				// the image.
				SMaskDecodeParms = TPdfTokens.GetString(TPdfToken.StartDictionary) + string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15) + string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", 1) + string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", 8) + string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", Width) + TPdfTokens.GetString(TPdfToken.EndDictionary);
			}
		}

		private static string GetIndexedPalette(byte[] palette)
		{
		 	// hival is the number of RGB triples minus one, and the palette follows as hex. The 6
		 	// bytes FF 00 00 00 FF 00 give 1 and <FF000000FF00>.
		 	string ret = TPdfTokens.GetString(TPdfToken.OpenArray) + TPdfTokens.GetString(TPdfToken.IndexedName) + " " + TPdfTokens.GetString(TPdfToken.DeviceRGBName) + " " + string.Format(CultureInfo.InvariantCulture, "{0}", (palette.Length / 3) - 1) + " ";
		 	StringBuilder strPalette = new StringBuilder();
			for (int i = 0; i < palette.Length; i++)
		 	{
		 		strPalette.Append(string.Format(CultureInfo.InvariantCulture, "{0:X2}", palette[i]));
		 	}
		 			
			return ret + "<" + strPalette.ToString() + ">" + TPdfTokens.GetString(TPdfToken.CloseArray);
		}
		#endregion

		#region Public Functions
		public void RemoveBuffer2(AsyncAction dataStream, Return xRef)
		{
			// Writes the name built from ImgPrefix and ImageId, then the reference. The object
			// number is reserved here so that ReadBString writes the object under it.
			Detail.ParseAliasList(dataStream, TPdfTokens.GetString(TPdfToken.ImgPrefix) + ImageId.ToString(CultureInfo.InvariantCulture) + " ");
			if (ImageObjId <= 0) ImageObjId = xRef.TryGet();
			FadeInFunction.InvalidateAll(dataStream, ImageObjId);

			// A mask number is reserved only when a soft mask exists, which matches the second
			// object ReadBString writes.
			if (SMask != null && SMaskObjId <= 0) SMaskObjId = xRef.TryGet();
		}

		public void TestFieldName(AsyncAction dataStream)
		{
			Detail.Test3x1(dataStream, TPdfTokens.GetString(TPdfToken.ImgPrefix) + ImageId.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.CommandDo));
		}

		public void ReadBString(AsyncAction dataStream, Return xRef)
		{
			WriteImageObject(dataStream, xRef, false, ImageObjId);
			if (SMask != null)
				WriteImageObject(dataStream, xRef, true, SMaskObjId);
		}
		#endregion

		#region Image object
		private void WriteImageObject(AsyncAction dataStream, Return xRef, bool isSMask, int objId)
		{
			// One routine writes both objects, and isSMask chooses the dictionary entries and the
			// bytes to write.
			FadeInFunction.Unprocessed(xRef, dataStream, objId);
			DateAuto.GetUserState(dataStream);
			DateAuto.WriteIntPtr(dataStream, TPdfToken.TypeName, TPdfToken.XObjectName);
			DateAuto.WriteIntPtr(dataStream, TPdfToken.SubtypeName, TPdfToken.ImageName);
			DateAuto.Detect(dataStream, TPdfToken.WidthName, Width);
			DateAuto.Detect(dataStream, TPdfToken.HeightName, Height);

			if (!isSMask)
			{
				DateAuto.Detect(dataStream, TPdfToken.BitsPerComponentName, BitsPerComponent);
				if (SMask != null)
					DateAuto.Current(dataStream, SMaskKey, FadeInFunction.CommitChanges(SMaskObjId));
				if (Mask != null)
					DateAuto.Current(dataStream, TPdfToken.MaskName, Mask);
				DateAuto.Detect(dataStream, TPdfToken.LengthName, ImageData.Length);
				DateAuto.Current(dataStream, TPdfToken.ColorSpaceName, ColorSpace);
				if (DecodeParms != null)
					DateAuto.Current(dataStream, TPdfToken.DecodeParmsName, DecodeParms);
			}
			else if (Mask1Bit != null && Mask == null)
			{
				// A 1-bit mask is written as an image mask with 1 bit per component, ImageMask
				// true and no colour space.
				WriteMask1BitProperties(dataStream);
			}
			else
			{
				// Otherwise the mask is an 8-bit DeviceGray soft mask that uses SMaskDecodeParms.
				DateAuto.Detect(dataStream, TPdfToken.BitsPerComponentName, 8);
				DateAuto.Detect(dataStream, TPdfToken.LengthName, SMask.Length);
				DateAuto.WriteIntPtr(dataStream, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
				if (SMaskDecodeParms != null)
					DateAuto.Current(dataStream, TPdfToken.DecodeParmsName, SMaskDecodeParms);
			}

			// Both objects share Filter, so masks taken from a PNG are also declared FlateDecode.
			DateAuto.Current(dataStream, TPdfToken.FilterName, Filter);
			DateAuto.NestedGenerics(dataStream);

			ArrayComparer.ReportMatch(dataStream);
			if (!isSMask)
				dataStream.GetMagnitude(ImageData);
			else if (Mask1Bit != null)
				dataStream.GetMagnitude(Mask1Bit);
			else
				dataStream.GetMagnitude(SMask);
			ArrayComparer.TestIsEmpty(dataStream);

			FadeInFunction.PutAsString(dataStream);
		}

		private TPdfToken SMaskKey
		{
			get
			{
				if (Mask1Bit != null) return TPdfToken.MaskName;
				return TPdfToken.SMaskName;
			}
		}

		private void WriteMask1BitProperties(AsyncAction dataStream)
		{
			DateAuto.Detect(dataStream, TPdfToken.BitsPerComponentName, 1);
			DateAuto.Detect(dataStream, TPdfToken.LengthName, Mask1Bit.Length);
			DateAuto.WriteIntPtr(dataStream, TPdfToken.ImageMaskName, TPdfToken.TrueText);
		}
		#endregion

		#region IComparable Members

		/// <summary>
		/// Orders images by data length, then byte by byte, then by colour space, transparent
		/// colour and soft mask. Images with the same data and settings compare as 0. Any object
		/// that is not an SspiHandle makes this one compare as larger.
		/// </summary>
		public int CompareTo(object obj)
		{
			SspiHandle i2 = obj as SspiHandle;
			
			if (i2 == null) return 1;

			int ret = ImageData.Length.CompareTo(i2.ImageData.Length);
			if (ret != 0) return ret;

			for (int i = 0; i < ImageData.Length; i++)
			{
				ret = ImageData[i].CompareTo(i2.ImageData[i]);
				if (ret != 0) return ret;
			}
			
			ret = String.CompareOrdinal(ColorSpace, i2.ColorSpace);
			if (ret != 0) return ret;

			ret = TransparentColor.CompareTo(i2.TransparentColor);
			if (ret != 0) return ret;

			// A missing soft mask sorts before a present one.
			if (SMask == null) return (i2.SMask == null) ? 0 : -1;
			if (i2.SMask == null) return 1;

			ret = SMask.Length.CompareTo(i2.SMask.Length);
			if (ret != 0) return ret;

			for (int i = 0; i < SMask.Length; i++)
			{
				ret = SMask[i].CompareTo(i2.SMask[i]);
				if (ret != 0) return ret;
			}

			return 0;

		}

		#endregion
	}
	#endregion

	#region internal StandardImage
	/// <summary>
	/// Passed to TPdfPng.AsTask and then read by LoadPng. LoadPng uses IfPossible as width,
	/// OriginalValue as height, Sub2ProperName as bits, Options as colour type, CntUsage as
	/// palette, IndentString as transparency bytes, Contrast as soft mask and ReadEvent as 1-bit
	/// mask.
	/// </summary>
	internal sealed class RunStrategy
	{
		internal long OriginalValue;
		internal long IfPossible;
		internal byte Sub2ProperName;
		internal byte Options;
		internal byte NewAlias;
		internal byte Reserved2;
		internal byte Stamps;
		internal double PixelDepth;
		internal double Changed;
		internal MemoryStream ThirdEvent;
		internal byte[] CntUsage;
		internal byte[] IndentString;
		internal byte[] Contrast;
		internal byte[] ReadEvent;

		internal RunStrategy(MemoryStream stream)
		{
			ThirdEvent = stream;
		}
	}
	#endregion

	#region AdalTokenCache
	internal static class AdalTokenCache
	{
		/// <summary>
		/// Packs a code pair into one key, with the first code in the high 16 bits. 65 and 66 give
		/// 65 × 65536 + 66 = 4259906. The checked cast throws when the sum is negative or above the
		/// uint range.
		/// </summary>
		public static uint VisitText(long x, long y)
		{
			return checked((uint)((x << 16) + y));
		}

		/// <summary>
		/// Clamps the code into the widths array. With 256 widths, 300 reads widths[255] and -5
		/// reads widths[0]. An empty array leaves x at 0, and the third test returns 0.
		/// </summary>
		public static int Overflow(int x, int[] widths)
		{
			if (x >= widths.Length) x = widths.Length - 1;
			if (x < 0) x = 0;
			if (x >= widths.Length) return 0;
			return widths[x];
		}

		/// <summary>
		/// Adds each width times 1000 / scaleFactor, plus the pair adjustment when shape is set and
		/// adjust holds the pair. Codes flagged in replacements add nothing but still become
		/// previousChar. Widths 500 and 600, scaleFactor 1000 and an adjustment of -50 give 1050
		/// for codes 65, 66. replacements must be at least as long as codes.
		/// </summary>
		public static double ProcessScript(int[] codes, bool shape, int[] widths, SpritedImage adjust, double scaleFactor, bool[] replacements)
		{
			double ret = 0;

			if (codes.Length == 0) return ret;

			int previousChar = codes[0];
			if (!replacements[0])
				ret += Overflow(previousChar, widths) * 1000d / scaleFactor;

			for (int i = 1; i < codes.Length; i++)
			{
				int curChar = codes[i];

				double shapeAdjust = 0;
				uint key = VisitText(previousChar, curChar);
				if (shape && adjust != null && adjust.ContainsKey(key))
					shapeAdjust = adjust[key] * 1000d / scaleFactor;

				if (!replacements[i])
					ret += Overflow(curChar, widths) * 1000d / scaleFactor + shapeAdjust;
				
				previousChar = curChar;
			}
			
			return ret;
		}
	}
	#endregion
}
