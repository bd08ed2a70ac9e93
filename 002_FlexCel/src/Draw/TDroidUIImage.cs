using System;
using System.IO;
using FlexCel.Core;
using SysConvert = System.Convert;
using Android.Graphics;

#nullable disable
#pragma warning disable CS3001
namespace FlexCel.Draw
{
	internal static class DroidBitmapConstructor
	{
		public static TUIImage CreateBitmap(int width, int height, ImageColorDepth aPixelFormat, double hres, double vres)
		{
			// Zero or negative sizes are raised to 1, because Android rejects bitmaps that are
			// empty.
			if (width <= 0) width = 1;
			if (height <= 0) height = 1;
            Bitmap img = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
			return new TDroidUIImage(img);
		}
	}

	/// <summary>
	/// Android Esclusive.
	/// </summary>
	public class TDroidUIImage : TUIImage
	{
		private Bitmap FImage;
		private readonly TXlsImgType FImageType;

		/// <summary>
		/// The bitmap is taken without copying and is disposed with this object. The type is
		/// reported as Png whatever the source was.
		/// </summary>
		[CLSCompliant(false)] public TDroidUIImage(Bitmap aImage)
		{
			FImage = aImage;
			FImageType = TXlsImgType.Png;
		}

		public TDroidUIImage(Stream aStream)
		{
			// Sniffing the format moves the stream, so it is rewound before decoding. The stream
			// must be seekable.
			FImageType = ImageUtils.GetImageType(aStream);
			aStream.Position = 0;
			BitmapFactory.Options opt = new BitmapFactory.Options();
			FImage = BitmapFactory.DecodeStream(aStream, null, opt);
			
			if (FImage == null) FImage = Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888); //for not supported image types. We just return a blank image.
		}

		/// <include file='CommonDocs.xml' path='docs/Width/*'/>
		public override double Width 
		{
			get 
			{
				return FImage.Width;
			}
		}

		/// <summary>
		/// Width of the image in points (72 dpi). Used to size rasterized metafiles to a similar size independently of the destination.
		/// </summary>
		public override double WidthInPoints 
		{
			get
			{
				// Pixels are converted to points at the configured reading DPI, or at 96 DPI when
				// that is 0. For example, 96 px comes to 72 pt.
				if (FlexCelConfig.DpiForReadingImages != 0)
					return Width * 72 / FlexCelConfig.DpiForReadingImages;

				return Width * 72 / 96;
			}
		}

		/// <include file='CommonDocs.xml' path='docs/Height/*'/>
		public override double Height
		{
			get 
			{
				return FImage.Height;
			}
		}
         /// <summary>
        /// Height of the image in points (72 dpi). Used to size rasterized metafiles to a similar size independently of the destination.
        /// </summary>
        public override double HeightInPoints
		{
			get
			{
				if (FlexCelConfig.DpiForReadingImages != 0)
					return Height * 72 / FlexCelConfig.DpiForReadingImages;

				return Height * 72 / 96;
			}
		}

		/// <summary>
		/// Indicates the image format of the actual image data.
		/// </summary>
		/// <remarks>If this image is a metafile, you need to call SaveToStream() to know how it will be stored on file.</remarks>
		public override TXlsImgType RawFormat
		{
			get 
			{
				return FImageType;
			}

		}

		/// <summary>
		/// Serializes the image into the specified Stream object.
		/// </summary>
		/// <remarks>If ImgType is Jpeg, the image is saved in Jpeg format. Any other ImgType is saved in Png format.<br></br>
		/// If you need a different output format, use any of the other ImageEncoders available like JpegEncoder or BmpEncoder.
		/// </remarks>
		/// <param name="outMs">Stream where the image will be saved to.</param>
		/// <param name="ImgType">Output format.</param>
		/// <returns>The type of the stored image: Jpeg if ImgType is Jpeg, Png otherwise.</returns>
		public override TXlsImgType Save(Stream outMs, TXlsImgType ImgType)
		{
			if (ImgType == TXlsImgType.Jpeg)
			{
				// Quality 100 is the highest JPEG quality; PNG ignores the quality value.
				if (!FImage.Compress(Bitmap.CompressFormat.Jpeg, 100, outMs))
					throw new Exception("Error saving file");

				return TXlsImgType.Jpeg;
			}
			else
			{
				if (!FImage.Compress(Bitmap.CompressFormat.Png, 100, outMs))
					throw new Exception("Error saving file");

				return TXlsImgType.Png;
			}
		}

		/// <summary>
		/// Copies srcRect from this image into a new bitmap. Parts of srcRect outside the image
		/// stay transparent, and the colour filters are applied only when ChangedParams is set.
		/// </summary>
		internal override TUIImage GetImageWithAtts(TUIRectangle srcRect, long transparentColor, int brightness, int contrast, int gamma, TUIColor shadowColor, bool ChangedParams)
		{
			Bitmap bmp = Bitmap.CreateBitmap(SysConvert.ToInt32(srcRect.Width), SysConvert.ToInt32(srcRect.Height), Bitmap.Config.Argb8888);

			try
			{
				Paint pt = null;
				try
				{
					using (Canvas cv = new Canvas(bmp))
					{
						using (Android.Graphics.Rect dest = DroidUtils.Rectangle(SysConvert.ToInt32(srcRect.Left), SysConvert.ToInt32(srcRect.Top), SysConvert.ToInt32(srcRect.Width), SysConvert.ToInt32(srcRect.Height)))
						{
							// A negative origin means the area starts left of or above the image.
							// The destination is then shifted by that amount, so for Left = -5 the
							// copy starts at x = 5 in the new bitmap.
							int cropLeft = 0 - dest.Left;
							if (cropLeft < 0) cropLeft = 0;
							int cropTop = 0 - dest.Top;
							if (cropTop < 0) cropTop = 0;

							using (Android.Graphics.Rect dest2 = DroidUtils.Rectangle(cropLeft, cropTop, Math.Min(SysConvert.ToInt32(FImage.Width), dest.Width() + cropLeft), Math.Min(SysConvert.ToInt32(FImage.Height), dest.Height() + cropTop)))
							{
								using (Android.Graphics.Rect src = DroidUtils.Rectangle(Math.Max(0, dest.Left), Math.Max(0, dest.Top),
									Math.Min(SysConvert.ToInt32(FImage.Width), dest.Width() + cropLeft), Math.Min(SysConvert.ToInt32(FImage.Height), dest.Height() + cropTop)))
								{
									if (ChangedParams)
									{
										// A shadow colour takes precedence over brightness and
										// contrast; the two are never combined.
										if (shadowColor != TUIColor.Empty) MakeImageGray(ref pt, shadowColor);
										else AdjustImage(ref pt, brightness, contrast);
									}

									cv.DrawBitmap(FImage, src, dest2, pt);
								}
							}
						}
					}
				}
				finally
				{
					if (pt != null) pt.Dispose();
				}
			}
			catch
			{
				if (bmp != null) bmp.Dispose();
				throw;
			}

			return new TDroidUIImage(bmp);
		}

		public TUIImage Clone()
		{
			Bitmap bmp = null;
			using (Bitmap.Config cg = FImage.GetConfig())
			{	if (FImage != null) bmp = FImage.Copy(cg, true);}

			return new TDroidUIImage(bmp);
		}

		/// <summary>
		/// Converts the image to a 1 bit per pixel image.
		/// </summary>
		/// <returns>An image where every pixel is converted to black or white, without gray intermediate values.</returns>
		public override TUIImage ConvertToBiLevel()
		{
			// A gain of 100000 with an offset of -50000*255 pushes each channel above 0.5 to 255
			// and each channel below it to 0, giving pure black or white per channel. Alpha is
			// left unchanged.
			float contrast = -0.5f;
			float f = 100000.0f;
			float cfVal = contrast * f;

			// Android color matrix below only has 4 rows acting on the input: R, G, B, and A,
			// to produce R', G', B', and A' as output.
			// Omits the cfVal * 255 constant contribution to A'
			float[] cm = new float[]
			{
				f,  0,  0, 0, cfVal*255,
				0,  f,  0, 0, cfVal*255,
				0,  0,  f, 0, cfVal*255,
				0,  0,  0, 1, 0
			};

			return ConvertImage(cm);
		}

		/// <summary>
		/// Converts the image to a 8 bit per pixel grayscale image.
		/// </summary>
		/// <returns>An image where every pixel is converted to histogram equalized color (gray).</returns>
		public override TUIImage ConvertToGrayscale()
		{
			// Android color matrix below only has 4 rows acting on red (R), green (G),
			// blue (B), and alpha(A) to produce a new R, G, B, and A values.
			const float r = 0.3f;
			const float g = 0.59f;
			const float b = 0.11f;

			float[] cm = new float[]
			{
				r,  g,  b, 0, 0,
				r,  g,  b, 0, 0,
				r,  g,  b, 0, 0,
				0,  0,  0,  1, 0
			};

			return ConvertImage(cm);
		}

		private TUIImage ConvertImage(float[] cm)
		{
			using (ColorMatrixColorFilter filter = new ColorMatrixColorFilter(cm))
			{
				Bitmap bmp = Bitmap.CreateBitmap(FImage.Width, FImage.Height, Bitmap.Config.Argb8888);
				try
				{
					// The density is copied so the new bitmap keeps the same physical size as the
					// source.
					bmp.Density = this.FImage.Density;

					using (Canvas c = new Canvas(bmp))
					{
						using (Paint paint = new Paint(PaintFlags.FilterBitmap))
						{
							paint.SetColorFilter(filter);

							c.DrawBitmap(this.FImage,
								0, 0,
								paint);
						}
					}
				}
				catch
				{
					bmp.Dispose();
					throw;
				}

				return new TDroidUIImage(bmp);

			}
		}

		/// <summary>
		/// Converts the image to a 1 bit per pixel image with halftone dither.
		/// </summary>
		/// <returns>An image where colors of the image aproximated using a halftone dither.</returns>
		public override TUIImage ConvertToBWDither()
		{
			return ConvertToGrayscale();
		}


		/// <summary>
		/// Converts the image to 8 bit color image (using the WebColors palette).
		/// </summary>
		/// <returns>An image where colors are replaced by colors on the WebColor palette.</returns>
		public override TUIImage ConvertTo256Colors()
		{
			return Clone();
		}

		/// <summary>
		/// Gets a flag indicating if the image is a vector image based on any of the Metafile formats.
		/// </summary>
		public override bool IsMetafile
		{
			get {return false;}
		}

		/// <summary>
		/// Creates a TUIImage from an image that may be a vector Metafile
		/// </summary>
		/// <param name="Coords"></param>
		/// <returns></returns>
		public override TUIImage RasterMetafile(TUIRectangle Coords)
		{
			return Clone();
		}

		internal override TUIImage GetTextureBitmap(TUIImageAttributes Attr)
		{
			if (Attr == null)
			{
				using( Bitmap.Config cfg = FImage.GetConfig())
				{
					return new TDroidUIImage(FImage.Copy(cfg,true));
				}
			}
			
			Bitmap bmp = null;
			try 
			{
				bmp = Bitmap.CreateBitmap(FImage.Width, FImage.Height, Bitmap.Config.Argb8888);
				bmp.Density = FImage.Density;
				using (Canvas c = new Canvas(bmp))
				{
					c.DrawBitmap(FImage, null, new Android.Graphics.Rect(0, 0, FImage.Width, FImage.Height), ((TDroidUIImageAttributes)Attr).Handle);
					return new TDroidUIImage(bmp);
				}
			}
			catch 
			{
				if (bmp != null) bmp.Dispose();
				throw;
			}

		}

		public override bool Is8bitGrayscale
		{
			get {return false;}
		}

		/// <summary>
		/// Starts saving a multipage image.
		/// </summary>
		/// <param name="outStream">Stream to save the image to.</param>
		/// <param name="ExportType">Type of File.</param>
		/// <param name="totalPages">Total number of pages in the file.</param>
		/// <returns>A Multipage Saver that will accept pages added with TMultiPageSaver.AddPage.<br></br>
		/// Use the Dispose() method to save the file.</returns>
		public override TUIMultiPageSaver SaveStart(Stream outStream, ImageExportType ExportType, int totalPages)
		{
			throw new NotImplementedException("Multipage Tiff is not supported in this platform.");
		}

	#region Android Exclusive
		/// <summary>
		/// Android Only. Backward Compatibility.
		/// </summary>
		[CLSCompliant(false)] public Bitmap Handle
		{
			get {return FImage;}
		}
	#endregion

	#region IDisposable Members
	 
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (FImage != null) FImage.Dispose();
				FImage = null;
			}
		}
	#endregion

		[CLSCompliant(false)] public static void AdjustImage(ref Paint imgAtt, int brightness, int contrast)
		{
			// A null paint is created on demand; the caller owns the paint and must dispose it.
			if (imgAtt == null) imgAtt = new Paint(PaintFlags.FilterBitmap);
			// Contrast is given in 1/65536 units, so 65536 means a gain of 1. Brightness is given
			// in 1/32768 units.
			double cnt = contrast / 65536d;
			double brt = brightness / 32768d;
			
			//calculate brightness offsets.
			double dt = 0.5 * (brt - 1);
			double dh = 0.5 * (brt + 1);
			// The offset keeps mid-grey anchored when the contrast changes. With cnt = 1 and brt =
			// 0 it is -0.5 + 0.5 = 0, so the image is unchanged.
			double of = cnt * dt + dh;

			ColorMatrixColorFilter filter = new ColorMatrixColorFilter(
				new float[] {(float)cnt, 0,          0, 0 ,  (float)of * 255,
							    0 , (float)cnt,      0, 0 ,  (float)of * 255,
							    0 , 0 ,       (float)cnt, 0 ,  (float)of * 255,
							    0 , 0 ,       0, 			1 ,  0});

			imgAtt.SetColorFilter(filter);
		}

		[CLSCompliant(false)] public static void MakeImageGray(ref Paint imgAtt, TUIColor shadowColor)
		{
			if (imgAtt == null) imgAtt = new Paint(PaintFlags.FilterBitmap);

			// Every pixel takes the shadow RGB, and only the alpha, scaled by the shadow's alpha,
			// is kept, producing a solid silhouette.
			ColorMatrixColorFilter filter = new ColorMatrixColorFilter(
				new float[] {0 , 0 ,       0, 0 ,  shadowColor.R,
								0 , 0 ,       0, 0 ,  shadowColor.G,
								0 , 0 ,       0, 0 ,  shadowColor.B,
								0 , 0 ,       0, 			shadowColor.A / 255f ,  0});

			imgAtt.SetColorFilter(filter);
		}

		[CLSCompliant(false)] public static void MakeTransparent(ref Paint imgAtt, double Opacity)
		{
			if (imgAtt == null) imgAtt = new Paint(PaintFlags.FilterBitmap);

			ColorMatrixColorFilter filter = new ColorMatrixColorFilter(
				new float[] {1 , 0 ,       0, 0 ,  0,
								0 , 1 ,       0, 0 ,  0,
								0 , 0 ,       1, 0 ,  0,
								0 , 0 ,       0, 			(float)Opacity ,  0});

			imgAtt.SetColorFilter(filter);
		}

		[CLSCompliant(false)] public static void ColorImage(ref Paint imgAtt, TUIColor bgColor, TUIColor fgColor)
		{
			if (imgAtt == null) imgAtt = new Paint(PaintFlags.FilterBitmap);

            float fgr = fgColor.R / 255f;
            float bgr = bgColor.R / 255f;
            float fgg = fgColor.G / 255f;
            float bgg = bgColor.G / 255f;
            float fgb = fgColor.B / 255f;
            float bgb = bgColor.B / 255f;
            float fga = fgColor.A / 255f;
            float bga = bgColor.A / 255f;

			// Maps each channel linearly so that 0 gives the background colour and 255 gives the
			// foreground colour. For example, a bg R of 0 and a fg R of 255 give a gain of 1 and
			// an offset of 0.
			ColorMatrixColorFilter filter = new ColorMatrixColorFilter(
				new float[] {fgr - bgr , 0 ,       0,      0 ,  bgr * 255,
								0 ,    fgg - bgg ,       0, 0 ,  bgg * 255,
								0 ,    0 ,        fgb - bgb, 0 ,  bgb * 255,
								0 , 0 ,       0, 				fga - bga ,  bga * 255});

			imgAtt.SetColorFilter(filter);

		}
	}
}
