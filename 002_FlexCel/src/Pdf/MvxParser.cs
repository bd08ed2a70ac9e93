/*
 * Turns an image into the data and dictionary entries of a PDF image XObject, plus an optional
 * mask XObject. The constructor picks a path: a stream that TPdfPng recognises goes straight to
 * the stream-based PngParser, JPEG sources or a JPEG request go to JpegParser, and anything else
 * is saved as PNG and parsed the same way. AddParameter writes the resource entry and assigns
 * object ids, which AssertRunning later uses to write the image and mask objects, so AddParameter
 * has to run first. CompareTo lets images with identical content be matched.
 */
using System;
using System.Text;
using System.Globalization;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Pdf
	{
	internal class MvxParser: IComparable
		{
		/// <summary>
		/// Encoded bytes written as the image stream body: JPEG data, or the PNG data collected by
		/// TPdfPng.
		/// </summary>
		private byte[] FData;

		/// <summary>
		/// Number placed after the image prefix to form the resource name.
		/// </summary>
		private int FImageId;

		private int Width;
		private int Height;
		private int bpc;
		private string Colorspace;
		private string Filter;
		private string DecodeParms;
		private string DecodeParmsAlpha;
		/// <summary>
		/// Colour-key range array, set from the JPEG mask colour or from a gray or RGB PNG
		/// transparency entry.
		/// </summary>
		private string ColorKeyMask;
		/// <summary>
		/// Data for the separate mask object; kept only when allowDuplicates is true.
		/// </summary>
		private byte[] FMask;
		private byte[] tRNSChunk;
		/// <summary>
		/// Colour to treat as transparent in JPEGs, packed with red in the low byte; -1 means none.
		/// </summary>
		private long FMask1Color;
		/// <summary>
		/// These ids stay 0 until AddParameter assigns them.
		/// </summary>
		private int FImageObjId;
		private int FMaskId;

		public MvxParser(TUIImage img, int aImageID, Stream png, long mask1Color, bool useJpeg, bool allowDuplicates, TUIRectangle sourceArea)
			{
			FImageId = aImageID;

			ColorKeyMask = null;
			FMask = null;
			FMask1Color = mask1Color;

			// PNG streams are parsed directly, without loading the image.
			if (png != null && TPdfPng.TestInt32RefId(png))
				{
				png.Position = 0;
				PngParser(png, allowDuplicates);
				return;
				}


			// Rewinds after the format test so the image can be read from the start.
			if (png != null) png.Position = 0;

			// An image is loaded from the stream only when none was passed in, and is disposed at
			// the end; otherwise the given image is used.
			using(TUIImage lImg = img == null && png != null? TUIImage.FromStream(png) : null)
				{
				if (useJpeg || (lImg ?? img).RawFormat == TXlsImgType.Jpeg)							 
					JpegParser(lImg ?? img, png, sourceArea);
				else
				PngParser(lImg ?? img, allowDuplicates, sourceArea);
				}
			}


		/// <summary>
		/// Re-encodes the image as PNG (rasterising metafiles within crop) and parses the result.
		/// </summary>
		private void PngParser(TUIImage img, bool allowDuplicates, TUIRectangle crop)
			{
			using (System.IO.MemoryStream png = new System.IO.MemoryStream())
				{
				Save(img, crop, png, TXlsImgType.Png);
				png.Position = 0;
			PngParser(png, allowDuplicates); 
				}
			}

		public void AddParameter(ValueMapping ms, MetroImage pw)
			{
			DataElement.MergeStatus(ms, AfterPipeline.DeleteObject(TPdfToken.ImgPrefix) + FImageId.ToString(CultureInfo.InvariantCulture) + " ");
			// An id is taken from pw only on the first call, so writing the resource again keeps
			// the same object.
			if (FImageObjId <=0) FImageObjId = pw.GetAccessors();
			QueryCommand.Logical3(ms, FImageObjId);

			// A mask id is reserved only when mask data exists.
			if (FMask != null && FMaskId <= 0) FMaskId = pw.GetAccessors();
			}

		private static void Save(TUIImage img, TUIRectangle crop, MemoryStream png, TXlsImgType format)
			{
			// Metafiles are rasterised over the crop area first; other images are saved whole,
			// ignoring crop.
			if (img.IsMetafile)
				{
				using (TUIImage bmp = img.RasterMetafile(crop))
					bmp.Save(png, format);
				}
			else
				{
			img.Save(png, format);
				}
	}

		/// <summary>
		/// The source bytes are reused only when they come in a MemoryStream holding a JPEG; otherwise the image
		/// is saved again as JPEG.
		/// </summary>
		private void JpegParser(TUIImage img, Stream imgData, TUIRectangle crop)
			{
			MemoryStream jpegStream = imgData as MemoryStream;
			if (jpegStream != null && img.RawFormat == TXlsImgType.Jpeg) FData = jpegStream.ToArray(); else FData = null;

			// JPEG data is written with 8 bits per component and no decode parameters; gray is
			// used only for 8-bit grayscale images.
			bpc = 8;
			DecodeParms = null;
			DecodeParmsAlpha = null;

			if (img.Is8bitGrayscale)
				Colorspace = AfterPipeline.DeleteObject(TPdfToken.DeviceGrayName);
			else
				Colorspace = AfterPipeline.DeleteObject(TPdfToken.DeviceRGBName);

			Filter = AfterPipeline.DeleteObject(TPdfToken.DCTDecodeName);
			Width = (int)img.Width;
			Height = (int)img.Height;

			if (FData == null)
				{
				using (MemoryStream jpg = new MemoryStream())
					{
					Save(img, crop, jpg, TXlsImgType.Jpeg);
					FData = jpg.ToArray();
					}
				}

			// Builds a colour-key range of ±15 around each channel, clamped to 0..255. For
			// example, red 10 gives 0 25 and red 250 gives 235 255.
			if (FMask1Color != -1)
				{
				int r = (int)(FMask1Color & 0xFF);
				int g = (int)((FMask1Color >> 8) & 0xFF);
				int b = (int)((FMask1Color >> 16) & 0xFF);
				ColorKeyMask = AfterPipeline.DeleteObject(TPdfToken.OpenArray) + String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}",
					Math.Max(r - 15, 0), Math.Min(r + 15, 255), Math.Max(g - 15, 0), Math.Min(g + 15, 255), Math.Max(b - 15, 0), Math.Min(b + 15, 255)) + AfterPipeline.DeleteObject(TPdfToken.CloseArray);
				}
			}

		private void PngParser(Stream Stm, bool allowDuplicates)
			{
			using (System.IO.MemoryStream cacheStream = new System.IO.MemoryStream())
				{
				// TPdfPng decodes the PNG into cacheStream and reports size, bit depth, colour
				// type, palette and transparency through ppng.
				BlackVal ppng = new BlackVal(cacheStream);
				TPdfPng.WriteObjectId(Stm, ppng);

				FData = cacheStream.ToArray();
				Width = (int)ppng.NextQueueNum;
				Height = (int)ppng.CONTINUE;
				bpc = ppng.EventsRateName;

				// 16-bit PNGs are rejected.
				if (bpc == 16) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

				int ncomps = 1;
				switch (ppng.KeyField)
					{
					case 0: //Gray
							Colorspace = AfterPipeline.DeleteObject(TPdfToken.DeviceGrayName);
							// The gray tRNS entry is a big-endian 16-bit value used as both ends
							// of the key range; e.g. bytes 0 and 128 give [128 128].
							if (ppng.ResolveResults != null && ppng.ResolveResults.Length >=2)
							ColorKeyMask = AfterPipeline.DeleteObject(TPdfToken.OpenArray) + String.Format(CultureInfo.InvariantCulture, "{0} {0}", (ppng.ResolveResults[0]<<8) + ppng.ResolveResults[1]) + AfterPipeline.DeleteObject(TPdfToken.CloseArray);
							break;

					case 2:	//RGB
							Colorspace = AfterPipeline.DeleteObject(TPdfToken.DeviceRGBName);
							ncomps = 3;
							// Same rule per channel: three big-endian 16-bit values, each repeated
							// as the low and high bound.
							if (ppng.ResolveResults != null && ppng.ResolveResults.Length >=6)
							ColorKeyMask = AfterPipeline.DeleteObject(TPdfToken.OpenArray) + String.Format(CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}", (ppng.ResolveResults[0]<<8) + ppng.ResolveResults[1], (ppng.ResolveResults[2]<<8) + ppng.ResolveResults[3], (ppng.ResolveResults[4]<<8) + ppng.ResolveResults[5]) + AfterPipeline.DeleteObject(TPdfToken.CloseArray);
							break;

					case 3: //Indexed
							// Indexed images get an inline palette, and their transparency entries
							// are turned into mask data by ReadBackward.
							Colorspace = GetPngIndex(ppng.StatusUtil);
							if (ppng.ResolveResults != null && ppng.ResolveResults.Length > 0)
							ppng.AbnormalExit = TPdfPng.ReadBackward(FData, Width, Height, ppng.ResolveResults, bpc);
							break;

					case 4:	//Gray alpha.
							Colorspace = AfterPipeline.DeleteObject(TPdfToken.DeviceGrayName);
							break;

					case 6:	//RGBA
							Colorspace = AfterPipeline.DeleteObject(TPdfToken.DeviceRGBName);
							ncomps = 3;
							break;

					default:
						// Any other colour type is rejected.
						PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
						break;
					}

				if (allowDuplicates) FMask =  ppng.AbnormalExit;

				tRNSChunk = ppng.GetModules;
				// A non-zero FieldMarshal from the parser also rejects the image.
				if (ppng.FieldMarshal!= 0) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

				Filter = AfterPipeline.DeleteObject(TPdfToken.FlateDecodeName);
				// Predictor 15 tells the reader to undo PNG row filtering; Colors,
				// BitsPerComponent and Columns must match the data in FData.
				DecodeParms = AfterPipeline.DeleteObject(TPdfToken.StartDictionary) + String.Format(CultureInfo.InvariantCulture, AfterPipeline.DeleteObject(TPdfToken.PredictorName) + " {0} ", 15) +
							 String.Format(CultureInfo.InvariantCulture, AfterPipeline.DeleteObject(TPdfToken.ColorsName) + " {0} ", ncomps) +
							 String.Format(CultureInfo.InvariantCulture, AfterPipeline.DeleteObject(TPdfToken.BitsPerComponentName) + " {0} ", bpc) +
							 String.Format(CultureInfo.InvariantCulture, AfterPipeline.DeleteObject(TPdfToken.ColumnsName) + " {0} ", Width) + AfterPipeline.DeleteObject(TPdfToken.EndDictionary);

				// The alpha mask is a single 8-bit channel of the same width.
				DecodeParmsAlpha = AfterPipeline.DeleteObject(TPdfToken.StartDictionary) + String.Format(CultureInfo.InvariantCulture, AfterPipeline.DeleteObject(TPdfToken.PredictorName) + " {0} ", 15) +
							 String.Format(CultureInfo.InvariantCulture, AfterPipeline.DeleteObject(TPdfToken.ColorsName) + " {0} ", 1) +
							 String.Format(CultureInfo.InvariantCulture, AfterPipeline.DeleteObject(TPdfToken.BitsPerComponentName) + " {0} ", 8) +
							 String.Format(CultureInfo.InvariantCulture, AfterPipeline.DeleteObject(TPdfToken.ColumnsName) + " {0} ", Width) + AfterPipeline.DeleteObject(TPdfToken.EndDictionary);
				}
			}

		/// <summary>
		/// Builds an Indexed colour space over RGB whose high value is entries - 1 (a 768-byte
		/// palette gives 255), with the palette inlined as hex.
		/// </summary>
		private static string GetPngIndex(byte[] pal)
			{
			string lookUp = AfterPipeline.DeleteObject(TPdfToken.OpenArray) + AfterPipeline.DeleteObject(TPdfToken.IndexedName) + " " +
							AfterPipeline.DeleteObject(TPdfToken.DeviceRGBName) + " " +
							String.Format(CultureInfo.InvariantCulture, "{0}", (pal.Length / 3) - 1) + " ";
			StringBuilder sb = new StringBuilder();

			for (int i = 0; i<pal.Length; i++)
				sb.Append(String.Format(CultureInfo.InvariantCulture, "{0:X2}", pal[i]));

			return lookUp + "<" + sb.ToString() + ">" + AfterPipeline.DeleteObject(TPdfToken.CloseArray);
			}

		public void ArrayByte(ValueMapping Rv)
			{
			// Emits the paint operator for this image's resource name.
			DataElement.IsRunningOnMac(Rv, AfterPipeline.DeleteObject(TPdfToken.ImgPrefix) + FImageId.ToString(CultureInfo.InvariantCulture) + " " + AfterPipeline.DeleteObject(TPdfToken.CommandDo));
			}

		public void AssertRunning(ValueMapping ms, MetroImage pw)
			{
			// Writes the image object and then, only when mask data exists, the mask object, each
			// under the id set by AddParameter.
			WriteImageObject(ms, pw, false, FImageObjId);
			if (FMask != null) WriteImageObject(ms, pw, true, FMaskId);
			}

		/// <summary>
		/// Writes one object dictionary plus its stream. The main image links its mask through
		/// FMaskId and carries colour space, bit depth and decode parameters. The mask object is a
		/// 1-bit image mask built from tRNSChunk when there is no colour key, and an 8-bit gray
		/// soft mask otherwise.
		/// </summary>
		private void WriteImageObject(ValueMapping DataStream, MetroImage xRef, bool isMask, int objId)
			{
			QueryCommand.GetString(xRef, DataStream, objId);
			SetValueReport.Display(DataStream);
			SetValueReport.KeepTemp(DataStream, TPdfToken.TypeName, TPdfToken.XObjectName);
			SetValueReport.KeepTemp(DataStream, TPdfToken.SubtypeName, TPdfToken.ImageName);
			SetValueReport.GetSpanStack(DataStream, TPdfToken.WidthName, Width);
			SetValueReport.GetSpanStack(DataStream, TPdfToken.HeightName, Height);
			if (!isMask)
				{
				SetValueReport.GetSpanStack(DataStream, TPdfToken.BitsPerComponentName, bpc);
				if (FMask!=null) SetValueReport.HasDefinition(DataStream, MaskTokenName, QueryCommand.Intercept(FMaskId));
				if (ColorKeyMask != null) SetValueReport.HasDefinition(DataStream, TPdfToken.MaskName, ColorKeyMask);
				SetValueReport.GetSpanStack(DataStream, TPdfToken.LengthName, FData.Length);
				SetValueReport.HasDefinition(DataStream, TPdfToken.ColorSpaceName, Colorspace);
				if (DecodeParms!= null) SetValueReport.HasDefinition(DataStream, TPdfToken.DecodeParmsName, DecodeParms);
				}
			else if (tRNSChunk != null && ColorKeyMask == null)
				{
				WriteImageMaskProperties(DataStream);
				}
			else
				{
				SetValueReport.GetSpanStack(DataStream, TPdfToken.BitsPerComponentName, 8);
				SetValueReport.GetSpanStack(DataStream, TPdfToken.LengthName, FMask.Length);
				SetValueReport.KeepTemp(DataStream, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
				if (DecodeParmsAlpha != null) SetValueReport.HasDefinition(DataStream, TPdfToken.DecodeParmsName, DecodeParmsAlpha);
				}

			SetValueReport.HasDefinition(DataStream, TPdfToken.FilterName, Filter);

			SetValueReport.FromEvent(DataStream);
			ViewModel4.ReplyUpdated(DataStream);
			if (!isMask) DataStream.GetArrayRank(FData);
			else if (tRNSChunk != null) DataStream.GetArrayRank(tRNSChunk);
			else DataStream.GetArrayRank(FMask);
			ViewModel4.GetILProcessor(DataStream);
			QueryCommand.GetUsername(DataStream);
			}

		private TPdfToken MaskTokenName
			{
			get
				{
				// Mask names a hard mask when a tRNS chunk exists; otherwise SMask names a soft
				// mask.
				if (tRNSChunk != null) return TPdfToken.MaskName;
				return TPdfToken.SMaskName;
				}
			}

		private void WriteImageMaskProperties(ValueMapping DataStream)
			{
			SetValueReport.GetSpanStack(DataStream, TPdfToken.BitsPerComponentName, 1);
			SetValueReport.GetSpanStack(DataStream, TPdfToken.LengthName, tRNSChunk.Length);
			SetValueReport.KeepTemp(DataStream, TPdfToken.ImageMaskName, TPdfToken.TrueText);
			}


		/// <summary>
		/// Orders by data length, then bytes, then colour space, then mask colour, then mask. A missing mask sorts
		/// before a present one.
		/// </summary>
		public int CompareTo(object obj)
			{
			MvxParser pi = obj as MvxParser;
			// Null or an object of another type ranks this instance higher.
			if (pi == null) return 1;

			int Result;
			Result = FData.Length.CompareTo(pi.FData.Length);
			if (Result != 0) return Result;

			// The lengths are equal at this point, so indexing pi.FData stays in range.
			for (int i = 0; i < FData.Length; i++)
			{
				Result = FData[i].CompareTo(pi.FData[i]);
				if (Result != 0) return Result;
			}

			Result = String.CompareOrdinal(Colorspace, pi.Colorspace);
			if (Result != 0) return Result;

			Result = FMask1Color.CompareTo(pi.FMask1Color);
			if (Result != 0) return Result;

			else if (FMask == null)
			{
				if (pi.FMask != null) return -1;
				else return 0;
			}
			else if (pi.FMask == null) return 1;

			Result = FMask.Length.CompareTo(pi.FMask.Length);
			if (Result != 0) return Result;

			for (int i = 0; i < FMask.Length; i++)
			{
				Result = FMask[i].CompareTo(pi.FMask[i]);
				if (Result != 0) return Result;
			}

			return 0;
			}
		}
	}
