/*
 * Turns an image into the data and dictionary values of a PDF image XObject, plus an optional soft
 * mask. The constructor picks one path: a PNG stream is unpacked directly, JPEG content keeps
 * DCT-encoded bytes, and anything else is re-encoded as PNG first. Each path fills the width,
 * height, color space, filter and mask fields. GetLocalVarSig then writes the image object and,
 * when soft-mask data exists, a second mask object. CompareTo orders images by content, so
 * identical images compare equal.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Represents an image object within an xobject
	/// </summary>
	internal class DynamicErasure: IComparable
	{
		private byte[] ImageData; //Raw data is kept in a byte array. jpeg images are just copied, and not zipped.
		private readonly int ImageId;

		#region Pdf Dictionary Common Properties
		int Width;
		int Height;
		int BitsPerComponent;
		string ColorSpace;
		#endregion

		#region Pdf Dictionary Optional Properties
		string Filter;
		string DecodeParms;
		string MaskDecodeParms;

		string TransparencyMask;
		byte[] SMaskData;
		byte[] MaskData;
		#endregion

		/// <summary>
		/// Packed RGB color, with red in the low byte, treated as transparent for JPEG output; -1
		/// means there is none.
		/// </summary>
		private readonly long TransparentColor;

		int ImageObjectId;
		int SMaskObjectId;

		/// <summary>
		/// Creates an image object from an image or from a stream with the image data.
		/// </summary>
		public DynamicErasure(FlexCel.Core.TUIImage image, int imageId, System.IO.Stream stream, Int64 transparentColor, bool forceJpeg, bool useSMask, FlexCel.Core.TUIRectangle metafileRectangle)
		{
			ImageId = imageId;
			TransparencyMask = null;
			SMaskData = null;
			TransparentColor = transparentColor;
			// PNG input is recognised from the stream itself and skips image decoding; the rewind
			// makes loading start at the first byte whatever the check read.
			if (stream != null && TPdfPng.TestOneTwo(stream))
			{
				stream.Position = 0;
				LoadPng(stream, useSMask);
				return;
			}

			var img = image;
			try
			{
				// With no image object given, the stream is decoded here, and that decoded image
				// is the one the finally block disposes.
				if (image == null && stream != null)
				{
					stream.Position = 0;
					img = TUIImage.FromStream(stream);
				}

				if (forceJpeg || img.RawFormat == TXlsImgType.Jpeg)
					LoadJpeg(img, stream, metafileRectangle);
				else
					ConvertToPng(img, useSMask, metafileRectangle);
			}
			finally
			{
				// Only an image created in this constructor is disposed; the caller's image stays
				// open.
				if (img != null && img != image)
					img.Dispose();
			}
		}

		private void ConvertToPng(TUIImage image, bool useSMask, TUIRectangle metafileRectangle)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				SaveImage(image, metafileRectangle, ms, TXlsImgType.Png);
				ms.Position = 0;
				// The image is saved as PNG and read back, so every non-JPEG format goes through
				// LoadPng's handling.
				LoadPng(ms, useSMask);
			}
		}

		private static void SaveImage(TUIImage image, TUIRectangle metafileRectangle, MemoryStream target, TXlsImgType imageType)
		{
			if (image.IsMetafile)
			{
				using (TUIImage newImage = image.RasterMetafile(metafileRectangle))
					newImage.Save(target, imageType);
			}
			else
				image.Save(target, imageType);
		}

		private void LoadJpeg(FlexCel.Core.TUIImage image, Stream JpegStream, TUIRectangle metafileRectangle)
		{
			MemoryStream jpegAMS = JpegStream as MemoryStream;
			// Bytes of a MemoryStream holding a JPEG are used without re-encoding. Any other stream makes the
			// image be saved again as JPEG below.
			if (jpegAMS != null && image.RawFormat == TXlsImgType.Jpeg)
				ImageData = jpegAMS.ToArray();
			else
				ImageData = null;

			BitsPerComponent = 8;

			DecodeParms = null;
			MaskDecodeParms = null;
			if (image.Is8bitGrayscale)
				ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
			else
				ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);

			// DCTDecode lets the JPEG bytes be embedded unchanged as the stream content.
			Filter = TPdfTokens.GetString(TPdfToken.DCTDecodeName);
			Width = (int)image.Width;
			Height = (int)image.Height;

			if (ImageData == null)
			{
				using (MemoryStream jpeg = new MemoryStream())
				{
					SaveImage(image, metafileRectangle, jpeg, TXlsImgType.Jpeg);
					ImageData = jpeg.ToArray();
				}
			}

			// A color key mask accepts a band of 15 either side of each channel, clamped to
			// 0..255: 0x0080FF gives red 255, green 128 and blue 0, and so the ranges 240 255 113
			// 143 0 15.
			if (TransparentColor != -1)
			{
				int maxRed = (int)(TransparentColor & 0xFF);
				int maxGreen = (int)((TransparentColor >> 8) & 0xFF);
				int maxBlue = (int)((TransparentColor >> 16) & 0xFF);
				TransparencyMask = TPdfTokens.GetString(TPdfToken.OpenArray) + 
					String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}",
						Math.Max(maxRed - 15, 0), Math.Min(maxRed + 15, 255),
						Math.Max(maxGreen - 15, 0), Math.Min(maxGreen + 15, 255),
						Math.Max(maxBlue - 15, 0), Math.Min(maxBlue + 15, 255))
						+ TPdfTokens.GetString(TPdfToken.CloseArray);
			}

		}

		private void LoadPng(Stream pngStream, bool useSMask)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				QueryBuilder p = new QueryBuilder(ms);

				// p was built over ms, so ImageData is whatever SetRawPosition had p write there.
				TPdfPng.SetRawPosition(pngStream, p);
				ImageData = ms.ToArray();
				Width = (int)p.OauthVersion;
				Height = (int)p.IdentifierBox;
				BitsPerComponent = p.RequestTraces;
				if (BitsPerComponent == 16) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage); //16 bpcomp does not seem do be supported by acrobat. 

				// Colors in DecodeParms counts color channels only: 1 for gray and indexed, 3 for
				// RGB, with or without alpha.
				int channels = 1;
				switch (p.HttpRequest)
				{
					case 0: //Grayscale
						ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
						if (p.NestingLevel != null && p.NestingLevel.Length >= 2)
						{
							// The transparent gray sample arrives as two big-endian bytes, and a
							// range of one value masks exactly that level; for example, bytes 1
							// and 2 give [258 258].
							TransparencyMask = TPdfTokens.GetString(TPdfToken.OpenArray) +
							String.Format(CultureInfo.InvariantCulture, "{0} {0}", (p.NestingLevel[0] << 8) + p.NestingLevel[1]) + TPdfTokens.GetString(TPdfToken.CloseArray);
						}
						break;

					case 2: //Color
						ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
						channels = 3;
						if (p.NestingLevel != null && p.NestingLevel.Length >= 6)
						{
							// Works as in the grayscale case, with one exact-value range each for
							// the red, green and blue samples.
							TransparencyMask = TPdfTokens.GetString(TPdfToken.OpenArray) +
							String.Format(CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}",
								(p.NestingLevel[0] << 8) + p.NestingLevel[1],
								(p.NestingLevel[2] << 8) + p.NestingLevel[3],
								(p.NestingLevel[4] << 8) + p.NestingLevel[5]) + TPdfTokens.GetString(TPdfToken.CloseArray);
						}
						break;

					case 3: //Indexed
						ColorSpace = GetIndexedColorSpace(p.Salt2);
						if (p.NestingLevel != null && p.NestingLevel.Length > 0)
						{
							// Palette transparency is turned into per-pixel data in ShowNextPage,
							// which becomes the soft mask below when useSMask is set.
							p.ShowNextPage = TPdfPng.GetToken(ImageData, Width, Height, p.NestingLevel, BitsPerComponent);
						}
						break;

					case 4: //Grayscale with alpha
						ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
						break;

					case 6: //Color with alpha
						ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
						channels = 3;
						break;

					default:
						PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
						break;
				}

				// Without useSMask, SMaskData stays null and no soft mask object is written.
				if (useSMask)
					SMaskData = p.ShowNextPage;

				MaskData = p.OrderTotal;


				// A nonzero AuthReq from the parser is treated as an invalid PNG.
				if (p.AuthReq != 0)
					PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

				// Predictor 15 tells the reader that the Flate data carries PNG row filters, and
				// Columns must match the pixel width; a 100-pixel RGB 8-bit image gives Colors 3,
				// BitsPerComponent 8 and Columns 100.
				Filter = TPdfTokens.GetString(TPdfToken.FlateDecodeName);
				DecodeParms = TPdfTokens.GetString(TPdfToken.StartDictionary) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", channels) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", BitsPerComponent) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", Width) +
					TPdfTokens.GetString(TPdfToken.EndDictionary);

				// The mask stream always has one 8-bit channel per pixel and the same width as the
				// image.
				MaskDecodeParms = TPdfTokens.GetString(TPdfToken.StartDictionary) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", 1) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", 8) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", Width) +
					TPdfTokens.GetString(TPdfToken.EndDictionary);

			}
		}

		private static string GetIndexedColorSpace(byte[] Palette)
		{
			// The highest index is the entry count minus one: a 6-byte palette holds 2 RGB
			// entries, giving 1. All palette bytes follow as two-digit hex in angle brackets.
			string result = TPdfTokens.GetString(TPdfToken.OpenArray) +
				TPdfTokens.GetString(TPdfToken.IndexedName) + " " +
				TPdfTokens.GetString(TPdfToken.DeviceRGBName) + " " +
				String.Format(CultureInfo.InvariantCulture, "{0}", (Palette.Length / 3) - 1) + " ";

			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < Palette.Length; i++)
			{
				sb.Append(String.Format(CultureInfo.InvariantCulture, "{0:X2}", Palette[i]));
			}

			result += "<" + sb.ToString() + ">"  + TPdfTokens.GetString(TPdfToken.CloseArray);
			return result;
		}


		public void GetLocalVarSig(SimpleObjectC DataStream, ArraySeq_bool XRef)
		{
			// The image object goes first; its mask entry references SMaskObjectId, the number the
			// second object is written under.
			WriteImage(DataStream, XRef, false, ImageObjectId);
			if (SMaskData != null)
				WriteImage(DataStream, XRef, true, SMaskObjectId);

		}

		private void WriteImage(SimpleObjectC DataStream, ArraySeq_bool XRef, bool IsMask, int ObjectId)
		{
			CV_fldattr.SetIsChecked(XRef, DataStream, ObjectId);
			ReplayStorage.InferWithType(DataStream);
			ReplayStorage.CreateEventA(DataStream, TPdfToken.TypeName, TPdfToken.XObjectName);

			ReplayStorage.CreateEventA(DataStream, TPdfToken.SubtypeName, TPdfToken.ImageName);
			ReplayStorage.MultiLanguage(DataStream, TPdfToken.WidthName, Width);
			ReplayStorage.MultiLanguage(DataStream, TPdfToken.HeightName, Height);
			// Only the main image carries its own bits per component, mask reference, color key,
			// color space and decode parameters; the mask object gets one of two shorter
			// dictionaries below.
			if (!IsMask)
			{
				ReplayStorage.MultiLanguage(DataStream, TPdfToken.BitsPerComponentName, BitsPerComponent);

				// MaskToken names the reference Mask when stencil data exists and SMask otherwise,
				// matching the kind of mask object that is written.
				if (SMaskData != null)
					ReplayStorage.ShowNodes(DataStream, MaskToken, CV_fldattr.GetNextBatch(SMaskObjectId));

				if (TransparencyMask != null)
					ReplayStorage.ShowNodes(DataStream, TPdfToken.MaskName, TransparencyMask);

				ReplayStorage.MultiLanguage(DataStream, TPdfToken.LengthName, ImageData.Length);
				ReplayStorage.ShowNodes(DataStream, TPdfToken.ColorSpaceName, ColorSpace);
				if (DecodeParms != null)
					ReplayStorage.ShowNodes(DataStream, TPdfToken.DecodeParmsName, DecodeParms);
			} 
			else if (MaskData != null && TransparencyMask == null)
				WriteStencilMask(DataStream);
			else
			{
				// Soft mask: 8-bit DeviceGray with its own Length and the mask decode parameters.
				// It is chosen whenever no stencil applies, including when a color key mask is
				// also set.
				ReplayStorage.MultiLanguage(DataStream, TPdfToken.BitsPerComponentName, 8);
				ReplayStorage.MultiLanguage(DataStream, TPdfToken.LengthName, SMaskData.Length);
				ReplayStorage.CreateEventA(DataStream, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
				if (MaskDecodeParms != null)
					ReplayStorage.ShowNodes(DataStream, TPdfToken.DecodeParmsName, MaskDecodeParms);

			}
			ReplayStorage.ShowNodes(DataStream, TPdfToken.FilterName, Filter);

			ReplayStorage.ForwardEmail(DataStream);
			FieldAccessor.ColumnText(DataStream);
			// These branches mirror the dictionary choices above, so the bytes written match the
			// Length already declared.
			if (!IsMask) 
				DataStream.GetRuleSet(ImageData);
			else if (MaskData != null && TransparencyMask == null) 
				DataStream.GetRuleSet(MaskData);
			else 
				DataStream.GetRuleSet(SMaskData);

			FieldAccessor.AddOnce(DataStream);
			CV_fldattr.TestBookmark(DataStream);
		}

		private TPdfToken MaskToken
		{
			get
			{
				if (MaskData != null) return TPdfToken.MaskName;
				return TPdfToken.SMaskName;
			}
		}


		private void WriteStencilMask(SimpleObjectC DataStream)
		{
			// A stencil mask is 1 bit per pixel, with ImageMask true and no color space.
			ReplayStorage.MultiLanguage(DataStream, TPdfToken.BitsPerComponentName, 1);
			ReplayStorage.MultiLanguage(DataStream, TPdfToken.LengthName, MaskData.Length);
			ReplayStorage.CreateEventA(DataStream, TPdfToken.ImageMaskName, TPdfToken.TrueText);
		}

		/// <summary>
		/// Compare two image objects
		/// </summary>
		public int CompareTo(object obj)
		{
			DynamicErasure other = obj as DynamicErasure;
			if (other == null) return 1;

			// Ordering is by data length, then bytes, color space, transparent color and soft-mask
			// content; a 10-byte image sorts before a 12-byte one without its bytes being read.
			int result = ImageData.Length.CompareTo(other.ImageData.Length);
			if (result != 0) return result;

			for (int i = 0; i < ImageData.Length; i++)
			{
				int c = ImageData[i].CompareTo(other.ImageData[i]);
				if (c != 0) return c;
			}

			result = String.CompareOrdinal(ColorSpace, other.ColorSpace);
			if (result != 0) return result;

			result = TransparentColor.CompareTo(other.TransparentColor);
			if (result != 0) return result;

			// An image without a soft mask sorts before one with it, and two images without one
			// are equal at this point.
			if (SMaskData == null)
			{
				if (other.SMaskData != null) return -1;
				else return 0;
			}
			else if (other.SMaskData == null) return 1;

			result = SMaskData.Length.CompareTo(other.SMaskData.Length);
			if (result != 0) return result;

			for (int i = 0; i < SMaskData.Length; i++)
			{
				int c = SMaskData[i].CompareTo(other.SMaskData[i]);
				if (c != 0) return c;
			}

			return 0;
		}

	  }
}
