/*
 * Turns an image into PDF image XObject data. PNG streams are decoded directly by TryHandle.
 * JPEGs, or any image when ReadingMode is set, go to TestCast and use DCTDecode. Other images are
 * first re-encoded as PNG and then take the PNG path. EqualsTests writes the image reference and
 * reserves object numbers; InsertItem then writes the image object and, when soft-mask data
 * exists, a mask object that uses those numbers.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.Drawing;
using System.IO;
using System.Globalization;
using System.Drawing.Imaging;

namespace FlexCel.Pdf
{
	internal class TypeVisitor:IComparable
	{
		readonly int ParentGroup;

		/// <summary>
		/// Main stream bytes: compressed pixel rows on the PNG path, or JPEG bytes on the TestCast
		/// path.
		/// </summary>
		byte[] SecParent;
		int ThreadPattern;
		int CLIHeader;
		int MeasureTime;
		string MainName;
		string Decimal32;
		string Director;
		string RouteData;
		string CodeManage;
		/// <summary>
		/// Soft-mask bytes; they are kept only when the constructor's UseXmlEncoding flag is true,
		/// and the JPEG path never sets them.
		/// </summary>
		byte[] PrepareRecord;
		byte[] EButton;

		/// <summary>
		/// Colour-key colour with red in the low byte, then green, then blue; -1 means none.
		/// </summary>
		readonly long LogsCmd;

		/// <summary>
		/// Object numbers for the image and its mask, reserved in EqualsTests and used by
		/// InsertItem.
		/// </summary>
		int IListGeneric;
		int DisposeCalled;

		public TypeVisitor(TUIImage Image, int ImageWriterIndex, Stream ImageData, long AlphaMaskColor, bool ReadingMode, bool UseXmlEncoding, TUIRectangle TargetRect)
		{
			ParentGroup = ImageWriterIndex;
			CodeManage = null;
			PrepareRecord = null;

			LogsCmd = AlphaMaskColor;

			if (ImageData != null && TPdfPng.SendOk(ImageData))
			{
				// Rewound because SendOk may have read from the stream while checking it.
				ImageData.Position = 0;
				TryHandle(ImageData, UseXmlEncoding);
			}
			else
			{
				TUIImage myImage = Image;
				try
				{
					if (Image == null && ImageData != null)
					{
						ImageData.Position = 0;
						myImage = TUIImage.FromStream(ImageData);
					}

					if (ReadingMode || myImage.RawFormat == TXlsImgType.Jpeg)
					{
						TestCast(myImage, ImageData, TargetRect);
						// Returning inside the try still runs the finally block, so a temporary
						// image is disposed on this path too.
						return;
					}

					GetListOfTags(myImage, UseXmlEncoding, TargetRect);
				}
				finally
				{
					// Only an image loaded here from the stream is disposed; the caller's Image is
					// left to the caller.
					if (myImage != null && myImage != Image)
						myImage.Dispose();
				}
			}
		}

		void GetListOfTags(TUIImage Bitmap, bool LogUsername, TUIRectangle Transparency)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				// Saving to PNG first means every non-JPEG image ends up on the single PNG
				// decoding path.
				AssertMotion(Bitmap, Transparency, ms, TXlsImgType.Png);
				
				ms.Position = 0;
				TryHandle(ms, LogUsername);
			}
		}

		private static void AssertMotion(TUIImage Bitmap, TUIRectangle TargetRect, MemoryStream ms, TXlsImgType ImageFormat)
		{
			if (Bitmap.IsMetafile)
			{
				// Metafiles have no pixels of their own, so they are rasterised to TargetRect
				// before saving.
				using (TUIImage Image = Bitmap.RasterMetafile(TargetRect))
					Image.Save(ms, ImageFormat);
			}
			else
				Bitmap.Save(ms, ImageFormat);
		}

		private void TestCast(TUIImage Image, Stream ImageData, TUIRectangle TargetRect)
		{
			MemoryStream ms = ImageData as MemoryStream;
			// Only a MemoryStream holding a JPEG can be reused as is; any other source is re-encoded as JPEG
			// below.
			SecParent = ms != null && Image.RawFormat == TXlsImgType.Jpeg? ms.ToArray(): null;
			MeasureTime = 8;
			// DCT data needs no predictor parameters, so both DecodeParms strings are cleared.
			Director = null;
			RouteData = null;

			if (Image.Is8bitGrayscale)
				MainName = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
			else
				MainName = TPdfTokens.GetString(TPdfToken.DeviceRGBName);

			Decimal32 = TPdfTokens.GetString(TPdfToken.DCTDecodeName);
			ThreadPattern = checked((int)Image.Width);
			CLIHeader = checked((int)Image.Height);

			if (SecParent == null)
			{
				using (MemoryStream jpegStream = new MemoryStream())
				{
					AssertMotion(Image, TargetRect, jpegStream, TXlsImgType.Jpeg);
					SecParent = jpegStream.ToArray();
				}
			}

			long mval = LogsCmd;
			if (mval == -1) return;

			int r = checked((int)((mval & 0xFF)));
			// Each >>= shifts mval itself, so the next mask reads the next byte. For example,
			// 0x0000FF gives r 255, g 0, b 0.
			int g = checked((int)(((mval >>= 8) & 0xFF)));
			int b = checked((int)(((mval >>= 8) & 0xFF)));

			int rmask = r; int gmask = g; int bmask = b;

			// Each channel is widened by ±15 and clamped to 0..255, so 255,0,0 becomes [240 255 0
			// 15 0 15].
			const int cmask = 15;
			//Transparency fuzz.

			CodeManage = TPdfTokens.GetString(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}", 
				Math.Max(rmask - cmask, 0), Math.Min(rmask + cmask, 0xFF), 
				Math.Max(gmask - cmask, 0), Math.Min(gmask + cmask, 0xFF), 
				Math.Max(bmask - cmask, 0), Math.Min(bmask + cmask, 0xFF)) + TPdfTokens.GetString(TPdfToken.CloseArray);
		}

		private void TryHandle(Stream Stream, bool UseXmlEncoding)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				ViewInput SpanInput = new ViewInput(ms);

				// Decodes the PNG stream into ms and fills SpanInput with its size, format and any
				// mask data.
				TPdfPng.ResolveForIL(Stream, SpanInput);

				// This is set before the switch because case 3 passes SecParent, width, height and
				// bit depth to UploadStreams.
				SecParent = ms.ToArray();
				ThreadPattern = checked((int)SpanInput.GetValueMethod);
				CLIHeader = checked((int)SpanInput.InXmlCloseTag);
				MeasureTime = SpanInput.MouseDevice;

				// 16-bit samples are rejected; only the depths that TryHandle accepts reach the
				// dictionaries below.
				if (MeasureTime == 16) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
				int components = 1;

				// The cases match the PNG colour types: 0 grey, 2 RGB, 3 palette, 4 grey with
				// alpha, 6 RGB with alpha; any other value throws.
				switch (SpanInput.PopAll)
				{

					case 0:
						MainName = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
						if (SpanInput.ReferenceRef != null && SpanInput.ReferenceRef.Length >= 2)
						{
							// A two-byte big-endian grey value becomes an exact key range; the
							// bytes 0x01,0x2C give [300 300].
							int mask0 = checked((SpanInput.ReferenceRef[0] << 8) + SpanInput.ReferenceRef[1]);
							CodeManage = TPdfTokens.GetString(TPdfToken.OpenArray) + string.Format(CultureInfo.InvariantCulture, "{0} {0}", mask0) + TPdfTokens.GetString(TPdfToken.CloseArray);
						}
						break;

					case 2:
						MainName = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
						components = 3;

						if (SpanInput.ReferenceRef != null && SpanInput.ReferenceRef.Length >= 6)
						{
							// Each channel's two-byte value masks exactly that value, as a min/max
							// pair per channel.
							int rmask = (SpanInput.ReferenceRef[0] << 8) + SpanInput.ReferenceRef[1];
							int gmask = (SpanInput.ReferenceRef[2] << 8) + SpanInput.ReferenceRef[3];
							int bmask = (SpanInput.ReferenceRef[4] << 8) + SpanInput.ReferenceRef[5];
							
							CodeManage = TPdfTokens.GetString(TPdfToken.OpenArray) + checked(string.Format(CultureInfo.InvariantCulture, "{0} {0} {1} {1} {2} {2}",
								rmask, gmask, bmask)) + TPdfTokens.GetString(TPdfToken.CloseArray);
						}
						break;

					case 3:						
						// For palette images, alpha data comes from UploadStreams when
						// ReferenceRef has entries, and it is used below only if UseXmlEncoding is
						// set.
						MainName = BoundingBox(SpanInput.Release);
						if (SpanInput.ReferenceRef != null && SpanInput.ReferenceRef.Length > 0)

							SpanInput.LabelOutput = TPdfPng.UploadStreams(
								SecParent,
								ThreadPattern,
								CLIHeader,
								SpanInput.ReferenceRef,
								MeasureTime);

						break;

					case 4:
						MainName = TPdfTokens.GetString(TPdfToken.DeviceGrayName);
						break;

					case 6:
						MainName = TPdfTokens.GetString(TPdfToken.DeviceRGBName);
						components = 3;
						break;

					default:
						PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
						break;

				}

				if (UseXmlEncoding)
					PrepareRecord = SpanInput.LabelOutput;

				EButton = SpanInput.BlacklistHosts;

				if (SpanInput.KeepCursor != 0)
					PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

				Decimal32 = TPdfTokens.GetString(TPdfToken.FlateDecodeName);
				// Predictor 15 tells the reader that rows carry PNG filter bytes. Colors counts
				// colour channels only: 1 for grey and palette, 3 for RGB.
				Director = TPdfTokens.GetString(TPdfToken.StartDictionary) +
					string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15) +
					string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", components) +
					string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", MeasureTime) +
					string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", ThreadPattern) +
					TPdfTokens.GetString(TPdfToken.EndDictionary);

				// The soft mask is always one 8-bit channel with the same number of columns as the
				// image.
				RouteData = TPdfTokens.GetString(TPdfToken.StartDictionary) +
					string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.PredictorName) + " {0} ", 15) +
					string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColorsName) + " {0} ", 1) +
					string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.BitsPerComponentName) + " {0} ", 8) +
					string.Format(CultureInfo.InvariantCulture, TPdfTokens.GetString(TPdfToken.ColumnsName) + " {0} ", ThreadPattern) +
					TPdfTokens.GetString(TPdfToken.EndDictionary);
			}
		}

		/// <summary>
		/// Given a series of 24-bit RGB values, creates an indexed color space for the image.
		/// </summary>
		private static string BoundingBox(byte[] ResponseLength)
		{
			// The highest palette index is entries minus one; a 6-byte palette gives 6/3-1 = 1.
			string cs = TPdfTokens.GetString(TPdfToken.OpenArray) + TPdfTokens.GetString(TPdfToken.IndexedName) + " " + TPdfTokens.GetString(TPdfToken.DeviceRGBName) + " " +
				string.Format(CultureInfo.InvariantCulture, "{0}", checked(ResponseLength.Length / 3 - 1)) + " ";

			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < ResponseLength.Length; i++)
			{
				// Bytes are written as two uppercase hex digits each, so FF 00 00 00 FF 00 becomes
				// FF000000FF00.
				sb.Append(string.Format(CultureInfo.InvariantCulture, "{0:X2}", ResponseLength[i]));
			}


			return cs + "<" + sb.ToString() + ">" + TPdfTokens.GetString(TPdfToken.CloseArray);
		}
		#region Printing


		public void EqualsTests(PortFinder Subdomain, SimpleMessage Initializers)
		{
			// Writes the image name (prefix plus ParentGroup) and then its object reference.
			_FILETIME.CharNoCast(Subdomain, TPdfTokens.GetString(TPdfToken.ImgPrefix) + ParentGroup.ToString(CultureInfo.InvariantCulture) + " ");

			if (IListGeneric <= 0)
				IListGeneric = Initializers.GitLocalConfig();
			ZoomTool.BitXor(Subdomain, IListGeneric);

			// The mask number is reserved now so the main image dictionary can refer to it before
			// the mask object is written.
			if (PrepareRecord != null && DisposeCalled <= 0)
				DisposeCalled = Initializers.GitLocalConfig();
		}

		public void SetBufferBlock(PortFinder Manager)
		{
			// Paints the image by name; it assumes the name is bound in the current resources.
			_FILETIME.FromExpression(Manager, TPdfTokens.GetString(TPdfToken.ImgPrefix) + ParentGroup.ToString(CultureInfo.InvariantCulture) + " " + TPdfTokens.GetString(TPdfToken.CommandDo));
		}

		public void InsertItem(PortFinder Int64Value, SimpleMessage CanEvaluate)
		{
			// The main image is written first; the mask object follows only when soft-mask data
			// exists.
			GetDisplayName(Int64Value, CanEvaluate, false, IListGeneric);

			if (PrepareRecord != null)
			{
				GetDisplayName(Int64Value, CanEvaluate, true, DisposeCalled);
			}
		}

		private void GetDisplayName(PortFinder PInvokeInfo, SimpleMessage ReplyEmails, bool InfoMessages, int AsBsonSymbol)
		{
			ZoomTool.CreateAsync(ReplyEmails, PInvokeInfo, AsBsonSymbol);
			CaseStatement.ResumeJob(PInvokeInfo);

			CaseStatement.JsonInput3(PInvokeInfo, TPdfToken.TypeName, TPdfToken.XObjectName);
			CaseStatement.JsonInput3(PInvokeInfo, TPdfToken.SubtypeName, TPdfToken.ImageName);

			CaseStatement.EnterRunning(PInvokeInfo, TPdfToken.WidthName, ThreadPattern);
			CaseStatement.EnterRunning(PInvokeInfo, TPdfToken.HeightName, CLIHeader);

			if (!InfoMessages)
			{
				CaseStatement.EnterRunning(PInvokeInfo, TPdfToken.BitsPerComponentName, MeasureTime);

				if (PrepareRecord != null)
					CaseStatement.EnumTest(PInvokeInfo, DirectlyToMe, ZoomTool.TriggerFired(DisposeCalled));

				if (CodeManage != null)
					CaseStatement.EnumTest(PInvokeInfo, TPdfToken.MaskName, CodeManage);

				CaseStatement.EnterRunning(PInvokeInfo, TPdfToken.LengthName, SecParent.Length);
				CaseStatement.EnumTest(PInvokeInfo, TPdfToken.ColorSpaceName, MainName);

				if (Director != null)
					CaseStatement.EnumTest(PInvokeInfo, TPdfToken.DecodeParmsName, Director);
			}
			else
			{
				// With 1-bit mask data and no colour key, the mask is written as a stencil;
				// otherwise it is an 8-bit grey soft mask built from PrepareRecord.
				if (EButton != null && CodeManage == null)
				{
					BuildPipeline(PInvokeInfo);
				}
				else
				{
					CaseStatement.EnterRunning(PInvokeInfo, TPdfToken.BitsPerComponentName, 8);
					CaseStatement.EnterRunning(PInvokeInfo, TPdfToken.LengthName, PrepareRecord.Length);
					CaseStatement.JsonInput3(PInvokeInfo, TPdfToken.ColorSpaceName, TPdfToken.DeviceGrayName);

					if (RouteData != null)
						CaseStatement.EnumTest(PInvokeInfo, TPdfToken.DecodeParmsName, RouteData);
				}
			}

			// Both objects get the same filter as the main image.
			CaseStatement.EnumTest(PInvokeInfo, TPdfToken.FilterName, Decimal32);

			CaseStatement.ChooseNextTest(PInvokeInfo);
			GoodDest.NDCBottomTest(PInvokeInfo);

			// The stream bytes are chosen separately: SecParent for the image, then EButton when
			// it exists, otherwise PrepareRecord.
			if (!InfoMessages)
				PInvokeInfo.Generate(SecParent);
			else if (EButton != null) 
				PInvokeInfo.Generate(EButton);
			else
				PInvokeInfo.Generate(PrepareRecord);

			GoodDest.GenerateClass(PInvokeInfo);
			ZoomTool.TestFindModulo(PInvokeInfo);
		}


		private TPdfToken DirectlyToMe
		{
			get
			{
				// A 1-bit stencil mask goes under the Mask key; a soft mask goes under SMask.
				if (EButton != null)
					return TPdfToken.MaskName;
				else
					return TPdfToken.SMaskName;
			}
		}

		private void BuildPipeline(PortFinder ReflectedType)
		{
			// One bit per sample with ImageMask true turns the data into a stencil: set bits paint
			// and clear bits do not.
			CaseStatement.EnterRunning(ReflectedType, TPdfToken.BitsPerComponentName, 1);
			CaseStatement.EnterRunning(ReflectedType, TPdfToken.LengthName, EButton.Length);
			CaseStatement.JsonInput3(ReflectedType, TPdfToken.ImageMaskName, TPdfToken.TrueText);
		}

		#endregion

		#region IComparable Members

		/// <summary>
		/// Compares to another image, so a pdf can reuse it
		/// </summary>
		public int CompareTo(object VimBufferData)
		{
			TypeVisitor im = VimBufferData as TypeVisitor;
			// Anything that is not a TypeVisitor sorts after this image.
			if (im == null) return 1;

			// Orders by data length, then bytes, then colour space, then colour key, then mask data, so equal images
			// can share one PDF object.
			int s = SecParent.Length.CompareTo(im.SecParent.Length);
			if (s != 0) return s;

			for (int i = 0; i < SecParent.Length; i++)
			{
				int d = SecParent[i].CompareTo(im.SecParent[i]);
				if (d != 0) return d;
			}
			s = String.CompareOrdinal(MainName, im.MainName);
			if (s != 0) return s;
			// ParentGroup is not compared, so images with equal data but different indexes compare
			// equal.
			s = LogsCmd.CompareTo(im.LogsCmd);
			if (s != 0) return s;


			// An image without a soft mask sorts before one with a soft mask; two without masks
			// are equal at this point.
			if (PrepareRecord == null)
			{
				if (im.PrepareRecord != null) return -1;
				return 0;
			}
			if (im.PrepareRecord == null) return 1;

			s = PrepareRecord.Length.CompareTo(im.PrepareRecord.Length);
			if (s != 0) return s;

			for (int i = 0; i < PrepareRecord.Length; i++)
			{
				int d = PrepareRecord[i].CompareTo(im.PrepareRecord[i]);
				if (d != 0) return d;
			}


			return 0;
		}

		#endregion
	}
}
