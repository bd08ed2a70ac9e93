/*
 * Turns one image into a PDF image object, with an optional mask object. The constructor sends a
 * stream that passes the PNG test straight to LoadPng. It either keeps or re-encodes JPEG data in
 * LoadJpeg, and re-encodes any other image as PNG. Each path leaves Data, the size, the color
 * space, the filter and the parameters set. Writing has a fixed order: SkipWhitespace names the
 * image in a resource dictionary and takes object ids from XRef, GetPayLoad paints it, and
 * TestQuartz640 writes the objects under those ids. CompareTo orders instances by data, color
 * space, transparent color and mask bytes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class ESConsts: IComparable
	{
		/// <summary>
		/// Stream body of the image object: either the JPEG bytes or the pixel data LoadPng
		/// extracts. The Length entry and CompareTo both need it set, and every constructor path
		/// sets it.
		/// </summary>
		private byte[] Data;
		private readonly int ImageIndex;
		private int ImgWidth;
		private int ImgHeight;
		private int BitsPerComponent;
		private string ColorSpace;
		private string Filter;
		private string DecodeParms;
		private string SMaskDecodeParms;
		/// <summary>
		/// Color-key mask as array text, written under the Mask entry; null when there is no key
		/// color.
		/// </summary>
		private string MaskColors;
		/// <summary>
		/// Soft-mask bytes, only kept when transparency is allowed. When non-null, a second image
		/// object is written and referenced from the main one.
		/// </summary>
		private byte[] SMask;
		private byte[] OneBitMask;
		/// <summary>
		/// Packed color with red in the low byte, green in the next and blue in the third; -1 means
		/// none.
		/// </summary>
		private readonly long TransparentColor;
		/// <summary>
		/// Both ids stay 0 until SkipWhitespace takes them from XRef, so TestQuartz640 must run
		/// after it.
		/// </summary>
		private int ImageObjId;
		private int SMaskObjId;

		public ESConsts(TUIImage aImage, int aImageIndex, Stream aImageData, long aTransparentColor, bool aForceJpeg, bool aAllowTransparency, TUIRectangle aImageRect)
		{
			ImageIndex = aImageIndex;
			MaskColors = null;
			SMask = null;
			TransparentColor = aTransparentColor;

			// A stream that passes the PNG test is read as it is, without being decoded into an
			// image and saved again.
			if (aImageData != null && TPdfPng.GetTestCase(aImageData))
			{
				aImageData.Position = 0;
				LoadPng(aImageData, aAllowTransparency);
				return;
			}

			TUIImage img = aImage;
			try
			{
				// When only bytes are given, a temporary image is decoded from them. The finally
				// block disposes that image but never the caller's.
				if (aImage == null && aImageData != null) { aImageData.Position = 0; img = TUIImage.FromStream(aImageData); }
				// JPEG output is used when forced or when the source already is JPEG; every other
				// format is saved as PNG and read by LoadPng.
				if(aForceJpeg || img.RawFormat == TXlsImgType.Jpeg)
				{
					LoadJpeg(img, aImageData, aImageRect);
				}
				else
				{
					ConvertToPng(img, aAllowTransparency, aImageRect);
				}
			}
			finally
			{
				if (img != null && img != aImage) img.Dispose();
			}
		}

		private void ConvertToPng(TUIImage aImage, bool aAllowTransparency, TUIRectangle aImageRect)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				SaveImage(aImage, aImageRect, ms, TXlsImgType.Png);
				ms.Position = 0;
				LoadPng(ms, aAllowTransparency);
			}
		}

		/// <summary>
		/// Metafiles are rasterized at aImageRect first and the resulting bitmap is saved instead.
		/// </summary>
		private static void SaveImage(TUIImage aImage, TUIRectangle aImageRect, MemoryStream aOutStream, TXlsImgType aFormat)
		{
			if (aImage.IsMetafile)
			{
				using (TUIImage AsBitmap = aImage.RasterMetafile(aImageRect))
				{AsBitmap.Save(aOutStream, aFormat);}
			}
			else
			{aImage.Save(aOutStream, aFormat);}
		}

		private void LoadJpeg(TUIImage aImage, Stream aImageData, TUIRectangle aImageRect)
		{
			// Original bytes are reused only when they come from a MemoryStream and the image is a
			// JPEG. Otherwise Data stays null and the image is re-encoded below.
			if (aImageData is MemoryStream memStream && aImage.RawFormat == TXlsImgType.Jpeg) Data = memStream.ToArray();
			else Data = null;
			ImgWidth = (int)aImage.Width;
			ImgHeight = (int)aImage.Height;
			BitsPerComponent = 8;
			DecodeParms = null;
			SMaskDecodeParms = null;

			if (aImage.Is8bitGrayscale) ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
			else
			{ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);}

			Filter = TPdfTokens.GetString(TPdfToken.DCTDecodeName);

			if (Data == null)
			{
				using (MemoryStream ms = new MemoryStream())
				{
					SaveImage(aImage, aImageRect, ms, TXlsImgType.Jpeg);
					Data = ms.ToArray();
				}
			}

			// Each channel gets a range of 15 either side, clamped to 0..255. For 0x00FF8010:
			// r=16, g=128, b=255, giving [1 31 113 143 240 255].
			if (TransparentColor != -1)
			{
				int r = (int)(TransparentColor & 0xFF);
				int g = (int)((TransparentColor >> 8) & 0xFF);
				int b = (int)((TransparentColor >> 16) & 0xFF);
				MaskColors = TPdfTokens.GetString(TPdfToken.OpenArray) +
					String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}",
						Math.Max(r - 15, 0), Math.Min(r + 15, 255),
						Math.Max(g - 15, 0), Math.Min(g + 15, 255),
						Math.Max(b - 15, 0), Math.Min(b + 15, 255)) +
					TPdfTokens.GetString(TPdfToken.CloseArray);
			}
		}

		private void LoadPng(Stream aPngStream, bool aAllowTransparency)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				// TPdfPng.FindOneByIdAs fills info and writes the pixel data into ms, whose bytes
				// become Data.
				HumanGender info = new HumanGender(ms);
				TPdfPng.FindOneByIdAs(aPngStream, info);
				Data = ms.ToArray();

				ImgWidth = (int)info.ItemField;
				ImgHeight = (int)info.FamANDAssem;
				BitsPerComponent = info.RedoStack;

				if (BitsPerComponent == 16) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

				int components = 1;
				// The cases follow the PNG color types: 0 gray, 2 RGB, 3 palette, 4 gray with
				// alpha, 6 RGB with alpha; any other type throws. components counts color samples
				// per pixel, without alpha, for DecodeParms.
				switch (info.ContextFactory)
				{
					case 0:
						ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
						// Two key bytes are read big-endian as one gray value and masked as the
						// range [v v]; bytes 0x01 0x02 give [258 258].
						if (info.ItemsKey != null && info.ItemsKey.Length >= 2)
						{
							MaskColors =
								TPdfTokens.GetString(TPdfToken.OpenArray) +
								String.Format(CultureInfo.InvariantCulture, "{0} {0}", (info.ItemsKey[0] << 8) + info.ItemsKey[1]) +
								TPdfTokens.GetString(TPdfToken.CloseArray);
						}
						break;
					case 2:
						ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
						components = 3;
						// Six bytes give one big-endian value per channel, each used as both ends
						// of its range.
						if (info.ItemsKey != null && info.ItemsKey.Length >= 6)
						{
							MaskColors =
								TPdfTokens.GetString(TPdfToken.OpenArray) +
								String.Format(CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}",
									(info.ItemsKey[0] << 8) + info.ItemsKey[1],
									(info.ItemsKey[2] << 8) + info.ItemsKey[3],
									(info.ItemsKey[4] << 8) + info.ItemsKey[5]) +
								TPdfTokens.GetString(TPdfToken.CloseArray);
						}
						break;
					case 3:
						ColorSpace = GetIndexedColorSpace(info.Initialize);
						// TPdfPng.TestKeepTemp builds mask bytes from Data, ItemsKey and the bit
						// depth. They are stored in HexChars, which becomes the soft mask below.
						if (info.ItemsKey != null && info.ItemsKey.Length != 0)
						{
							info.HexChars = TPdfPng.TestKeepTemp(Data, ImgWidth, ImgHeight, info.ItemsKey, BitsPerComponent);
						}
						break;
					case 4:
						ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
						break;
					case 6:
						ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
						components = 3;
						break;

					default: PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage); break;
				}

				// OneBitMask is kept even with transparency off, but it is only written when SMask
				// is non-null.
				if (aAllowTransparency) SMask = info.HexChars;

				OneBitMask = info.FoldDataRaw;

				if(info.STXBUFFER != 0) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

				Filter = TPdfTokens.GetString(TPdfToken.FlateDecodeName);
				// Both parameter sets describe the row layout of the Flate data: predictor 15, the
				// color count, the bit depth and ImgWidth columns. The mask set always uses one
				// 8-bit channel.
				DecodeParms =
					TPdfTokens.GetString(TPdfToken.StartDictionary) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", components) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", BitsPerComponent) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", ImgWidth) +
					TPdfTokens.GetString(TPdfToken.EndDictionary);

				SMaskDecodeParms =
					TPdfTokens.GetString(TPdfToken.StartDictionary) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", 1) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", 8) +
					String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", ImgWidth) +
					TPdfTokens.GetString(TPdfToken.EndDictionary);

			}
		}

		/// <summary>
		/// Builds an Indexed array over DeviceRGB with the highest index and the palette as hex
		/// text. A 768-byte palette gives highest index 255, and bytes 0x0A 0xFF become
		/// &lt;0AFF&gt;.
		/// </summary>
		private static string GetIndexedColorSpace(byte[] aPalette)
		{
			string s =
				TPdfTokens.GetString(TPdfToken.OpenArray) +
				TPdfTokens.GetString(TPdfToken.IndexedName) + " " +
				TPdfTokens.GetString(TPdfToken.DeviceRGBName) + " " +
				String.Format(CultureInfo.InvariantCulture, "{0}", (aPalette.Length / 3) - 1) + " ";

			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < aPalette.Length; i++)
			{
				sb.Append(String.Format(CultureInfo.InvariantCulture, "{0:X2}", aPalette[i]));
			}

			return s + "<" + sb + ">" + TPdfTokens.GetString(TPdfToken.CloseArray);
		}

		/// <summary>
		/// Writes ImgPrefix plus ImageIndex, then the image object id, allocating it on the first
		/// call and reusing it later. The mask id is allocated here too, so both ids exist before
		/// TestQuartz640 runs.
		/// </summary>
		public void SkipWhitespace(RefundStatus DataStream, TokenRegistry XRef)
		{
			MisfireJob.EscapesQuotes(DataStream, TPdfTokens.GetString(TPdfToken.ImgPrefix) + ImageIndex.ToString(CultureInfo.InvariantCulture) + " ");

			if (ImageObjId <= 0) ImageObjId = XRef.BindWhere();
			ListItemData.Require(DataStream, ImageObjId);

			if (SMask != null)
			{
				if (SMaskObjId <= 0) SMaskObjId = XRef.BindWhere();
			}
		}


		/// <summary>
		/// The name written here must match the one SkipWhitespace put in the resources.
		/// </summary>
		public void GetPayLoad(RefundStatus DataStream)
		{
			MisfireJob.AddJobListener(DataStream, TPdfTokens.GetString(TPdfToken.ImgPrefix) + ImageIndex.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.CommandDo));
		}

		/// <summary>
		/// Writes the image object and, only when SMask is set, the mask object, under the ids
		/// taken in SkipWhitespace.
		/// </summary>
		public void TestQuartz640(RefundStatus DataStream, TokenRegistry XRef)
		{
			WriteImageObject(DataStream, XRef, false, ImageObjId);
			if (SMask != null)
			{
				WriteImageObject(DataStream, XRef, true, SMaskObjId);
			}
		}

		/// <summary>
		/// Both objects share Type, Subtype, size and Filter. The main object adds bit depth, mask
		/// entries, Length, ColorSpace and decode parameters. The mask object is either a one-bit
		/// image mask or an 8-bit DeviceGray image. The body written is Data for the main object,
		/// otherwise OneBitMask if set, otherwise SMask.
		/// </summary>
		private void WriteImageObject(RefundStatus DataStream, TokenRegistry XRef, bool IsSMask, int ObjId)
		{
			ListItemData.ParseTo(XRef, DataStream, ObjId);
			BrowserFixture.ResumeTriggers(DataStream);
			BrowserFixture.DeleteCore(DataStream, TPdfToken.TypeName, TPdfToken.XObjectName);
			BrowserFixture.DeleteCore(DataStream, TPdfToken.SubtypeName, TPdfToken.ImageName);
			BrowserFixture.ClearBit(DataStream, TPdfToken.WidthName, ImgWidth);
			BrowserFixture.ClearBit(DataStream, TPdfToken.HeightName, ImgHeight);

			if (IsSMask == false)
			{
				BrowserFixture.ClearBit(DataStream, TPdfToken.BitsPerComponentName, BitsPerComponent);

				if (SMask != null)
				{
					// Points at the mask object by SMaskObjId, under the entry MaskToken picks.
					BrowserFixture.Grouping4(DataStream, MaskToken, ListItemData.NestedArray(SMaskObjId));
				}
				if (MaskColors != null) BrowserFixture.Grouping4(DataStream, TPdfToken.MaskName, MaskColors);

				BrowserFixture.ClearBit(DataStream, TPdfToken.LengthName, Data.Length);
				BrowserFixture.Grouping4(DataStream, TPdfToken.ColorSpaceName, ColorSpace);

				if (DecodeParms != null) BrowserFixture.Grouping4(DataStream, TPdfToken.DecodeParmsName, DecodeParms);
			}
			else
			{
				if (OneBitMask != null && MaskColors == null) { WriteOneBitMask(DataStream); }
				else
				{
					BrowserFixture.ClearBit(DataStream, TPdfToken.BitsPerComponentName, 8);
					BrowserFixture.ClearBit(DataStream, TPdfToken.LengthName, SMask.Length);
					BrowserFixture.DeleteCore(DataStream, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);

					if (SMaskDecodeParms != null) BrowserFixture.Grouping4(DataStream, TPdfToken.DecodeParmsName, SMaskDecodeParms);
				}
			}

			BrowserFixture.Grouping4(DataStream, TPdfToken.FilterName, Filter);

			BrowserFixture.ApplyDefaults(DataStream);
			DocumentScript.GetURL(DataStream);

			if (IsSMask == false) DataStream.WordBoundary5(Data);

			else if (OneBitMask != null) DataStream.WordBoundary5(OneBitMask);

			else DataStream.WordBoundary5(SMask);

			DocumentScript.TestQuartz558(DataStream);
			ListItemData.GetNextBatch(DataStream);
		}
		
		/// <summary>
		/// A one-bit mask is referenced under Mask, a soft mask under SMask.
		/// </summary>
		private TPdfToken MaskToken
		{
			get
			{
				if (OneBitMask != null) return TPdfToken.MaskName;
				return TPdfToken.SMaskName;
			}
		}

		private void WriteOneBitMask(RefundStatus DataStream)
		{
			BrowserFixture.ClearBit(DataStream, TPdfToken.BitsPerComponentName, 1);
			BrowserFixture.ClearBit(DataStream, TPdfToken.LengthName, OneBitMask.Length);
			BrowserFixture.DeleteCore(DataStream, TPdfToken.ImageMaskName, TPdfToken.TrueText);
		}
		#region IComparable Members

		/// <summary>
		/// Orders by Data length, then Data bytes, ColorSpace, TransparentColor and finally SMask,
		/// where a missing mask sorts first. A non-ESConsts argument sorts before this instance.
		/// </summary>
		public int CompareTo(object obj)
		{
			ESConsts i2 = obj as ESConsts;

			if (i2 == null) return 1;

			int compare = Data.Length.CompareTo(i2.Data.Length);
			if (compare != 0) return compare;

			for (int i = 0; i < Data.Length; i++)
			{
				int compare2 = Data[i].CompareTo(i2.Data[i]);
				if (compare2 != 0) return compare2;
			}

			compare = String.CompareOrdinal(ColorSpace, i2.ColorSpace);
			if (compare != 0) return compare;

			int cm = TransparentColor.CompareTo(i2.TransparentColor);
			if (cm != 0) return cm;

			if (SMask == null) { if (i2.SMask != null) return -1; else return 0; }
			if (i2.SMask == null) return 1;
			compare = SMask.Length.CompareTo(i2.SMask.Length);
			if (compare != 0) return compare;
			for (int i = 0; i < SMask.Length; i++)
			{
				int compare2 = SMask[i].CompareTo(i2.SMask[i]);
				if (compare2 != 0) return compare2;
			}

			return 0;
		}

		#endregion

	}
}
