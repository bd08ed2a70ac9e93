/*
 * Builds the PDF objects for two kinds of content: a stitching function that lists its
 * sub-functions by object reference along with its Bounds and Encode arrays, and an image XObject.
 * An image is either decoded from a PNG stream, taken as JPEG, or re-encoded as PNG. Decoding
 * fills the pixel bytes, size, color space, filter, decode parameters and optional masks. Writing
 * then runs in order: ComputeHmac256 names the image in the resources and reserves object numbers,
 * SetRangeIL draws it, and SkipLast emits the image object and, when a soft mask exists, a second
 * mask object. Both classes order themselves by content through CompareTo.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
	#region Private Classes
	
	/// <summary>
	/// A stitching function, made from several other functions.
	/// </summary>
	internal class TPdfFunctions : ChainSearch
	{
		/// <summary>
		/// Sub-functions written as object references in the Functions array; their count and their
		/// order both take part in CompareTo.
		/// </summary>
		private ChainSearch[] FFunctions;

		/// <summary>
		/// Written as the Bounds and Encode entries, compared element-wise in CompareTo and fed
		/// into the hash.
		/// </summary>
		private double[] FBounds;
		private double[] FEncode;
		
		/// <summary>
		/// Passes 3 as the first base argument along with domain and range; the three arrays are
		/// stored by reference, not copied.
		/// </summary>
		internal TPdfFunctions(double[] domain, double[] range, ChainSearch[] functions, double[] bounds, double[] encode)
			:base(3, domain, range)
		{
			this.FFunctions = functions;

			this.FBounds = bounds;
			this.FEncode = encode;
		}

        /// <summary>
        /// Orders by the base comparison first, then by the number of sub-functions, each
        /// sub-function in turn, and finally the Bounds and Encode arrays through
        /// UnionEnitity.GetPointInLine; the first nonzero result decides, and 0 means every part
        /// matched.
        /// </summary>
        public override int CompareTo(object obj)
        {
            int Result = base.CompareTo(obj);
            if (Result != 0) return Result;

            // obj needs to be a TPdfFunctions once the base comparison returns 0, since x is
            // dereferenced directly below.
            TPdfFunctions x = obj as TPdfFunctions;

            Result = FFunctions.Length.CompareTo(x.FFunctions.Length);
            if (Result != 0) return Result;

            for (int i = 0; i < FFunctions.Length; i++)
            {
                Result = FFunctions[i].CompareTo(x.FFunctions[i]);
                if (Result != 0) return Result;
            }

            Result = UnionEnitity.GetPointInLine(FBounds, x.FBounds);
            if (Result != 0) return Result;

            Result = UnionEnitity.GetPointInLine(FEncode, x.FEncode);
            if (Result != 0) return Result;

            return Result;
        }

		/// <summary>
		/// Feeds the base fields, the sub-function count and the Bounds and Encode arrays into
		/// TableJoin.SetLifetime, whose result is the hash; the sub-functions themselves add only
		/// their count.
		/// </summary>
		public override int GetHashCode()
		{
			return TableJoin.SetLifetime(new int[] {RootVisualImpl, 
				ToStartup(StartMessage), ToStartup(Preserve), 
				FFunctions.Length, ToStartup(FBounds), ToStartup(FEncode)});
		}

		#region Protected
		/// <summary>
		/// Adds three dictionary entries: Functions as a bracketed list of references, then Bounds
		/// and Encode as formatted by BigInt.ShouldExecute.
		/// </summary>
		protected override void TypeDefField(LeafVFTPath pdfStream, ChunkedCons pagesObject, bool DeferStreamWriting)
		{
			TBaseComString.EnterIdle(pdfStream, TPdfToken.FunctionsName, TPdfTokens.GetString(TPdfToken.OpenArray) + GetListDescription(pdfStream, pagesObject) + TPdfTokens.GetString(TPdfToken.CloseArray));

			TBaseComString.EnterIdle(pdfStream, TPdfToken.BoundsName, BigInt.ShouldExecute(FBounds, true));
			TBaseComString.EnterIdle(pdfStream, TPdfToken.EncodeName, BigInt.ShouldExecute(FEncode, true));
		}

		/// <summary>
		/// For each sub-function, WithOptions(pagesObject) is called before its AssertVar is
		/// formatted as an object reference. Every reference is followed by a space, so two
		/// functions give "ref1 ref2 " with a trailing space before the closing bracket.
		/// </summary>
		private string GetListDescription(LeafVFTPath pdfStream, ChunkedCons pagesObject)
		{
			// Initial capacity assumes about 10 characters per reference; the builder grows past
			// that when needed.
			StringBuilder sb = new StringBuilder(FFunctions.Length * 10);
			foreach (ChainSearch item in FFunctions)
			{
				item.WithOptions(pagesObject);
				sb.Append(TPdfObjectCache.Unprotect(item.AssertVar));
				sb.Append(" ");
			}

			return sb.ToString();
		}
		#endregion

	}

	/// <summary>
	/// Holds the data of an image and writes it as an image XObject.
	/// </summary>
	internal class TPdfImageXObject: IComparable
	{
		/// <summary>
		/// Stream body of the main image: JPEG bytes when Filter is DCTDecode, or the PNG decoder's
		/// output read with FlateDecode.
		/// </summary>
		private byte[] ImageData;
		private int ImageNumber;
		private int ImageWidth;
		private int ImageHeight;
		private int BitsPerComponent;
		private string ColorSpace;
		private string Filter;
		private string DecodeParms;
		private string SMaskDecodeParms;
		/// <summary>
		/// Color-key range written as the Mask entry; stays null when no key applies.
		/// </summary>
		private string Mask;

		/// <summary>
		/// Mask bytes written as a second image object. Set only for PNG input with the halftone
		/// flag on; a non-null value makes ComputeHmac256 reserve a second number and SkipLast
		/// write a second object.
		/// </summary>
		private byte[] SMask;
		/// <summary>
		/// When non-null, the mask object is written as a 1-bit ImageMask instead of an 8-bit gray
		/// soft mask, provided Mask is null.
		/// </summary>
		private byte[] MonochromeMask;
		/// <summary>
		/// Packed color with red in the low byte, green in the next and blue in the third; -1 turns
		/// the JPEG color-key mask off.
		/// </summary>
		private long TransparentColor;
		/// <summary>
		/// Object numbers reserved on first use in ComputeHmac256; 0 or less means not yet
		/// reserved.
		/// </summary>
		private int ImageObjNum;
		private int SMaskObjNum;

		/// <summary>
		/// PNG streams are decoded directly. Anything else goes through a TUIImage, either the one
		/// given or one loaded from the stream. It is written as JPEG when asked or when already
		/// JPEG, and re-encoded as PNG otherwise.
		/// </summary>
		public TPdfImageXObject(TUIImage image, int imageNumber, Stream imageStream, long transparentColor, bool WriteImageAsJpeg, bool UseHalftoneImages, TUIRectangle scaledBitmapSize)
		{
			this.ImageNumber = imageNumber;
			Mask = null;

			SMask = null;

			this.TransparentColor = transparentColor;

			if (imageStream != null && TPdfPng.OutlineField(imageStream))
			{
				// Rewinds to the start so the decoder reads the whole file after the PNG check.
				imageStream.Position = 0;
				ReadPngContents(imageStream, UseHalftoneImages);
			}
			else
			{
				TUIImage Src = image;
				try
				{
					if (image == null && imageStream != null) { imageStream.Position = 0; Src = TUIImage.FromStream(imageStream); }
					if (WriteImageAsJpeg || Src.RawFormat == TXlsImgType.Jpeg)
						ReadJpegContents(Src, imageStream, scaledBitmapSize);
					else
						ReadPngContents(Src, UseHalftoneImages, scaledBitmapSize);
				}
				finally
				{
					// Disposes only an image loaded here from the stream; a caller-supplied image
					// is left to the caller.
					if (Src != null && Src != image) Src.Dispose();
				}
			}
		}

		/// <summary>
		/// Re-encodes the image as PNG into memory and rewinds it, so the stream overload decodes
		/// it from the first byte.
		/// </summary>
		private void ReadPngContents(TUIImage img, bool useHalftonePalette, TUIRectangle scaledBitmapSize)
		{
			using (MemoryStream FileStream = new MemoryStream())
			{
				SaveImage(img, scaledBitmapSize, FileStream, TXlsImgType.Png);
				FileStream.Position = 0;
				ReadPngContents(FileStream, useHalftonePalette);
			}
		}

		private static void SaveImage(TUIImage img, TUIRectangle scaledBitmapSize, MemoryStream FileStream, TXlsImgType xlsImgType)
		{
			// Metafiles are first rasterized at scaledBitmapSize, and the temporary raster is
			// disposed right after saving.
			if (img.IsMetafile)
			{
				using (TUIImage RealImg = img.RasterMetafile(scaledBitmapSize))
				{
					RealImg.Save(FileStream, xlsImgType);
				}
			}
			else
			{
				img.Save(FileStream, xlsImgType);
			}
		}

		private void ReadJpegContents(TUIImage img, Stream imageStream, TUIRectangle scaledBitmapSize)
		{
			// JPEG bytes are reused as-is only when the stream is a MemoryStream holding a JPEG;
			// otherwise the image is re-encoded below.
			MemoryStream ms = imageStream as MemoryStream;
			if (ms != null && img.RawFormat == TXlsImgType.Jpeg)
				ImageData = ms.ToArray();
			else
				ImageData = null;
			// JPEG output is written with 8 bits per component and with no decode parameters or
			// soft-mask parameters.
			BitsPerComponent = 8;
			DecodeParms = null;
			SMaskDecodeParms = null;

			if (img.Is8bitGrayscale)
				ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
			else
				ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);

			Filter = TPdfTokens.GetString(TPdfToken.DCTDecodeName);
			ImageWidth = (int)img.Width;
			ImageHeight = (int)img.Height;

			if (ImageData == null)
			{
				using (MemoryStream ms2 = new MemoryStream())
				{
					SaveImage(img, scaledBitmapSize, ms2, TXlsImgType.Jpeg);
					ImageData = ms2.ToArray();
				}
			}

			// Builds a color-key range of plus or minus 15 around each channel, clamped to 0..255.
			// For example, 0x00FF0A gives r=10, g=255, b=0, which yields the range list 0 25 240
			// 255 0 15.
			if (TransparentColor != -1)
			{
				int r = (int)(TransparentColor) & 0xFF;
				int g = (int)(TransparentColor >> 8) & 0xFF;
				int b = (int)(TransparentColor >> 16) & 0xFF;
				Mask = TPdfTokens.GetString(TPdfToken.OpenArray) + String.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}", Math.Max(r - 15, 0), Math.Min(r + 15, 0xFF), Math.Max(g - 15, 0), Math.Min(g + 15, 0xFF), Math.Max(b - 15, 0), Math.Min(b + 15, 0xFF)) + TPdfTokens.GetString(TPdfToken.CloseArray);
			}
		}

		/// <summary>
		/// Runs the PNG decoder, which writes the image bytes into ms and exposes the size, bit
		/// depth, palette and transparency bytes read afterwards. A 16-bit depth or a nonzero
		/// MethodLists value throws ErrInvalidPngImage.
		/// </summary>
		private void ReadPngContents(Stream FileStream, bool useHalftonePalette)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				TGlyphPosition Decoder = new TGlyphPosition(ms);
				TPdfPng.SetLeasedState(FileStream, Decoder);

				ImageData = ms.ToArray();
				ImageWidth = (int)Decoder.Modulo;
				ImageHeight = (int)Decoder.InXmlCloseTag;
				BitsPerComponent = Decoder.ResolveVisitor;
				if (BitsPerComponent == 16) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

				// Color components per pixel for DecodeParms; stays 1 for gray and indexed images.
				int Colors = 1;
				// Values 0 and 4 map to DeviceGray, 2 and 6 to DeviceRGB with 3 colors, and 3 to
				// an indexed palette; any other value throws.
				switch (Decoder.Time24Hour)
				{
					case 0:
						ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
						// A gray key needs two bytes read as one big-endian number: bytes 0x01
						// 0x02 give 258, written as the range 258 258.
						if (Decoder.Event3 != null && Decoder.Event3.Length >= 2)
							Mask = TPdfTokens.GetString(TPdfToken.OpenArray) + String.Format(CultureInfo.InvariantCulture, "{0} {0}", (Decoder.Event3[0] << 8) + Decoder.Event3[1]) + TPdfTokens.GetString(TPdfToken.CloseArray);
						break;

					case 2:
						ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
						Colors = 3;
	
						// An RGB key needs six bytes read as three big-endian pairs, and each
						// value is repeated as its own minimum and maximum.
						if (Decoder.Event3 != null && Decoder.Event3.Length >= 6)
							Mask = TPdfTokens.GetString(TPdfToken.OpenArray) + String.Format(CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}", (Decoder.Event3[0] << 8) + Decoder.Event3[1], (Decoder.Event3[2] << 8) + Decoder.Event3[3], (Decoder.Event3[4] << 8) + Decoder.Event3[5]) + TPdfTokens.GetString(TPdfToken.CloseArray);
						break;

					case 3:
						ColorSpace = GetIndexedColorSpace(Decoder.Rectangular);
						// When transparency bytes exist, the decoder's mask bytes are replaced by
						// TPdfPng.ConvertValue, computed from the pixel data, the size, those
						// bytes and the bit depth.
						if (Decoder.Event3 != null && Decoder.Event3.Length > 0)
							Decoder.LpRebootMsg = TPdfPng.ConvertValue(ImageData, ImageWidth, ImageHeight, Decoder.Event3, BitsPerComponent);
						break;
					case 4:
						ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
						break;
					case 6:
						ColorSpace = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
						Colors = 3;
						break;
					default:
						PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
						break;
				}
				// The decoder's mask bytes become SMask only when the halftone flag is set;
				// otherwise no mask object is written.
				if (useHalftonePalette)
					SMask = Decoder.LpRebootMsg;
				MonochromeMask = Decoder.Blogger;

				if (Decoder.MethodLists != 0) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

				// Data stays Flate-compressed, and Predictor 15 tells the reader that each row
				// carries a PNG filter byte. Colors, BitsPerComponent and Columns match the image,
				// while the soft-mask parameters use 1 color at 8 bits with the same width.
				Filter =  TPdfTokens.GetString(TPdfToken.FlateDecodeName);
				this.DecodeParms = TPdfTokens.GetString(TPdfToken.StartDictionary) + String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15) + String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", Colors)  + String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", BitsPerComponent) + String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", ImageWidth) + TPdfTokens.GetString(TPdfToken.EndDictionary);
				this.SMaskDecodeParms = TPdfTokens.GetString(TPdfToken.StartDictionary) + String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15) + String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", 1)  + String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", 8) + String.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", ImageWidth) + TPdfTokens.GetString(TPdfToken.EndDictionary);
			}
		}

		/// <summary>
		/// Builds an Indexed DeviceRGB color space whose high index is the palette length / 3 - 1
		/// and whose lookup is the palette in hex. A 48-byte palette gives 15 and a 96-digit hex
		/// string.
		/// </summary>
		private static string GetIndexedColorSpace(byte[] palette)
		{
			string Result = TPdfTokens.GetString(TPdfToken.OpenArray) + TPdfTokens.GetString(TPdfToken.IndexedName) + " " + TPdfTokens.GetString(TPdfToken.DeviceRGBName) + " " + String.Format(CultureInfo.InvariantCulture, "{0}", palette.Length / 3 - 1) + " ";

			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < palette.Length; i++)
				sb.Append(String.Format(CultureInfo.InvariantCulture, "{0:X2}", palette[i]));

			return  Result + "<" + sb.ToString() + ">" + TPdfTokens.GetString(TPdfToken.CloseArray);
		}
		#region IComparable Members

        /// <summary>
        /// Used to spot duplicate images: data length, bytes, color space, transparent color, then soft mask; a
        /// null soft mask sorts before a non-null one.
        /// </summary>
        public int CompareTo(object obj)
        {
            // A null or foreign object sorts before this image.
            TPdfImageXObject x = obj as TPdfImageXObject;
            if (x == null) return 1;

            int Result = ImageData.Length.CompareTo(x.ImageData.Length);
            if (Result != 0) return Result;

            for (int i = 0; i < ImageData.Length; i++)
            {
                Result = ImageData[i].CompareTo(x.ImageData[i]);
                if (Result != 0) return Result;
            }

            Result = String.CompareOrdinal(ColorSpace, x.ColorSpace);
            if (Result != 0) return Result;

            Result = TransparentColor.CompareTo(x.TransparentColor);
            if (Result != 0) return Result;

            if (SMask == null)
            {
                if (x.SMask == null) return 0;
                return -1;
            }
            else
            {
                if (x.SMask == null) return 1;
                Result = SMask.Length.CompareTo(x.SMask.Length);
                if (Result != 0) return Result;

                for (int i = 0; i < SMask.Length; i++)
                {
                    Result = SMask[i].CompareTo(x.SMask[i]);
                    if (Result != 0) return Result;
                }
                return 0;
            }
        }
        #endregion
		
		#region Write to File
		/// <summary>
		/// Writes the image name and a reference to its object.
		/// </summary>
		/// <param name="pdfStream">Stream to write the PDF object.</param>
		/// <param name="pagesObject">Pages object</param>
		public void ComputeHmac256(LeafVFTPath pdfStream, ChunkedCons pagesObject)
		{
			// Writes the resource name (prefix plus ImageNumber) and a reference to the object.
			// The first call reserves ImageObjNum and, when a soft mask exists, SMaskObjNum, and
			// later calls reuse them. SkipLast writes under these numbers without reserving any,
			// so this call needs to come first.
			ImportExpr.AddAssemblies(pdfStream, TPdfTokens.GetString(TPdfToken.ImgPrefix) + ImageNumber.ToString(CultureInfo.InvariantCulture) + " ");
			if (ImageObjNum <= 0) ImageObjNum = pagesObject.GetNestedType();
			TPdfObjectCache.PutBlockAsync(pdfStream, ImageObjNum);

			if (SMask != null)
			{
				if (SMaskObjNum <= 0) SMaskObjNum = pagesObject.GetNestedType();
			}
		}

		/// <summary>
		/// Writes the command that draws the image.
		/// </summary>
		/// <param name="pdfStream">Stream to write the PDF object.</param>
		public void SetRangeIL(LeafVFTPath pdfStream)
		{
			// Uses the same prefix plus ImageNumber as the resource name written by
			// ComputeHmac256, followed by the Do command.
			ImportExpr.AnimateShow(pdfStream, TPdfTokens.GetString(TPdfToken.ImgPrefix) + ImageNumber.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.CommandDo));
		}


		/// <summary>
		/// Writes the XObject associated with the image.
		/// </summary>
		/// <param name="pdfStream">Stream to write the PDF object.</param>
		/// <param name="pagesObject">Pages object</param>
		public void SkipLast(LeafVFTPath pdfStream, ChunkedCons pagesObject)
		{
			// The image object is written first, then the mask object that its dictionary refers
			// to.
			SetItem(pdfStream, pagesObject, false, ImageObjNum);
			if (SMask != null)
			{
				SetItem(pdfStream, pagesObject, true, SMaskObjNum);
			}
		}

		/// <summary>
		/// Writes one image XObject: header, dictionary, stream body and object end. WriteSMask
		/// picks between the main-image entries and the mask entries. Type, Subtype, Width, Height
		/// and Filter are shared, so the mask object also carries the image's Filter.
		/// </summary>
		private void SetItem(LeafVFTPath pdfStream, ChunkedCons pagesObject, bool WriteSMask, int objNum)
		{
			TPdfObjectCache.SetHeader(pagesObject, pdfStream, objNum);

			//Dictionary Object
			TBaseComString.IsLower(pdfStream);
			
			//Dictionary Entries
			TBaseComString.CreateFrom(pdfStream, TPdfToken.TypeName, TPdfToken.XObjectName);
			TBaseComString.CreateFrom(pdfStream, TPdfToken.SubtypeName, TPdfToken.ImageName);
			TBaseComString.RunTest(pdfStream, TPdfToken.WidthName, ImageWidth); 
			TBaseComString.RunTest(pdfStream, TPdfToken.HeightName,  ImageHeight);

			if (!WriteSMask)
			{
				TBaseComString.RunTest(pdfStream, TPdfToken.BitsPerComponentName, BitsPerComponent);
				// The main image points to the mask object reserved in ComputeHmac256, under the
				// key chosen by SMaskEntryName.
				if (SMask != null)
					TBaseComString.EnterIdle(pdfStream, SMaskEntryName, TPdfObjectCache.Unprotect(SMaskObjNum));
				if (Mask != null)
					TBaseComString.EnterIdle(pdfStream, TPdfToken.MaskName, Mask);
				TBaseComString.RunTest(pdfStream, TPdfToken.LengthName, ImageData.Length);
				TBaseComString.EnterIdle(pdfStream, TPdfToken.ColorSpaceName, ColorSpace);
				if (DecodeParms != null)
					TBaseComString.EnterIdle(pdfStream, TPdfToken.DecodeParmsName, DecodeParms);

			}
			else
				if (MonochromeMask != null && Mask == null)
				{
					WriteAsMonochromeMask(pdfStream);
				}
				else
				{
					TBaseComString.RunTest(pdfStream, TPdfToken.BitsPerComponentName, 8);
					TBaseComString.RunTest(pdfStream, TPdfToken.LengthName, SMask.Length);
					TBaseComString.CreateFrom(pdfStream, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
					if (SMaskDecodeParms != null)
						TBaseComString.EnterIdle(pdfStream, TPdfToken.DecodeParmsName, SMaskDecodeParms);
				}

			TBaseComString.EnterIdle(pdfStream, TPdfToken.FilterName, Filter);

			TBaseComString.SendAll(pdfStream);

			//Stream
			SetupFixture.AssertName(pdfStream);
			// Picks the stream body by WriteSMask first, then by whether monochrome bytes exist.
			if (!WriteSMask)
				pdfStream.Benefits(ImageData);
			else if (MonochromeMask != null)
				pdfStream.Benefits(MonochromeMask);
			else
				pdfStream.Benefits(SMask);
			SetupFixture.GetEngine(pdfStream);

			TPdfObjectCache.TryStart(pdfStream);
		}

		/// <summary>
		/// A monochrome mask is referenced under Mask, and a gray soft mask under SMask.
		/// </summary>
		private TPdfToken SMaskEntryName
		{
			get
			{
				if (MonochromeMask != null) 
					return TPdfToken.MaskName;
				else
					return TPdfToken.SMaskName;
			}
		}

		/// <summary>
		/// Writes a stencil mask's entries: 1 bit per component, the monochrome byte count as
		/// Length, and ImageMask true; no ColorSpace entry is written.
		/// </summary>
		private void WriteAsMonochromeMask(LeafVFTPath pdfStream)
		{
			TBaseComString.RunTest(pdfStream, TPdfToken.BitsPerComponentName, 1);
			TBaseComString.RunTest(pdfStream, TPdfToken.LengthName, MonochromeMask.Length);
			TBaseComString.CreateFrom(pdfStream, TPdfToken.ImageMaskName, TPdfToken.TrueText);
		}
		#endregion
	}

	/// <summary>
	/// Pairs an int with a string; the constructor takes the int first.
	/// </summary>
	internal struct PLCreator
	{
		internal int TagLine;
		internal string RequestData;

		internal PLCreator(int Navigate, string NullByteArray)
		{
			this.RequestData = NullByteArray;
			this.TagLine = Navigate;
		}
	}
	#endregion
}
