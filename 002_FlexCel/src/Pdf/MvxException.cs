/*
 * Turns an image into the data for a PDF image XObject and, when needed, a second mask object. The
 * constructor takes one of two paths. PNG data goes through VolatileRead, which sets FlateDecode
 * and predictor parameters; this covers a PNG stream read directly or any other non-JPEG image
 * re-encoded as PNG. JPEG data, or any image when MonoFullStackDumps is set, goes through
 * SetDefault with DCTDecode. SetRequisition then writes the main object and, if IsFolder holds
 * mask bytes, a second object that the first refers to. CompareTo orders instances by their data.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal class MvxException : IComparable
	{
		/// <summary>
		/// Stream bytes of the main image: whole JPEG file bytes on the DCT path, or what
		/// TPdfPng.AddItem produced on the PNG path.
		/// </summary>
		private byte[] FStatement;
		private readonly int AfterTaskAdded;
		private int LeftMargins;
		private int XmlNamespace;
		/// <summary>
		/// Bits per component of the main image.
		/// </summary>
		private int Template;
		/// <summary>
		/// Colour space text, such as a device name or an indexed palette array.
		/// </summary>
		private string MsgAddEvent;
		private string DelegateRemove;
		/// <summary>
		/// DecodeParms text for the main object; EXTERN holds the one for the mask object. Both are
		/// null on the JPEG path.
		/// </summary>
		private string VersionName;
		private string EXTERN;
		/// <summary>
		/// Colour-key /Mask array text; null when there is no key.
		/// </summary>
		private string CModOpt;
		/// <summary>
		/// Mask bytes from PNG transparency, kept only when Specialized is true. When this is
		/// non-null, SetRequisition writes a second object.
		/// </summary>
		private byte[] IsFolder; 
		/// <summary>
		/// When set, the mask object is written as a 1-bit ImageMask from these bytes, unless a
		/// colour key exists.
		/// </summary>
		private byte[] MarginControl;
		/// <summary>
		/// Colour key packed as red, green and blue in the low three bytes; -1 means none.
		/// </summary>
		private readonly long ServerError;
		/// <summary>
		/// Object ids for the main object (SharedCache) and the mask object (LockedValue).
		/// </summary>
		private int SharedCache;
		private int LockedValue;

		public MvxException(TUIImage Image, int Position, Stream Stream, long Key, bool MonoFullStackDumps, bool Specialized, TUIRectangle Not)
		{
			AfterTaskAdded = Position;
			CModOpt = null;
			IsFolder = null;
			ServerError = Key; 

			// A PNG stream is parsed as it is, without building a TUIImage.
			if (Stream != null && TPdfPng.AssertName(Stream))
			{
				Stream.Position = 0;
				VolatileRead(Stream, Specialized);
				return;
			}

			if (Stream != null) Stream.Position = 0;
			TUIImage img = Image;
			try
			{
				if (Image == null && Stream != null) img = TUIImage.FromStream(Stream);

				// JPEG sources stay JPEG; MonoFullStackDumps forces JPEG for every other format
				// too.
				if (MonoFullStackDumps || img.RawFormat == TXlsImgType.Jpeg)
				{
					SetDefault(img, Stream, Not);
					return;
				}
				
				IsDuplicate(img, Specialized, Not);
			}
			finally
			{
				// Only an image created here from the stream is disposed; an Image passed in stays
				// owned by the caller.
				if (img != null && !object.ReferenceEquals(img, Image)) img.Dispose();
			}
		}

		private void IsDuplicate(TUIImage Img, bool GuiFont, TUIRectangle Glowing)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				AddImage(Img, Glowing, ms, TXlsImgType.Png);
				ms.Position = 0;
				VolatileRead(ms, GuiFont);
			}
		}

		private static void AddImage(TUIImage Img, TUIRectangle Mfrgb, MemoryStream Ms, TXlsImgType SType)
		{
			// Metafiles are first rasterised through RasterMetafile with the given rectangle, and
			// that temporary bitmap is disposed after saving.
			if (Img.IsMetafile)
			{
				using (TUIImage bmp = Img.RasterMetafile(Mfrgb))
				{
					bmp.Save(Ms, SType);
				}
			}
			else
			{
				Img.Save(Ms, SType);
			}
		}

		private void SetDefault(TUIImage ImgDefault, Stream Stream, TUIRectangle CheckpointData)
		{
			// Stream bytes are reused only when the stream is a MemoryStream holding a JPEG. Otherwise the image
			// is re-encoded as JPEG further down.
			MemoryStream ms = Stream as MemoryStream;
			if (ms != null && ImgDefault.RawFormat == TXlsImgType.Jpeg) FStatement = ms.ToArray();
			else FStatement = null;

			// JPEG data is written as 8 bits per component with no decode parameters, so
			// VersionName and EXTERN are cleared.
			Template = 8;
			VersionName = null;
			EXTERN = null;

			if (ImgDefault.Is8bitGrayscale)
			{
				MsgAddEvent = SizeOf.CreateMiniNode(TPdfToken.DeviceGrayName);
			}
			else
			{
				MsgAddEvent = SizeOf.CreateMiniNode(TPdfToken.DeviceRGBName);
			}
			
			DelegateRemove = SizeOf.CreateMiniNode(TPdfToken.DCTDecodeName);
			LeftMargins = (int)ImgDefault.Width;
			XmlNamespace = (int)ImgDefault.Height;

			if (FStatement == null)
			{
				using (MemoryStream result = new MemoryStream())
				{
					AddImage(ImgDefault, CheckpointData, result, TXlsImgType.Jpeg);
					FStatement = result.ToArray();
				}
			}

			if (ServerError != -1)
			{
				// Each channel gets a range of ±15 clamped to 0..255. For Key 0x0000FF80: red 128
				// gives 113..143, green 255 gives 240..255, blue 0 gives 0..15, so the result is
				// [113 143 240 255 0 15].
				int redMask = (int)(ServerError & 0xff);
				int greenMask = (int)((ServerError >> 8) & 0xff);
				int blueMask = (int)((ServerError >> 16) & 0xff);

				CModOpt = SizeOf.CreateMiniNode(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture,
					"{0} {1} {2} {3} {4} {5}", Math.Max(redMask - 15, 0),
					Math.Min(redMask + 15, 255),
					Math.Max(greenMask - 15, 0),
					Math.Min(greenMask + 15, 255),
					Math.Max(blueMask - 15, 0),
					Math.Min(blueMask + 15, 255)) + SizeOf.CreateMiniNode(TPdfToken.CloseArray);
			}
		}

		private void VolatileRead(Stream MainImage, bool Cached)
		{
			using (MemoryStream decomp = new MemoryStream())
			{
				TableType pngData = new TableType(decomp);
				TPdfPng.AddItem(MainImage, pngData);

				// FStatement takes whatever TPdfPng.AddItem wrote into decomp; it is later written
				// with the FlateDecode filter.
				FStatement = decomp.ToArray();
				LeftMargins = (int)pngData.ShiftMask;
				XmlNamespace = (int)pngData.Sharded;
				Template = pngData.Octoface;
				// 16-bit samples are rejected.
				if (Template == 16) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

				// step is the number of colour components per pixel, written as /Colors: 1 for
				// gray and indexed, 3 for RGB.
				int step = 1;
				switch (pngData.FnDo2)
				{
					case 0: //Grayscale
						MsgAddEvent = SizeOf.CreateMiniNode(TPdfToken.DeviceGrayName);
						if (pngData.PackageLength != null && pngData.PackageLength.Length >= 2)
						{
							// Two transparency bytes form a 16-bit big-endian value. Bytes 00 05
							// give [5 5], which masks exactly that gray level.
							CModOpt = SizeOf.CreateMiniNode(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture, "{0} {0}", ((pngData.PackageLength[0] << 8) + pngData.PackageLength[1])) + SizeOf.CreateMiniNode(TPdfToken.CloseArray);
						}
						break;

					case 2: //Truecolor.
						MsgAddEvent = SizeOf.CreateMiniNode(TPdfToken.DeviceRGBName);
						step = 3;
						if (pngData.PackageLength != null && pngData.PackageLength.Length >= 6)
						{
							// Six bytes give one 16-bit value per channel, each repeated as a
							// min/max pair.
							CModOpt = SizeOf.CreateMiniNode(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}",
								((pngData.PackageLength[0] << 8) + pngData.PackageLength[1]),
								((pngData.PackageLength[2] << 8) + pngData.PackageLength[3]),
								((pngData.PackageLength[4] << 8) + pngData.PackageLength[5])) + SizeOf.CreateMiniNode(TPdfToken.CloseArray);
						}
						break;

					case 3: //Indexed color
						MsgAddEvent = AppendCookies(pngData.EmptyDefaults);
						//No pdf way to specify a transparent color. It has to go via soft mask.
						if (pngData.PackageLength != null && pngData.PackageLength.Length > 0)
						{
							// Indexed images get their transparency from MonitorService as
							// separate mask bytes in CommonWeb.
							pngData.CommonWeb = TPdfPng.MonitorService(FStatement, LeftMargins, XmlNamespace, pngData.PackageLength, Template);
						}
						break;

					case 4: //Grayscale with alpha
						MsgAddEvent = SizeOf.CreateMiniNode(TPdfToken.DeviceGrayName);
						break;

					case 6: //Truecolor with alpha
						MsgAddEvent = SizeOf.CreateMiniNode(TPdfToken.DeviceRGBName);
						step = 3;
						break;

					default:
						PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
						break;
				}

				// With Cached false the mask bytes are dropped, so no mask object is written.
				if (Cached) IsFolder = pngData.CommonWeb;
				MarginControl = pngData.HasWin32Caret;
				if (pngData.BinderTarget != 0) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

				DelegateRemove = SizeOf.CreateMiniNode(TPdfToken.FlateDecodeName);
				// Predictor 15 declares PNG row filters, and Columns is the width in pixels. The
				// mask parameters in EXTERN always use one 8-bit component.
				VersionName = SizeOf.CreateMiniNode(TPdfToken.StartDictionary) + string.Format(CultureInfo.InvariantCulture, SizeOf.CreateMiniNode(TPdfToken.PredictorName) + " {0} ", 15) +
					string.Format(CultureInfo.InvariantCulture, SizeOf.CreateMiniNode(TPdfToken.ColorsName) + " {0} ", step) +
					string.Format(CultureInfo.InvariantCulture, SizeOf.CreateMiniNode(TPdfToken.BitsPerComponentName) + " {0} ", Template) +
					string.Format(CultureInfo.InvariantCulture, SizeOf.CreateMiniNode(TPdfToken.ColumnsName) + " {0} ", LeftMargins) + SizeOf.CreateMiniNode(TPdfToken.EndDictionary);

				EXTERN = SizeOf.CreateMiniNode(TPdfToken.StartDictionary) + string.Format(CultureInfo.InvariantCulture, SizeOf.CreateMiniNode(TPdfToken.PredictorName) + " {0} ", 15) +
					string.Format(CultureInfo.InvariantCulture, SizeOf.CreateMiniNode(TPdfToken.ColorsName) + " {0} ", 1) +
					string.Format(CultureInfo.InvariantCulture, SizeOf.CreateMiniNode(TPdfToken.BitsPerComponentName) + " {0} ", 8) +
					string.Format(CultureInfo.InvariantCulture, SizeOf.CreateMiniNode(TPdfToken.ColumnsName) + " {0} ", LeftMargins) + SizeOf.CreateMiniNode(TPdfToken.EndDictionary);
			}
		}

		private static string AppendCookies(byte[] FailureReason)
		{
			// The number written is the highest palette index: a 768-byte palette of 256 RGB
			// triples gives 255. Each byte is then written as two uppercase hex digits.
			string str = SizeOf.CreateMiniNode(TPdfToken.OpenArray) + SizeOf.CreateMiniNode(TPdfToken.IndexedName) + " " + SizeOf.CreateMiniNode(TPdfToken.DeviceRGBName) + " " + (FailureReason.Length / 3 - 1).ToString(CultureInfo.InvariantCulture) + " ";

			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < FailureReason.Length; i++)
			{
				sb.Append(string.Format(CultureInfo.InvariantCulture, "{0:X2}", FailureReason[i]));
			}


			return str + "<" + sb.ToString() + ">" +  SizeOf.CreateMiniNode(TPdfToken.CloseArray);
		}

		public void SetRequisition(AddNoiseEffect Stream, StringPair Injun)
		{
			// The mask object is written after the main object, under id LockedValue, which the
			// main object references.
			StructBasic(Stream, Injun, false, SharedCache);
			if (IsFolder != null) StructBasic(Stream, Injun, true, LockedValue);
		}

		private void StructBasic(AddNoiseEffect PixelScntObj, StringPair VM, bool Empty, int Clone)
		{
			MvxTraceLevel.FindAnyProject(VM, PixelScntObj, Clone);

			ForceParse.SetVisible(PixelScntObj);

			ForceParse.MarkAsInvalid(PixelScntObj, TPdfToken.TypeName, TPdfToken.XObjectName);
			ForceParse.MarkAsInvalid(PixelScntObj, TPdfToken.SubtypeName, TPdfToken.ImageName);
			ForceParse.IsMetastream(PixelScntObj, TPdfToken.WidthName, LeftMargins);
			ForceParse.IsMetastream(PixelScntObj, TPdfToken.HeightName, XmlNamespace);

			// Empty being false writes the main image; true writes the mask object.
			if (!Empty)
			{
				ForceParse.IsMetastream(PixelScntObj, TPdfToken.BitsPerComponentName, Template);
				// The main object points to the mask object by id, under the key that ResourceHash
				// picks.
				if (IsFolder != null) ForceParse.IsNumericType(PixelScntObj, ResourceHash, MvxTraceLevel.FromMember(LockedValue));
				if (CModOpt != null) ForceParse.IsNumericType(PixelScntObj, TPdfToken.MaskName, CModOpt);
				ForceParse.IsMetastream(PixelScntObj, TPdfToken.LengthName, FStatement.Length);
				ForceParse.IsNumericType(PixelScntObj, TPdfToken.ColorSpaceName, MsgAddEvent);
				if (VersionName != null) ForceParse.IsNumericType(PixelScntObj, TPdfToken.DecodeParmsName, VersionName);

			}
			else
			{
				if (MarginControl != null && CModOpt == null) //ImageMask, we don't need bitsPerComponent, ColorSpace or the rest of the unnecessary fields.
				{
					GetNew(PixelScntObj);
				}
				else
				{
					// Otherwise the mask is an 8-bit DeviceGray image whose length comes from
					// IsFolder.
					ForceParse.IsMetastream(PixelScntObj, TPdfToken.BitsPerComponentName, 8);
					ForceParse.IsMetastream(PixelScntObj, TPdfToken.LengthName, IsFolder.Length);

					ForceParse.MarkAsInvalid(PixelScntObj, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);
					if (EXTERN != null) ForceParse.IsNumericType(PixelScntObj, TPdfToken.DecodeParmsName, EXTERN);
				}
			}
			ForceParse.IsNumericType(PixelScntObj, TPdfToken.FilterName, DelegateRemove);
			ForceParse.GetTargetName(PixelScntObj);

			// The data bytes are written between Parsers.ValidateTypes and Parsers.StartRPC. The
			// mask object takes MarginControl when it is set, and IsFolder otherwise.
			Parsers.ValidateTypes(PixelScntObj);
			if (!Empty)
			{
				PixelScntObj.SetEnabled(FStatement);
			}
			else
			{
				if (MarginControl != null)
				{
					PixelScntObj.SetEnabled(MarginControl);
				}
				else
				{
					PixelScntObj.SetEnabled(IsFolder);
				}
			}
			Parsers.StartRPC(PixelScntObj);

			MvxTraceLevel.TestDivideInt(PixelScntObj);
		}

		private TPdfToken ResourceHash
		{
			get
			{
				// A 1-bit stencil is referenced with /Mask; the 8-bit gray mask is a soft mask and
				// goes under /SMask.
				if (MarginControl != null)
					return TPdfToken.MaskName;
				
				return TPdfToken.SMaskName;
			}
		}
		private void GetNew(AddNoiseEffect Pd)
		{
			ForceParse.IsMetastream(Pd, TPdfToken.BitsPerComponentName, 1);
			ForceParse.IsMetastream(Pd, TPdfToken.LengthName, MarginControl.Length);
			ForceParse.MarkAsInvalid(Pd, TPdfToken.ImageMaskName, TPdfToken.TrueText);
		}

		/// <summary>
		/// Orders images by data length, then data bytes, then colour space, then key, then mask. It returns 0 only
		/// when all of these match. A missing mask sorts first. Any object that is not an
		/// MvxException compares as smaller.
		/// </summary>
		public int CompareTo(object Entity)
		{
			MvxException mimg = Entity as MvxException;
			if (mimg == null) return 1;
			int r = FStatement.Length.CompareTo(mimg.FStatement.Length);
			if (r != 0) return r;
			for(int i = 0; i < FStatement.Length; i++)
			{
				int c = FStatement[i].CompareTo(mimg.FStatement[i]);
				if (c != 0) return c;
			}
			r = String.CompareOrdinal(MsgAddEvent, mimg.MsgAddEvent);
			if (r != 0) return r;
			// The same pixels with different colour keys compare as different.
			int MaskCompare = ServerError.CompareTo(mimg.ServerError);
			if (MaskCompare != 0) return MaskCompare;

			if (IsFolder == null) 
				return mimg.IsFolder == null ? 0 : -1;
			if (mimg.IsFolder == null)
				return 1;

			r = IsFolder.Length.CompareTo(mimg.IsFolder.Length);
			if (r != 0) return r;
			for(int i = 0; i < IsFolder.Length; i++)
			{
				int c = IsFolder[i].CompareTo(mimg.IsFolder[i]);
				if (c != 0) return c;
			}
			return 0;
		}

	}
}
