/*
 * Turns a bitmap or image stream into the data and dictionary entries of a PDF image XObject. The
 * constructor picks one of three paths: a PNG stream is parsed directly, JPEG data is embedded as
 * DCT-encoded bytes, and anything else is re-encoded to PNG and then parsed. BuildDoc has to run
 * before OnAgeChanging, because it reserves the MetaDataImport object ids under which
 * FillImageData writes the image and its optional mask. CompareTo orders instances by pixel data,
 * colour space, transparent colour and soft-mask data.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using FlexCel.Core;
using System.Globalization;

namespace FlexCel.Pdf
{
	internal class PersistedState:IComparable
	{
		/// <summary>
		/// Encoded pixel data written as the image stream: either JPEG bytes or the data
		/// FilterItems collects from a PNG.
		/// </summary>
		private byte[] ImageBytes;
		private int XObjectId;
		private int Width;
		private int Height;
		private int BitsPerComponent;
		private string ColorSpace;
		private string Filter;
		private string DecodeParms;
		private string MaskDecodeParms;
		/// <summary>
		/// Colour-key array text, written under TPdfToken.MaskName when set.
		/// </summary>
		private string Mask;
		/// <summary>
		/// Soft-mask data. It is kept only when the constructor's isMask is true, and its presence
		/// decides whether a second mask object is written.
		/// </summary>
		private byte[] SMask;
		private byte[] StencilMask;
		/// <summary>
		/// A value of -1 means no transparent colour. Otherwise red is in the low byte, then green,
		/// then blue.
		/// </summary>
		private Int64 TransparentColor;
		/// <summary>
		/// Stays 0 until BuildDoc reserves an id for it.
		/// </summary>
		private int ImageObjectNumber;
		private int SMaskObjectNumber;

		public PersistedState(TUIImage bitmap, int xObjectId, Stream imageStream, Int64 transparentColor, bool dctDecode, bool isMask, TUIRectangle srcRect)
		{
			XObjectId = xObjectId;
			Mask = null;
			SMask = null;
			TransparentColor = transparentColor;
			// Rewinds after the PNG check so that parsing starts at the first byte.
			if (imageStream != null && TPdfPng.KeyDown4(imageStream))
			{
				imageStream.Position = 0;
				ProcessPngStream(imageStream, isMask);
				return;
			}

			TUIImage image = bitmap;
			try
			{
				// Without a bitmap, the image is loaded from the stream. The finally block
				// disposes only an image created here, never the caller's bitmap.
				if (bitmap == null && imageStream != null) { imageStream.Position = 0; image = TUIImage.FromStream(imageStream); }

				// dctDecode forces the JPEG path even for a non-JPEG image; GetFromJpg then
				// re-encodes that image as JPEG.
				if (dctDecode || image.RawFormat == TXlsImgType.Jpeg)
					GetFromJpg(image, imageStream, srcRect);
				else
					GetNoAlphaValues(image, isMask, srcRect);
			}
			finally
			{
				if (image != null && !Object.ReferenceEquals(image, bitmap)) image.Dispose();
			}
		}

		/// <summary>
		/// Re-encodes the image as PNG in memory so that ProcessPngStream handles every non-JPEG
		/// input.
		/// </summary>
		private void GetNoAlphaValues(TUIImage bitmap, bool isMask, TUIRectangle srcRect)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				SaveImage(bitmap, srcRect, ms, TXlsImgType.Png);
				ms.Position = 0;
				ProcessPngStream(ms, isMask);
			}
		}

		private static void SaveImage(TUIImage bitmap, TUIRectangle srcRect, MemoryStream ms, TXlsImgType rawFormat)
		{
			// Metafiles are first rasterized for srcRect, and the temporary bitmap is disposed
			// after saving.
			if (bitmap.IsMetafile)
			{
				using (TUIImage emfBitmap = bitmap.RasterMetafile(srcRect))
				{
					emfBitmap.Save(ms, rawFormat);							
				}
			}
			else bitmap.Save(ms, rawFormat);
		}

		private void GetFromJpg(TUIImage bitmap, Stream image, TUIRectangle srcRect)
		{
			// The original bytes are reused only when they come from a MemoryStream that holds a
			// JPEG. Otherwise ImageBytes is rebuilt below by re-encoding the image.
			if (image is MemoryStream && bitmap.RawFormat == TXlsImgType.Jpeg) ImageBytes = ((MemoryStream)image).ToArray(); else ImageBytes = null;
			Filter = CustomPolicy.GetLine(TPdfToken.DCTDecodeName);
			BitsPerComponent = 8;
			DecodeParms = null;
			MaskDecodeParms = null;
			if (bitmap.Is8bitGrayscale)
			{
				ColorSpace = CustomPolicy.GetLine(TPdfToken.DeviceGrayName);
			}
			else
			{
				ColorSpace = CustomPolicy.GetLine(TPdfToken.DeviceRGBName);
			}

			Width = (int)bitmap.Width;
			Height = (int)bitmap.Height;

			if (ImageBytes == null)
			{
				using (MemoryStream ms = new MemoryStream())
				{
					SaveImage(bitmap, srcRect, ms, TXlsImgType.Jpeg);
					ImageBytes = ms.ToArray();
				}
			}

			// Builds a colour-key range of ±15 per channel, clamped to 0..255. Example:
			// TransparentColor 0xFF gives red 255, green 0 and blue 0, so "240 255 0 15 0 15" is
			// written between the array tokens.
			if (TransparentColor != -1)
			{
				int r1 = (int)(TransparentColor & 0xFF);
				int g1 = (int)((TransparentColor >> 8) & 0xFF);
				int b1 = (int)((TransparentColor >> 16) & 0xFF);

				Mask = CustomPolicy.GetLine(TPdfToken.OpenArray) + String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}",
				Math.Max(r1 - 15, 0), Math.Min(r1 + 15, 255),
				Math.Max(g1 - 15, 0), Math.Min(g1 + 15, 255),
				Math.Max(b1 - 15, 0), Math.Min(b1 + 15, 255))
				+ CustomPolicy.GetLine(TPdfToken.CloseArray);
			}
		}

		private void ProcessPngStream(Stream image, bool isMask)
		{
			using (MemoryStream defstm = new MemoryStream())
			{
				// FilterItems collects the PNG's data into defstm. Width, height and bit depth are
				// then read from fic.StartingFrom, fic.IndexEntrySize and fic.RequestPath.
				FilterItems fic = new FilterItems(defstm);
				TPdfPng.TestWhereAAny(image, fic);
				ImageBytes = defstm.ToArray();
				Width = (int)fic.StartingFrom;
				Height = (int)fic.IndexEntrySize;
				BitsPerComponent = fic.RequestPath;
				// 16-bit samples are rejected.
				if (BitsPerComponent == 16) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
				int colors = 1;
				// The cases follow PNG colour types: 0 grey, 2 RGB, 3 palette, 4 grey with alpha
				// and 6 RGB with alpha. colors counts the components for the predictor parameters;
				// any other value throws.
				switch (fic.Chunks)
				{
					case 0:
						{
							ColorSpace = CustomPolicy.GetLine(TPdfToken.DeviceGrayName);
							// The key is two big-endian bytes. Example: 0x00, 0x80 gives 128,
							// written as "128 128" so that exactly that grey value is masked.
							if (fic.ComparisonMask != null && fic.ComparisonMask.Length >= 2)
								Mask = CustomPolicy.GetLine(TPdfToken.OpenArray) +
								 String.Format(CultureInfo.InvariantCulture, "{0} {0}", (fic.ComparisonMask[0] << 8) + fic.ComparisonMask[1])
								+ CustomPolicy.GetLine(TPdfToken.CloseArray);
							break;
						}
					case 2:
						{
							ColorSpace = CustomPolicy.GetLine(TPdfToken.DeviceRGBName);
							colors = 3;
							// Each channel's key is two big-endian bytes, giving a min/max pair
							// with equal ends for each channel.
							if (fic.ComparisonMask != null && fic.ComparisonMask.Length >= 6)
								Mask = CustomPolicy.GetLine(TPdfToken.OpenArray) +
								 String.Format(CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}",
								 (fic.ComparisonMask[0] << 8) + fic.ComparisonMask[1],
								 (fic.ComparisonMask[2] << 8) + fic.ComparisonMask[3],
								 (fic.ComparisonMask[4] << 8) + fic.ComparisonMask[5])
									+ CustomPolicy.GetLine(TPdfToken.CloseArray);
							break;
						}
					case 3:
						{
							ColorSpace = GetIndexedString(fic.StartsLine);
							if (fic.ComparisonMask != null && fic.ComparisonMask.Length > 0)
								fic.SeqEnum = TPdfPng.AggregatePaths(ImageBytes, Width, Height, fic.ComparisonMask, BitsPerComponent);
							break;
						}
					//http://www.libpng.org/pub/png/spec/1.2/PNG-Rationale.html#R.Separate-alpha-channel
					case 4:
						{
							ColorSpace = CustomPolicy.GetLine(TPdfToken.DeviceGrayName);
							break;
						}
					case 6:
						{
							ColorSpace = CustomPolicy.GetLine(TPdfToken.DeviceRGBName);
							colors = 3;
							break;
						}
					default:
						{
							PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
							break;
						}
				}

				// SMask is set only when isMask is true. StencilMask is always taken from
				// fic.OriginalSize and may be null.
				if (isMask) SMask = fic.SeqEnum;
				StencilMask = fic.OriginalSize;
				// A nonzero fic.Hashing makes the PNG invalid.
				if (fic.Hashing != 0) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
				Filter = CustomPolicy.GetLine(TPdfToken.FlateDecodeName);
				// Predictor 15 tells the Flate decoder that each row carries a PNG filter byte.
				// Colors, BitsPerComponent and Columns must match the data, or the rows decode
				// wrongly.
				DecodeParms = CustomPolicy.GetLine(TPdfToken.StartDictionary) +
					String.Format(CultureInfo.InvariantCulture, CustomPolicy.GetLine(TPdfToken.PredictorName) + " {0} ", 15) +
					String.Format(CultureInfo.InvariantCulture, CustomPolicy.GetLine(TPdfToken.ColorsName) + " {0} ", colors) +
					String.Format(CultureInfo.InvariantCulture, CustomPolicy.GetLine(TPdfToken.BitsPerComponentName) + " {0} ", BitsPerComponent) +
					String.Format(CultureInfo.InvariantCulture, CustomPolicy.GetLine(TPdfToken.ColumnsName) + " {0} ", Width) +
					CustomPolicy.GetLine(TPdfToken.EndDictionary);

				// The mask is always one 8-bit component per pixel, so only Columns follows the
				// image.
				MaskDecodeParms = CustomPolicy.GetLine(TPdfToken.StartDictionary) +
					String.Format(CultureInfo.InvariantCulture, CustomPolicy.GetLine(TPdfToken.PredictorName) + " {0} ", 15) +
					String.Format(CultureInfo.InvariantCulture, CustomPolicy.GetLine(TPdfToken.ColorsName) + " {0} ", 1) +
					String.Format(CultureInfo.InvariantCulture, CustomPolicy.GetLine(TPdfToken.BitsPerComponentName) + " {0} ", 8) +
					String.Format(CultureInfo.InvariantCulture, CustomPolicy.GetLine(TPdfToken.ColumnsName) + " {0} ", Width) +
					CustomPolicy.GetLine(TPdfToken.EndDictionary);
			}
		}

		/// <summary>
		/// Builds an Indexed colour space over DeviceRGB. Its highest index is the entry count
		/// minus 1, and the palette follows as a hex string of two uppercase digits per byte.
		/// Example: a 12-byte palette gives 3 and 24 hex digits.
		/// </summary>
		private static string GetIndexedString(byte[] palette)
		{
			//Reference: 4.8.6 Indexed Colour
			string result = CustomPolicy.GetLine(TPdfToken.OpenArray) +
				CustomPolicy.GetLine(TPdfToken.IndexedName) + " " +
				CustomPolicy.GetLine(TPdfToken.DeviceRGBName) + " " +
				String.Format(CultureInfo.InvariantCulture, "{0}", palette.Length / 3 - 1) + " ";

			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < palette.Length; i++)
			{
				sb.Append(String.Format(CultureInfo.InvariantCulture, "{0:X2}", palette[i]));
			}
			return result + "<" + sb.ToString() + ">" + CustomPolicy.GetLine(TPdfToken.CloseArray);
		}

		#region CodeGenerators
		/// <summary>
		/// Writes the image's resource name and object reference. Ids are reserved only on the
		/// first call, so repeated calls keep pointing at the same objects.
		/// </summary>
		public void BuildDoc(JsonArray Dests, MetaDataImport trailerDic)
		{
			CaptureNode.ReplaceService(Dests, CustomPolicy.GetLine(TPdfToken.ImgPrefix) + XObjectId.ToString(CultureInfo.InvariantCulture) + " ");
			if (ImageObjectNumber <= 0) ImageObjectNumber = trailerDic.GetTypeSpec();
			MySpecificDto.TestPrimary(Dests, ImageObjectNumber);
			if (SMask != null && SMaskObjectNumber <= 0) SMaskObjectNumber = trailerDic.GetTypeSpec();
		}

		public void TestReset(JsonArray ctx)
		{
			// Paints the image by naming its resource before the Do operator.
			CaptureNode.ObjectParse(ctx, CustomPolicy.GetLine(TPdfToken.ImgPrefix) + XObjectId.ToString(CultureInfo.InvariantCulture) + " " + CustomPolicy.GetLine(TPdfToken.CommandDo));
		}

		/// <summary>
		/// Writes the image object, and writes the mask object only when SMask exists, under the id
		/// BuildDoc reserved.
		/// </summary>
		public void OnAgeChanging(JsonArray xref, MetaDataImport trailer)
		{
			FillImageData(xref, trailer, false, ImageObjectNumber);
			if (SMask != null)
			{
				FillImageData(xref, trailer, true, SMaskObjectNumber);
			}
		}

		/// <summary>
		/// Writes either the image object or its mask object. The branch below must agree with
		/// MaskOrSMask, which chooses /Mask when a stencil exists without a colour key and /SMask otherwise.
		/// </summary>
		private void FillImageData(JsonArray xref, MetaDataImport trailer, bool addingMask, int objectId)
		{

			//4.8.3 Image Dictionaries
			MySpecificDto.StoreKey(trailer, xref, objectId);
			RegexReader.FindType(xref);
			RegexReader.TestMapIdField(xref, TPdfToken.TypeName, TPdfToken.XObjectName);
			RegexReader.TestMapIdField(xref, TPdfToken.SubtypeName, TPdfToken.ImageName);
			RegexReader.IsTimeIncluded(xref, TPdfToken.WidthName, Width);
			RegexReader.IsTimeIncluded(xref, TPdfToken.HeightName, Height);

			// Image object: when SMask exists, the reference to SMaskObjectNumber goes under the
			// key MaskOrSMask picks.
			if (!addingMask)
			{
				RegexReader.IsTimeIncluded(xref, TPdfToken.BitsPerComponentName, BitsPerComponent);
				if (SMask != null)
				{
					RegexReader.EventEntry(xref, MaskOrSMask, MySpecificDto.EntireBuffer(SMaskObjectNumber));
				}
				if (Mask != null) RegexReader.EventEntry(xref, TPdfToken.MaskName, Mask);
				RegexReader.IsTimeIncluded(xref, TPdfToken.LengthName, ImageBytes.Length);
				RegexReader.EventEntry(xref, TPdfToken.ColorSpaceName, ColorSpace);
				if (DecodeParms != null) RegexReader.EventEntry(xref, TPdfToken.DecodeParmsName, DecodeParms);
			}
			else if (StencilMask == null || Mask != null)
			{
				// Soft-mask object: 8-bit DeviceGray data with MaskDecodeParms and the same Filter
				// as the image.
				RegexReader.IsTimeIncluded(xref, TPdfToken.BitsPerComponentName, 8);
				RegexReader.IsTimeIncluded(xref, TPdfToken.LengthName, SMask.Length);
				RegexReader.TestMapIdField(xref, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
				if (MaskDecodeParms != null) RegexReader.EventEntry(xref, TPdfToken.DecodeParmsName, MaskDecodeParms);
			}
			else
			{
				// Stencil object: 1-bit ImageMask data whose Length comes from StencilMask.
				WriteStencilMask(xref);
			}

			RegexReader.EventEntry(xref, TPdfToken.FilterName, Filter);
			RegexReader.DefineConstant(xref);
			PlaceGeoJson.InputWithGuid(xref);
			// The stream written here follows the same three-way test as the dictionary above, so
			// Length matches the bytes that follow.
			if (!addingMask)
				xref.GetToken(ImageBytes);
			else if (StencilMask != null && Mask == null)
				xref.GetToken(StencilMask);
			else
				xref.GetToken(SMask);
			PlaceGeoJson.OpenMethod(xref);
			MySpecificDto.NeedsDummy(xref);
		}

		private TPdfToken MaskOrSMask
		{
			get
			{
				if (StencilMask != null && Mask == null) return TPdfToken.MaskName;
				return TPdfToken.SMaskName;
			}
		}

		private void WriteStencilMask(JsonArray xref)
		{
			RegexReader.IsTimeIncluded(xref, TPdfToken.BitsPerComponentName, 1);
			RegexReader.IsTimeIncluded(xref, TPdfToken.LengthName, StencilMask.Length);
			RegexReader.TestMapIdField(xref, TPdfToken.ImageMaskName, TPdfToken.TrueText);
		}
		#endregion

		#region IComparable Members

		/// <summary>
		/// Compares ImageBytes by length, then byte by byte, then ColorSpace ordinally, then
		/// TransparentColor, then SMask, where a null SMask sorts first. An argument that is not a
		/// PersistedState gives 1.
		/// </summary>
		public int CompareTo(object obj)
		{
			PersistedState si = obj as PersistedState;
			if (si == null) return 1;

			int c = ImageBytes.Length.CompareTo(si.ImageBytes.Length);
			if (c != 0) return c;
			for (int i = 0; i < ImageBytes.Length; i++)
			{
				int x = ImageBytes[i].CompareTo(si.ImageBytes[i]);
				if (x != 0) return x;
			}

			c = String.CompareOrdinal(ColorSpace, si.ColorSpace);
			if (c != 0) return c;

			int x1 = TransparentColor.CompareTo(si.TransparentColor);
			if (x1 != 0) return x1;

			if (SMask == null)
			{
				if (si.SMask != null) return -1;
				return 0;
			}

			if (si.SMask == null) return 1;

			c = SMask.Length.CompareTo(si.SMask.Length);
			if (c != 0) return c;
			for (int i = 0; i < SMask.Length; i++)
			{
				int x = SMask[i].CompareTo(si.SMask[i]);
				if (x != 0) return x;
			}
			return 0;
		}
		#endregion
	}
}
