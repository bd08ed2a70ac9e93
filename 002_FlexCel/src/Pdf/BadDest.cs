/*
 * Turns one image into the data for a PDF image XObject and, when there is transparency, a second
 * mask object. The constructor chooses between two paths. PNG data goes through GetItemInfo, which
 * keeps the compressed pixel rows with Flate and predictor parameters; this covers a PNG stream
 * read directly and a non-JPEG image first saved as PNG. JPEG data goes through ReadBinary, which
 * keeps DCT bytes and may build a colour-key range. WritePages must run before ClusterCheckIn,
 * because it reserves the object numbers that ClusterCheckIn writes under.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.IO.Compression;
using System.Globalization;

using FlexCel.Core;

namespace FlexCel.Pdf
{
	/// <summary>
	/// A container that holds image data.
	/// </summary>
	internal class BadDest: IComparable
	{
		/// <summary>
		/// Encoded pixel bytes written as the main stream: JPEG bytes on the JPEG path, the
		/// collected PNG image data on the PNG path.
		/// </summary>
		private byte[] IsSending; 
		/// <summary>
		/// Number appended to the image name prefix in WritePages and GetCtorTypes.
		/// </summary>
		private readonly int OriginalBounds; 
		/// <summary>
		/// Pixel width; OverlayPrivate holds the height.
		/// </summary>
		private int TextBufferImpl; 
		private int OverlayPrivate; 
		/// <summary>
		/// Bits per component: 8 on the JPEG path, the PNG bit depth otherwise.
		/// </summary>
		private int CantClose; 
		/// <summary>
		/// Colour space value written under ColorSpace.
		/// </summary>
		private string SecondToFirst; 
		/// <summary>
		/// Filter name: DCTDecode on the JPEG path, FlateDecode on the PNG path.
		/// </summary>
		private string MonitorExit; 
		/// <summary>
		/// DecodeParms for the main image, and in BlockSize for the mask; both stay null on the
		/// JPEG path.
		/// </summary>
		private string IncrementRole; 
		private string BlockSize; 
		/// <summary>
		/// Colour-key Mask array; null when there is no key colour.
		/// </summary>
		private string ColorInHigh; 
		/// <summary>
		/// Mask bytes written as a separate object; when set, WritePages reserves a second object
		/// number.
		/// </summary>
		private byte[] TcpEndPoint; 
		/// <summary>
		/// Other mask bytes. When set, the main image refers to its mask with Mask instead of
		/// SMask, and the mask object is written as a 1-bit ImageMask unless a colour-key array
		/// exists.
		/// </summary>
		private byte[] StrictMode;
        /// <summary>
        /// Key colour packed with red in the low byte, then green, then blue; -1 means none.
        /// </summary>
        private readonly long EnumField;

		/// <summary>
		/// Object numbers of the image and of its mask, both set by WritePages.
		/// </summary>
		private int Children;
		private int Tolerance;

		public BadDest(TUIImage AsBsonMinKey, int ValueString, Stream CreationTime, long Resize, bool RawDocuments)
		{
            OriginalBounds = ValueString;
            ColorInHigh = null;
            TcpEndPoint = null;
            EnumField = Resize;

            // Stream data accepted by TPdfPng.GetStoryboard skips image decoding and is read from
            // position 0 as PNG.
            if (CreationTime != null && TPdfPng.GetStoryboard(CreationTime))
            {
                CreationTime.Position = 0;
                GetItemInfo(CreationTime);
                return;
            }
            
            // With no image given, one is decoded from the stream, and the finally block disposes
            // it because this constructor created it.
            TUIImage image = AsBsonMinKey;
			try
			{
				if (AsBsonMinKey == null && CreationTime != null)
				{
					CreationTime.Position = 0;
					image = TUIImage.FromStream(CreationTime);
				}

				// JPEG sources, or any source when RawDocuments is set, keep DCT encoding;
				// everything else is converted to PNG.
				if (RawDocuments || image.RawFormat == TXlsImgType.Jpeg)
				{
					ReadBinary(image, CreationTime);
				}
				else
				{
					WhenStopped(image);
				}
			}
			finally
			{
				// Only an image created here is disposed; the caller keeps ownership of
				// AsBsonMinKey.
				if (image != null && image != AsBsonMinKey)
				{
					image.Dispose();
				}
			}
		}

		/// <summary>
		/// Re-encodes the image as PNG in memory so GetItemInfo can read it the same way as a PNG
		/// stream.
		/// </summary>
		private void WhenStopped(TUIImage NestedStruct)
		{
			using (MemoryStream PngStream = new MemoryStream())
			{
				NestedStruct.Save(PngStream, TXlsImgType.Png);
				PngStream.Position = 0;
				GetItemInfo(PngStream);
			}
		}

		private void ReadBinary(TUIImage OutputMode, Stream BeginColumn)
		{
			MemoryStream NextTableValue = BeginColumn as MemoryStream;
			// Only a MemoryStream holding JPEG data gives the original bytes. Otherwise the image is
			// saved again as JPEG below.
			if (NextTableValue != null && OutputMode.RawFormat == TXlsImgType.Jpeg) IsSending = NextTableValue.ToArray();
			else IsSending = null;

			// JPEG output is treated as 8 bits per component and gets no predictor parameters.
			CantClose = 8;
			IncrementRole = null;
			BlockSize = null;
			if (OutputMode.Is8bitGrayscale) SecondToFirst = PersonModel.SessionEnded(TPdfToken.DeviceGrayName);
			else SecondToFirst = PersonModel.SessionEnded(TPdfToken.DeviceRGBName);
			MonitorExit = PersonModel.SessionEnded(TPdfToken.DCTDecodeName);
			TextBufferImpl = (int)OutputMode.Width;
			OverlayPrivate = (int)OutputMode.Height;

			// Every other case re-encodes the image as JPEG, so a non-JPEG source with
			// RawDocuments set also ends up as DCT data.
			if (IsSending == null)
			{
				using (MemoryStream jpgStream = new MemoryStream())
				{
					OutputMode.Save(jpgStream, TXlsImgType.Jpeg);
					IsSending = jpgStream.ToArray();
				}
			}

			// Builds a Mask range of 15 below and above each channel of the key colour, clamped to
			// 0..255. For EnumField 0x0000FF (red 255, green 0, blue 0) the numbers are 240 255 0
			// 15 0 15.
			if (this.EnumField != -1)
			{
				int r = (int)(this.EnumField & 0xFF);
				int g = (int)((this.EnumField >> 8) & 0xFF);
				int b = (int)((this.EnumField >> 16) & 0xFF);
				this.ColorInHigh = PersonModel.SessionEnded(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}", 
					Math.Max(r - 15, 0), Math.Min(r + 15, 255), Math.Max(g - 15, 0), Math.Min(g + 15, 255), Math.Max(b - 15, 0), Math.Min(b + 15, 255)) + PersonModel.SessionEnded(TPdfToken.CloseArray);

			}
		}

		/// <summary>
		/// Parses PNG data through TPdfPng.AddNamespace, which fills the IsTypeFunction reader and
		/// writes the image data into idat. That data becomes the Flate stream, and the reader's
		/// header values set the size, the depth, the colour space and the masks.
		/// </summary>
		private void GetItemInfo(Stream LastKey)
		{
			using (MemoryStream idat = new MemoryStream())
			{
				IsTypeFunction png = new IsTypeFunction(idat);
				TPdfPng.AddNamespace(LastKey, png);

				IsSending = idat.ToArray();
				TextBufferImpl = (int)png.InsertModeImpl;
				OverlayPrivate = (int)png.CommandLookup;
				CantClose = png.Process;


				// A bit depth of 16 is rejected.
				if (CantClose == 16) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
				// Counts the colour channels for the predictor's Colors entry; it stays 1 for the
				// gray types.
				int components = 1;
				// Cases follow the PNG colour types: 0 gray, 2 RGB, 3 palette, 4 gray with alpha
				// and 6 RGB with alpha; any other value is rejected.
				switch (png.GetterRole)
				{
					case 0:
						SecondToFirst = PersonModel.SessionEnded(TPdfToken.DeviceGrayName);
						// Two key bytes form one big-endian 16-bit gray value, used as both ends
						// of the range. Bytes 0x00 and 0x80 give 128, written as 128 128.
						if (png.MinorVersion != null && png.MinorVersion.Length >= 2)
							this.ColorInHigh = PersonModel.SessionEnded(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture, "{0} {0}", (png.MinorVersion[0] << 8) + png.MinorVersion[1]) + PersonModel.SessionEnded(TPdfToken.CloseArray);

						break;

					case 2:
						SecondToFirst = PersonModel.SessionEnded(TPdfToken.DeviceRGBName);
						components = 3;
						// Six key bytes give three 16-bit values, one per channel, each repeated
						// as its own range.
						if (png.MinorVersion != null && png.MinorVersion.Length >= 6)
							this.ColorInHigh = PersonModel.SessionEnded(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}", (png.MinorVersion[0] << 8) + png.MinorVersion[1], (png.MinorVersion[2] << 8) + png.MinorVersion[3], (png.MinorVersion[4] << 8) + png.MinorVersion[5]) + PersonModel.SessionEnded(TPdfToken.CloseArray);
						
									break;

					case 3:
						// Palette images use an Indexed colour space built from the palette. When
						// key bytes are present, they are passed with the pixel data to
						// TPdfPng.PostPre, whose result replaces CaretBrush and so becomes the
						// mask.
						SecondToFirst = AsDynamic(png.ColumnJobClass);
						if (png.MinorVersion != null && png.MinorVersion.Length > 0)
							png.CaretBrush = TPdfPng.PostPre(IsSending, TextBufferImpl, OverlayPrivate, png.MinorVersion, CantClose);
						break;

					case 4:
						SecondToFirst = PersonModel.SessionEnded(TPdfToken.DeviceGrayName);
						break;

					case 6:
						SecondToFirst = PersonModel.SessionEnded(TPdfToken.DeviceRGBName);
						components = 3;
						break;

					default:
						PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
						break;
				}

				// Read after the switch so that a CaretBrush replaced in the palette case is the
				// one kept.
				TcpEndPoint = png.CaretBrush;
				StrictMode = png.StateAcquired;
				// A nonzero CursorNotFound value is also rejected as invalid.
				if (png.CursorNotFound !=0) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
				MonitorExit = PersonModel.SessionEnded(TPdfToken.FlateDecodeName);
                // Predictor 15 means each row carries its own PNG filter byte. Colors,
                // BitsPerComponent and Columns must match the pixel layout, so a 100-pixel-wide
                // 8-bit RGB image gives Colors 3, BitsPerComponent 8 and Columns 100.
                IncrementRole = PersonModel.SessionEnded(TPdfToken.StartDictionary)  +
                    string.Format(CultureInfo.InvariantCulture, PersonModel.SessionEnded(TPdfToken.PredictorName) + " {0} ", 15) +
					string.Format(CultureInfo.InvariantCulture, PersonModel.SessionEnded(TPdfToken.ColorsName) + " {0} ", components) +
					string.Format(CultureInfo.InvariantCulture, PersonModel.SessionEnded(TPdfToken.BitsPerComponentName) + " {0} ", CantClose) +
					string.Format(CultureInfo.InvariantCulture, PersonModel.SessionEnded(TPdfToken.ColumnsName) + " {0} ", TextBufferImpl) + 
                    PersonModel.SessionEnded(TPdfToken.EndDictionary);

                // The mask parameters describe one 8-bit channel with the same width.
                BlockSize = PersonModel.SessionEnded(TPdfToken.StartDictionary) + 
					string.Format(CultureInfo.InvariantCulture, PersonModel.SessionEnded(TPdfToken.PredictorName) + " {0} ", 15) +
					string.Format(CultureInfo.InvariantCulture, PersonModel.SessionEnded(TPdfToken.ColorsName) + " {0} ", 1) +
					string.Format(CultureInfo.InvariantCulture, PersonModel.SessionEnded(TPdfToken.BitsPerComponentName) + " {0} ", 8) +
					string.Format(CultureInfo.InvariantCulture, PersonModel.SessionEnded(TPdfToken.ColumnsName) + " {0} ", TextBufferImpl) + 
                    PersonModel.SessionEnded(TPdfToken.EndDictionary);
			}
		}

		/// <summary>
		/// Builds an Indexed DeviceRGB colour space. The high index is the entry count minus one,
		/// so a 768-byte palette gives 255. Each palette byte is written as two hex digits between
		/// angle brackets.
		/// </summary>
		static private string AsDynamic(byte[] Clients)
		{
			string prefix = PersonModel.SessionEnded(TPdfToken.OpenArray) + PersonModel.SessionEnded(TPdfToken.IndexedName) + " " + PersonModel.SessionEnded(TPdfToken.DeviceRGBName) + " " + string.Format(CultureInfo.InvariantCulture, "{0}", Clients.Length / 3 - 1) + " ";
			

			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < Clients.Length; i++)
				sb.Append(string.Format(CultureInfo.InvariantCulture, "{0:X2}", Clients[i]));

			return prefix + "<" + sb.ToString() + ">" + PersonModel.SessionEnded(TPdfToken.CloseArray);

		}


		/// <summary>
		/// Writes the image name followed by a newly reserved object number, and reserves a second
		/// number for the mask when one exists. ClusterCheckIn writes the objects under these
		/// numbers, so this call must come first.
		/// </summary>
		public void WritePages(SampleEnum CopyId, PpidGeneration CreatedAt)
		{
			QueryOperator.SaveChanges(CopyId, PersonModel.SessionEnded(TPdfToken.ImgPrefix) + this.OriginalBounds.ToString(CultureInfo.InvariantCulture) + " ");
			Children = CreatedAt.GenerateKind(CopyId);
			
			IndexOptions.ReloadLoaded(CopyId, Children);
			

			if (TcpEndPoint != null)
			{
				Tolerance = CreatedAt.GenerateKind(CopyId);
			}
		}

		/// <summary>
		/// Writes the image name followed by the Do operator that draws it.
		/// </summary>
		public void GetCtorTypes(SampleEnum Definition)
		{
			QueryOperator.Ruleset(Definition, PersonModel.SessionEnded(TPdfToken.ImgPrefix) + this.OriginalBounds.ToString(CultureInfo.InvariantCulture) + " " + PersonModel.SessionEnded(TPdfToken.CommandDo));

		}

        /// <summary>
        /// Writes the main image object and, when TcpEndPoint mask bytes exist, the mask object.
        /// </summary>
        public void ClusterCheckIn(SampleEnum TabIndex, PpidGeneration WhitelistHosts)
        {
			MixinWithArgs(TabIndex, WhitelistHosts, false, Children);

            if (TcpEndPoint != null)
            {
                MixinWithArgs(TabIndex, WhitelistHosts, true, Tolerance);
            }
        }

        /// <summary>
        /// Writes one image object: Events false writes the main image and true writes the mask,
        /// under the number in MinimumItems. The dictionary is closed before the bytes are written,
        /// and its Length entry has to equal the number of bytes that follow.
        /// </summary>
        private void MixinWithArgs(SampleEnum OffsetLayer, PpidGeneration IsCancelled, bool Events, int MinimumItems)
        {
            IsCancelled.JsonInputIs(MinimumItems, OffsetLayer);
            IndexOptions.GetClientRule(OffsetLayer, MinimumItems);

            WriterWorkItem.RotateRight(OffsetLayer);

            WriterWorkItem.IsEqual(OffsetLayer, TPdfToken.TypeName, PersonModel.SessionEnded( TPdfToken.XObjectName));
            WriterWorkItem.IsEqual(OffsetLayer, TPdfToken.SubtypeName, PersonModel.SessionEnded(TPdfToken.ImageName));
            WriterWorkItem.FreezeInternal(OffsetLayer, TPdfToken.WidthName, TextBufferImpl);
            WriterWorkItem.FreezeInternal(OffsetLayer, TPdfToken.HeightName, OverlayPrivate);

            if (!Events)
            {
                WriterWorkItem.FreezeInternal(OffsetLayer, TPdfToken.BitsPerComponentName, CantClose);

                if (TcpEndPoint != null)
                {
                    // Refers to the mask object by the number reserved for it in WritePages.
                    WriterWorkItem.IsEqual(OffsetLayer, Deletions, IndexOptions.TestGeoNear(Tolerance));
                }

                if (ColorInHigh != null)
                {
                    WriterWorkItem.IsEqual(OffsetLayer, TPdfToken.MaskName, this.ColorInHigh);
                }

                WriterWorkItem.FreezeInternal(OffsetLayer, TPdfToken.LengthName, IsSending.Length);

                WriterWorkItem.IsEqual(OffsetLayer, TPdfToken.ColorSpaceName, SecondToFirst);
                if (IncrementRole != null) WriterWorkItem.IsEqual(OffsetLayer, TPdfToken.DecodeParmsName, IncrementRole);
            }
            else
            {
                // A 1-bit ImageMask is used only for StrictMode data with no colour-key array;
                // otherwise the mask is 8-bit DeviceGray.
                if (StrictMode != null && ColorInHigh == null)
                {
                    ProcessOne(OffsetLayer);
                }
                else
                {
                    WriterWorkItem.FreezeInternal(OffsetLayer, TPdfToken.BitsPerComponentName, 8);
                    WriterWorkItem.FreezeInternal(OffsetLayer, TPdfToken.LengthName, TcpEndPoint.Length);

                    WriterWorkItem.IsEqual(OffsetLayer, TPdfToken.ColorSpaceName, PersonModel.SessionEnded(TPdfToken.DeviceGrayName));
                    if (BlockSize != null) WriterWorkItem.IsEqual(OffsetLayer, TPdfToken.DecodeParmsName, BlockSize);
                }
            }

            // Both objects use the same filter; mask bytes are only set on the PNG path, where the
            // filter is FlateDecode.
            WriterWorkItem.IsEqual(OffsetLayer, TPdfToken.FilterName, MonitorExit);

            WriterWorkItem.CreateProfile(OffsetLayer);

            StreamHead.ReadEventsTill(OffsetLayer);

            if (!Events)
            {
				OffsetLayer.OnStatusLong(IsSending);
            }
            else
            {
                if (StrictMode != null)
                {
		            OffsetLayer.OnStatusLong(StrictMode);
                    
                }
                else
                {
		            OffsetLayer.OnStatusLong(TcpEndPoint);
                }
            }


            StreamHead.TestMapUInt16(OffsetLayer);
            IndexOptions.BeginDocument(OffsetLayer);
        }
		
		/// <summary>
		/// Key the main image uses to refer to its mask: Mask when StrictMode data exists, SMask
		/// otherwise.
		/// </summary>
		private TPdfToken Deletions
        {
            get
            {
                if (StrictMode != null) return TPdfToken.MaskName;
                else return TPdfToken.SMaskName;
            }
        }

        /// <summary>
        /// Writes the entries for a 1-bit stencil mask; the bytes written after the dictionary are
        /// StrictMode.
        /// </summary>
        private void ProcessOne(SampleEnum PaddingLeft)
        {
            WriterWorkItem.FreezeInternal(PaddingLeft, TPdfToken.BitsPerComponentName, 1);
            WriterWorkItem.FreezeInternal(PaddingLeft, TPdfToken.LengthName, StrictMode.Length);
            WriterWorkItem.IsEqual(PaddingLeft, TPdfToken.ImageMaskName, PersonModel.SessionEnded(TPdfToken.TrueText));
        }

		/// <summary>
		/// Orders images by data, colour space, key colour, then mask bytes, so identical images sort together
		/// and can share one object. A non-BadDest always sorts after this one.
		/// </summary>
		public int CompareTo(object IncludeFiles)
		{
			BadDest o = IncludeFiles as BadDest;
			if (o == null) return 1;

			// Lengths are compared before bytes, so the byte loop never reads past the shorter
			// array.
			int r = IsSending.Length.CompareTo(o.IsSending.Length);
			if (r != 0) return r;
		
			for (int i = 0; i < IsSending.Length; i++)
			{
				r = IsSending[i].CompareTo(o.IsSending[i]);
				if (r != 0) return r;
			}

            r = String.CompareOrdinal(SecondToFirst, o.SecondToFirst);
            if (r != 0) return r;

            r = EnumField.CompareTo(o.EnumField);
            if (r != 0) return r;

			// An image without TcpEndPoint mask bytes sorts before one with them; two without are
			// equal at this point.
			if (this.TcpEndPoint == null)
			{
				if (o.TcpEndPoint != null)
					return -1;
				return 0;
			}
			else
			{
				if (o.TcpEndPoint == null)
					return 1;

				r = this.TcpEndPoint.Length.CompareTo(o.TcpEndPoint.Length);
				if (r != 0) return r;

				for (int i = 0; i < this.TcpEndPoint.Length; i++)
				{
					r = this.TcpEndPoint[i].CompareTo(o.TcpEndPoint[i]);
					if (r != 0) return r;
				}
			}
			return 0;
		}
	}
}
