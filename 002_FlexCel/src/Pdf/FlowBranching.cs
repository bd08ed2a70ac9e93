/*
 * Turns an image into the data and dictionary entries of a PDF image XObject and writes them out.
 * The constructor sends PNG bytes straight to LoadPng, keeps JPEG as DCT data and re-encodes
 * anything else as PNG. LoadPng maps PNG colour types to PDF colour spaces, transparency and Flate
 * predictor settings. GetFormToken reserves object numbers and writes the resource reference,
 * CreateMenu writes the draw command, and TryInvoke later writes the image and any mask object
 * under those numbers. CompareTo orders images by content so that InputModel1 keeps each distinct
 * image once.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using FlexCel.Core;

namespace FlexCel.Pdf
{
	#region Private

	/// <summary>
	/// Holds what TPdfPng.RangeHeader reports, as LoadPng reads it: ExcExpr is the width, ViewName
	/// the height, NewlineStrings the bits per component and TestTemplate the PNG colour type.
	/// TemplateFunc is the palette, GroupActive the transparency bytes, UsedNonces the soft-mask
	/// bytes and StartX the 1-bit mask bytes, and Wheres receives the image data.
	/// </summary>
	internal sealed class GlowEffect
	{
		internal long ViewName;
		internal long ExcExpr;
		internal byte NewlineStrings; 
		internal byte TestTemplate; 
		internal byte OrderDate; 
		internal byte DefaultTarget; 
		/// <summary>
		/// Must be zero, or LoadPng throws.
		/// </summary>
		internal byte TimeDateStamp; 
		internal MemoryStream Wheres;
		internal byte[] TemplateFunc;
		internal byte[] GroupActive;
		internal byte[] UsedNonces;
		internal byte[] StartX;

		internal GlowEffect(MemoryStream Data)
		{
			Wheres = Data;
		}
	}

	#endregion

	#region Internal
	internal class FlowBranching: IComparable
	{
		#region Variables
		private byte[] ImageData;
		private int ImageId;
		private int Width;
		private int Height;
		private int BitsPerComponent;
		private string ColorSpace;
		private string Filter;
		private string DecodeParms;
		private string MaskDecodeParms;
		private string MaskRange;
		/// <summary>
		/// Set only by LoadPng, and only when KeepAlpha is true. When it is non-null, a second,
		/// mask object is reserved, written and referenced from the image dictionary.
		/// </summary>
		private byte[] SMaskData;
		private byte[] ImageMaskData;
		/// <summary>
		/// Packed colour with red in the low byte, green in the next byte and blue above that; -1
		/// means no transparent colour.
		/// </summary>
		private long TransparentColor;
		private int ImageObjId;
		private int SMaskObjId;
		#endregion

		public FlowBranching(TUIImage SourceImage, int Id, Stream Data, long TransColor, bool ForceJpeg, bool KeepAlpha)
		{
			this.ImageId = Id;
			this.MaskRange = null;
			this.SMaskData = null;
			this.TransparentColor = TransColor;

			// A PNG stream skips decoding entirely. The stream is rewound so LoadPng reads from
			// the start, wherever the check left the position.
			if (Data != null && TPdfPng.GetNameByType(Data))
			{
				Data.Position = 0;
				LoadPng(Data, KeepAlpha);
				return;
			}

			// Either SourceImage or Data must be non-null, because Img is dereferenced below.
			TUIImage Img = SourceImage;
			try
			{
				if (SourceImage == null && Data != null)
				{
					Data.Position = 0;
					Img = TUIImage.FromStream(Data);
				}
				// With ForceJpeg, non-JPEG images also go through LoadAsJpeg, where they are
				// re-encoded as JPEG.
				if (ForceJpeg || Img.RawFormat == TXlsImgType.Jpeg)
				{
					LoadAsJpeg(Img, Data);
				}
				else
				{
					LoadAsPng(Img, KeepAlpha);
				}
			}
			finally
			{
				// Only an image decoded here is disposed; SourceImage stays owned by the caller.
				if (Img != null && Img != SourceImage)
				{
					Img.Dispose();
				}
			}

		}


		/// <summary>
		/// Re-encodes a non-JPEG image as PNG in memory so that it follows the same LoadPng path.
		/// </summary>
		private void LoadAsPng(TUIImage Img, bool KeepAlpha)
		{
			using (MemoryStream PngStream = new MemoryStream())
			{
				Img.Save(PngStream, TXlsImgType.Png);
				PngStream.Position = 0;
				LoadPng(PngStream, KeepAlpha);
			}
		}

		private void LoadAsJpeg(TUIImage Img, Stream Data)
		{
			// Only a MemoryStream's JPEG bytes are reused as-is; any other stream, or none, means
			// re-encoding below.
			MemoryStream MemStream = Data as MemoryStream;
			if (MemStream != null && Img.RawFormat == TXlsImgType.Jpeg)
			{
				this.ImageData = MemStream.ToArray();
			}
			else
			{
				this.ImageData = null;
			}

			this.BitsPerComponent = 8;
			this.DecodeParms = null;
			this.MaskDecodeParms = null;

			if (Img.Is8bitGrayscale)
			{
				this.ColorSpace = SepCodSym.AssignSetting(TPdfToken.DeviceGrayName);
			}
			else
			{
				this.ColorSpace = SepCodSym.AssignSetting(TPdfToken.DeviceRGBName);
			}

			this.Filter = SepCodSym.AssignSetting(TPdfToken.DCTDecodeName);
			this.Width = (int)Img.Width;
			this.Height = (int)Img.Height;

			if (this.ImageData == null) //No original data to reuse, so we encode it as jpeg.
			{
				using (MemoryStream Output = new MemoryStream())
				{
					Img.Save(Output, TXlsImgType.Jpeg);
					this.ImageData = Output.ToArray();
				}
			}
			// Builds a colour-key Mask array allowing 15 either side of each channel, clamped to
			// 0..255. For example, 0x0000FF gives r 255, g 0 and b 0, so the array holds 240 255 0
			// 15 0 15.
			if (this.TransparentColor != -1)
			{
				int r = (int)(this.TransparentColor & 0xFF);
				int g = (int)((this.TransparentColor >> 8) & 0xFF);
				int b = (int)((this.TransparentColor >> 16) & 0xFF);
				this.MaskRange = SepCodSym.AssignSetting(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}", Math.Max(r - 15, 0), Math.Min(r + 15, 255), Math.Max(g - 15, 0), Math.Min(g + 15, 255), Math.Max(b - 15, 0), Math.Min(b + 15, 255)) + SepCodSym.AssignSetting(TPdfToken.CloseArray);
			}
		}

		/// <summary>
		/// Parses PNG data through TPdfPng.RangeHeader and keeps the bytes written to Output as
		/// ImageData. From the header values it derives the colour space, masks and Flate decode
		/// parameters. 16-bit images and unknown colour types throw.
		/// </summary>
		private void LoadPng(Stream PngData, bool KeepAlpha)
		{
			using (MemoryStream Output = new MemoryStream())
			{
				GlowEffect PngInfo = new GlowEffect(Output);
				TPdfPng.RangeHeader(PngData, PngInfo);
				this.ImageData = Output.ToArray();
				this.Width = (int)PngInfo.ExcExpr;
				this.Height = (int)PngInfo.ViewName;
				this.BitsPerComponent = PngInfo.NewlineStrings;
				if  (this.BitsPerComponent == 16) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
				// Components stays 1 for the grey, palette and grey-with-alpha types; only types 2
				// and 6 set it to 3.
				int Components = 1;
				switch (PngInfo.TestTemplate)
				{
					case 0:
						this.ColorSpace = SepCodSym.AssignSetting(TPdfToken.DeviceGrayName);
						// The grey transparency key is two big-endian bytes, used as both minimum
						// and maximum. For example, bytes 0x01 0x02 give 258 258 inside the array.
						if (PngInfo.GroupActive != null && PngInfo.GroupActive.Length >= 2) this.MaskRange = SepCodSym.AssignSetting(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture, "{0} {0}", (PngInfo.GroupActive[0] << 8) + PngInfo.GroupActive[1]) + SepCodSym.AssignSetting(TPdfToken.CloseArray);
						break;
					case 2:
						this.ColorSpace = SepCodSym.AssignSetting(TPdfToken.DeviceRGBName);
						Components = 3;
						if (PngInfo.GroupActive != null && PngInfo.GroupActive.Length >= 6) this.MaskRange = SepCodSym.AssignSetting(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}", 
							(PngInfo.GroupActive[0] << 8) + PngInfo.GroupActive[1], (PngInfo.GroupActive[2] << 8) + PngInfo.GroupActive[3], (PngInfo.GroupActive[4] << 8) + PngInfo.GroupActive[5]) + SepCodSym.AssignSetting(TPdfToken.CloseArray);
						break;
					case 3:
						this.ColorSpace = FlowBranching.GetIndexedColorSpace(PngInfo.TemplateFunc);
						// With palette transparency, TPdfPng.IntConst computes the UsedNonces
						// bytes from the indexed data. These become SMaskData only when KeepAlpha
						// is set.
						if  (PngInfo.GroupActive != null && PngInfo.GroupActive.Length > 0) PngInfo.UsedNonces = TPdfPng.IntConst(this.ImageData, this.Width, this.Height, PngInfo.GroupActive, this.BitsPerComponent);
			
						break;
					case 4:
						this.ColorSpace = SepCodSym.AssignSetting(TPdfToken.DeviceGrayName);
						break;
					case 6:
						this.ColorSpace = SepCodSym.AssignSetting(TPdfToken.DeviceRGBName);
						Components = 3;
						break;
					default:
						PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
						break;
				}
				// Without KeepAlpha, SMaskData stays null from the constructor, so no mask object
				// is reserved or written.
				if (KeepAlpha) this.SMaskData = PngInfo.UsedNonces;
				this.ImageMaskData = PngInfo.StartX;
				if (PngInfo.TimeDateStamp != 0) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

				this.Filter = SepCodSym.AssignSetting(TPdfToken.FlateDecodeName);

				// Predictor 15 marks the Flate data as PNG-predicted, with the predictor chosen
				// per row. Colors, BitsPerComponent and Columns must describe the rows; for
				// example, a 100-pixel-wide 8-bit RGB image gives 3, 8 and 100.
				this.DecodeParms = SepCodSym.AssignSetting(TPdfToken.StartDictionary) + string.Format(CultureInfo.InvariantCulture, SepCodSym.AssignSetting(TPdfToken.PredictorName) + " {0} ", 15) + 
					string.Format(CultureInfo.InvariantCulture, SepCodSym.AssignSetting(TPdfToken.ColorsName) + " {0} ", Components) +
					string.Format(CultureInfo.InvariantCulture, SepCodSym.AssignSetting(TPdfToken.BitsPerComponentName) + " {0} ", this.BitsPerComponent) +
					string.Format(CultureInfo.InvariantCulture, SepCodSym.AssignSetting(TPdfToken.ColumnsName) + " {0} ", this.Width) +
					SepCodSym.AssignSetting(TPdfToken.EndDictionary);

				this.MaskDecodeParms = SepCodSym.AssignSetting(TPdfToken.StartDictionary) + string.Format(CultureInfo.InvariantCulture, SepCodSym.AssignSetting(TPdfToken.PredictorName) + " {0} ", 15) +
					string.Format(CultureInfo.InvariantCulture, SepCodSym.AssignSetting(TPdfToken.ColorsName) + " {0} ", 1) +
					string.Format(CultureInfo.InvariantCulture, SepCodSym.AssignSetting(TPdfToken.BitsPerComponentName) + " {0} ", 8) +
					string.Format(CultureInfo.InvariantCulture, SepCodSym.AssignSetting(TPdfToken.ColumnsName) + " {0} ", this.Width) +
					SepCodSym.AssignSetting(TPdfToken.EndDictionary);
			}

		}

        /// <summary>
        /// Builds an Indexed colour space over DeviceRGB. Its highest index is the number of
        /// palette entries minus one, and its lookup table is the palette in hex. For example, the
        /// six bytes FF 00 00 00 FF 00 give highest index 1 and &lt;FF000000FF00&gt;.
        /// </summary>
        private static string GetIndexedColorSpace(byte[] Palette)
        {
            string Result = SepCodSym.AssignSetting(TPdfToken.OpenArray) + SepCodSym.AssignSetting(TPdfToken.IndexedName) + " " + SepCodSym.AssignSetting(TPdfToken.DeviceRGBName) + " " + string.Format(CultureInfo.InvariantCulture, "{0}", Palette.Length / 3 - 1) + " ";
            StringBuilder HexPalette = new StringBuilder();
            for (int i = 0; i < Palette.Length; i++)
            {
                HexPalette.Append(String.Format(CultureInfo.InvariantCulture, "{0:X2}", Palette[i]));
            }

            return Result + "<" + HexPalette.ToString() + ">" + SepCodSym.AssignSetting(TPdfToken.CloseArray);
        }


		/// <summary>
		/// Writes the resource name and a reference to the image object. Object numbers come from
		/// Xref.GetAdapter only on the first call, so later calls reuse them. The mask number is
		/// reserved here because the image dictionary refers to it. This must run before TryInvoke,
		/// which writes under these numbers.
		/// </summary>
		public void GetFormToken(Scanline DataStream, InputKind Xref)
		{
			GuidList.Custom(DataStream, SepCodSym.AssignSetting(TPdfToken.ImgPrefix) + ImageId.ToString(CultureInfo.InvariantCulture) + " ");
			if (this.ImageObjId <= 0) this.ImageObjId = Xref.GetAdapter();
			DeniedToHandle.TestValue(DataStream, this.ImageObjId);
			if (this.SMaskData != null && this.SMaskObjId <= 0) this.SMaskObjId = Xref.GetAdapter();				
		}

		/// <summary>
		/// Writes the image's resource name followed by the Do command.
		/// </summary>
		public void CreateMenu(Scanline DataStream)
		{
			GuidList.RShiftSByte(DataStream, SepCodSym.AssignSetting(TPdfToken.ImgPrefix) + ImageId.ToString(CultureInfo.InvariantCulture) + " " + SepCodSym.AssignSetting(TPdfToken.CommandDo));
		}

		public void TryInvoke(Scanline DataStream, InputKind Xref)
		{
			WriteImageObject(DataStream, Xref, false, this.ImageObjId);
			if (SMaskData != null) WriteImageObject(DataStream, Xref, true, this.SMaskObjId);
		}

		/// <summary>
		/// Writes one complete object in this order: header, dictionary, stream keyword, raw bytes,
		/// end of stream and end of object. IsMask chooses between the image entries and one of two
		/// mask forms.
		/// </summary>
		private void WriteImageObject(Scanline DataStream, InputKind Xref, bool IsMask, int ObjId)
		{
			DeniedToHandle.OnConnected(Xref, DataStream, ObjId);
			LeafEndPreComp.DoDeactivated(DataStream);
			LeafEndPreComp.GetSpan(DataStream, TPdfToken.TypeName, TPdfToken.XObjectName);
			LeafEndPreComp.GetSpan(DataStream, TPdfToken.SubtypeName, TPdfToken.ImageName);
			LeafEndPreComp.TestFile(DataStream, TPdfToken.WidthName, this.Width);
			LeafEndPreComp.TestFile(DataStream, TPdfToken.HeightName, this.Height);

			if (!IsMask)
			{
				LeafEndPreComp.TestFile(DataStream, TPdfToken.BitsPerComponentName, this.BitsPerComponent);
				// SMaskToken picks Mask when 1-bit mask data exists and SMask otherwise. Either
				// way, the value is a reference to the reserved mask number.
				if (this.SMaskData != null) LeafEndPreComp.RemoveAllLinks(DataStream, this.SMaskToken, DeniedToHandle.AsyncNewObject(this.SMaskObjId));
				if (this.MaskRange != null) LeafEndPreComp.RemoveAllLinks(DataStream, TPdfToken.MaskName, this.MaskRange);
				// Length is written directly as the byte count, unlike ArraySeq_int.GetResultsAs,
				// which writes a reference.
				LeafEndPreComp.TestFile(DataStream, TPdfToken.LengthName, this.ImageData.Length);
				LeafEndPreComp.RemoveAllLinks(DataStream, TPdfToken.ColorSpaceName, this.ColorSpace);
				if (this.DecodeParms != null) LeafEndPreComp.RemoveAllLinks(DataStream, TPdfToken.DecodeParmsName, this.DecodeParms);
			}
			else if (this.ImageMaskData != null && this.MaskRange == null)
			{
				// The 1-bit form is used only when there is no colour-key MaskRange.
				this.WriteImageMask(DataStream);
			}
			else
			{
				// Otherwise the mask is an 8-bit DeviceGray soft mask over SMaskData.
				LeafEndPreComp.TestFile(DataStream, TPdfToken.BitsPerComponentName, 8);
				LeafEndPreComp.TestFile(DataStream, TPdfToken.LengthName, this.SMaskData.Length);
				LeafEndPreComp.GetSpan(DataStream, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
				if (this.MaskDecodeParms != null) LeafEndPreComp.RemoveAllLinks(DataStream, TPdfToken.DecodeParmsName, this.MaskDecodeParms);
			}
			// The mask object uses the same Filter. Masks only come from LoadPng, where Filter is
			// FlateDecode.
			LeafEndPreComp.RemoveAllLinks(DataStream, TPdfToken.FilterName, this.Filter);
			LeafEndPreComp.DoResolveName(DataStream);					
			ArraySeq_int.PopAllColors(DataStream);

			if (!IsMask) DataStream.MakeNewVersion(ImageData); else
			{
				if (this.ImageMaskData != null) DataStream.MakeNewVersion(this.ImageMaskData); else DataStream.MakeNewVersion(this.SMaskData);
				
			}

			ArraySeq_int.Orders(DataStream);
			DeniedToHandle.ResetColor(DataStream);
		}

		private TPdfToken SMaskToken
		{
			get
			{
				if (this.ImageMaskData != null) return TPdfToken.MaskName; else return TPdfToken.SMaskName;
			}
		}

		/// <summary>
		/// Writes the entries for a 1-bit stencil mask: BitsPerComponent 1, the mask data length
		/// and ImageMask true.
		/// </summary>
		private void WriteImageMask(Scanline DataStream)
		{
		
			LeafEndPreComp.TestFile(DataStream, TPdfToken.BitsPerComponentName, 1);
			LeafEndPreComp.TestFile(DataStream, TPdfToken.LengthName, this.ImageMaskData.Length);
			LeafEndPreComp.GetSpan(DataStream, TPdfToken.ImageMaskName, TPdfToken.TrueText);
		}



		#region IComparable Members

		/// <summary>
		/// Compares data length first, then bytes, colour space, transparent colour and alpha data, so equal
		/// content gives 0 and the image is kept once.
		/// </summary>
		public int CompareTo(object obj)
		{
			// Any object that is not a FlowBranching, including null, compares as smaller, so this
			// instance sorts after it.
			FlowBranching Im = obj as FlowBranching;
			if (Im == null) return 1;
			int Comp;
			// The lengths must be equal before the byte loop runs, so the loop never indexes past
			// the other array.
			Comp = this.ImageData.Length.CompareTo(Im.ImageData.Length);
			if (Comp != 0) return Comp;
			for (int i = 0; i < this.ImageData.Length; i++)
			{
				int ByteComp = this.ImageData[i].CompareTo(Im.ImageData[i]);
				if (ByteComp != 0) return ByteComp;
			}
			int SpaceComp = String.CompareOrdinal(this.ColorSpace, Im.ColorSpace);
			if (SpaceComp != 0) return SpaceComp;
			// ImageId is never compared, so images with equal content but different ids compare as
			// equal.
			int ColorComp = this.TransparentColor.CompareTo(Im.TransparentColor);
			if (ColorComp != 0) return ColorComp;

			if (this.SMaskData == null)
			{
				if (Im.SMaskData != null) return -1;
				return 0; //If everything is equal, it is the same image
			}
			if (Im.SMaskData == null) return 1;
			Comp = this.SMaskData.Length.CompareTo(Im.SMaskData.Length);
			if (Comp != 0) return Comp;
			for (int i = 0; i < this.SMaskData.Length; i++)
			{
				int ByteComp = this.SMaskData[i].CompareTo(Im.SMaskData[i]);
				if (ByteComp != 0) return ByteComp;
			}


			return 0; //If everything is equal, it is the same image
		}
		#endregion
	}
	#endregion
}
