using System;
using System.Collections.Generic;
using FlexCel.Report;
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.Render;
#if(XAMARINMAC)
using CoreGraphics;
using AppKit;
using Foundation;
using System.IO;
using CoreImage;
using ImageIO;
using System.Runtime.Versioning;
using CoreText;
#endif
#if(MONOMAC && !XAMARINMAC)
using MonoMac.CoreGraphics;
using MonoMac.AppKit;
using MonoMac.Foundation;
using System.IO;
using MonoMac.CoreImage;
using MonoMac.ImageIO;
using System.Runtime.Versioning;
#endif
namespace FlexCel.Draw
{
#if(XAMARINMAC || MONOMAC)
	public class TOSXUIImageAttributes: TUIImageAttributes
	{
		private float[][] FColorMatrix;
		private TUIColor FColorKey;

		internal TOSXUIImageAttributes(): base()
		{
			FColorKey = TUIColor.Empty;
		}

		public void SetColorMatrix(float[][] rm)
		{
			FColorMatrix = rm;
		}

		private CIColorMatrix GetColorMatrixFilter()
		{
			return new CIColorMatrix()
			{
				RVector = new CIVector((nfloat)FColorMatrix[0][0], (nfloat)FColorMatrix[0][1], (nfloat)FColorMatrix[0][2], (nfloat)FColorMatrix[0][3]),
				GVector = new CIVector((nfloat)FColorMatrix[1][0], (nfloat)FColorMatrix[1][1], (nfloat)FColorMatrix[1][2], (nfloat)FColorMatrix[1][3]),
				BVector = new CIVector((nfloat)FColorMatrix[2][0], (nfloat)FColorMatrix[2][1], (nfloat)FColorMatrix[2][2], (nfloat)FColorMatrix[2][3]),
				AVector = new CIVector((nfloat)FColorMatrix[3][0], (nfloat)FColorMatrix[3][1], (nfloat)FColorMatrix[3][2], (nfloat)FColorMatrix[3][3]),
				BiasVector = new CIVector((nfloat)FColorMatrix[4][0], (nfloat)FColorMatrix[4][1], (nfloat)FColorMatrix[4][2], (nfloat)FColorMatrix[4][3]),
			};
		}

		private CIColorCube GetColorKeyFilter()
		{
			var ret = new CIColorCube();
			//Color Cube Filter
			float[] cube_data = new float[64 * 64 * 64 * 4]; 

			{
				for (int z = 0; z < 64; z++)
				{
					double blueValue = ((double)z / (64 - 1));
					for (int y = 0; y < 64; y++)
					{
						double greenValue = ((double)y / (64 - 1));
						for (int x = 0; x < 64; x++)
						{
							double redValue = ((double)x / (64 - 1));

							double currAlpha = ((FColorKey.R >= x*4) && (FColorKey.R < (x*4) + 4)
								&& (FColorKey.G >= y*4) && (FColorKey.G < (y*4) + 4)
								&& (FColorKey.B >= z*4) && (FColorKey.B < (z*4) + 4))
								? 0: 1;
							cube_data[(z * 64 * 64 * 4) + (y * 64 * 4) + (x * 4)] = (float)(redValue * currAlpha);
							cube_data[(z * 64 * 64 * 4) + (y * 64 * 4) + (x * 4) + 1] = (float)(greenValue * currAlpha);
							cube_data[(z * 64 * 64 * 4) + (y * 64 * 4) + (x * 4) + 2] = (float)(blueValue * currAlpha);
							cube_data[(z * 64 * 64 * 4) + (y * 64 * 4) + (x * 4) + 3] = (float)currAlpha;
						}
					}
				}
			}

			var d = new byte[cube_data.Length * 4];
			Buffer.BlockCopy(cube_data, 0, d, 0, d.Length);

			var cubeData = NSData.FromArray(d);

			ret.CubeDimension = 64;
			ret.CubeData = cubeData;

			return ret;
		}

		public void SetColorKey(TUIColor tcl)
		{
			FColorKey = tcl;
		}

		internal CGImage Apply(CGImage sourceImg)
		{
			using (var sourceImage = new CIImage(sourceImg))
			{
				var options = new CIContextOptions();
				options.UseSoftwareRenderer = true;
				options.OutputColorSpace = CGColorSpace.CreateDeviceRGB();
				options.WorkingColorSpace = CGColorSpace.CreateDeviceRGB();

				using (var context = new CIContext(options))
				{
					CIImage img = sourceImage;
					if (HasColorKeyFilter())
						using (var ck = GetColorKeyFilter())
						{
							ck.InputImage = img;
							img = ck.OutputImage;
						}
					if (HasColorMatrixFilter())
						using (var cm = GetColorMatrixFilter())
						{
							cm.InputImage = img;
							img = cm.OutputImage;
						}

					return context.CreateCGImage(img, sourceImage.Extent);
				}
			}
		}

		private bool HasColorMatrixFilter()
		{
			return FColorMatrix != null;
		}

		private bool HasColorKeyFilter()
		{
			return FColorKey.IsEmpty == false;
		}
	}

	static class OSXBitmapConstructor
	{
		public static TUIImage CreateBitmap(int width, int height, ImageColorDepth aPixelFormat, double hres, double vres)
		{
			CGBitmapContext bmpCtx;
			if (aPixelFormat == ImageColorDepth.TrueColorAlpha)
				using (var colorSpace = CGColorSpace.CreateDeviceRGB())
					bmpCtx = new CGBitmapContext(null, (nint)width, (nint)height, 8, width * 32, colorSpace, CGImageAlphaInfo.PremultipliedLast);
			else
				using (var colorSpace = CGColorSpace.CreateDeviceRGB())
					bmpCtx = new CGBitmapContext(null, (nint)width, (nint)height, 8, width * 32, colorSpace, CGImageAlphaInfo.PremultipliedLast);

			CGUtils.FlipContext(bmpCtx, height);
			return new TOSXUIImage(bmpCtx);
		}
	}

	public class TOSXUIImage : TUIImage
	{
		private CGBitmapContext FContext;
		private TXlsImgType FImageType;
		private double DPIHHorizontal;
		private double DPIVVertical;
		
		[CLSCompliant(false)]
		public TOSXUIImage(CGBitmapContext aContext)
		{
			this.FContext = aContext;
			this.FImageType = TXlsImgType.Png;
		}

		public TOSXUIImage(Stream aStream)
		{
			FImageType = ImageUtils.GetImageType(aStream);
			aStream.Position = 0;
			using(var data = NSData.FromStream(aStream))
			using (var src = CGImageSource.FromData(data))
			{
				if (src.ImageCount > 0)
			    {
					CGImageProperties properties = src.GetProperties(0, null);
					if (properties.DPIHeightF != null){
						DPIVVertical = properties.DPIHeightF.Value;
					}
					if (properties.DPIWidthF != null){
						DPIHHorizontal = properties.DPIWidthF.Value;
					}

					var opts = new CGImageOptions();
				    using (var imageRef = src.CreateImage(0, opts))
						CloneImage(imageRef, out this.FContext);
				}
			    else
			    { //Empty image

					using (CGColorSpace colorSpace = CGColorSpace.CreateDeviceRGB())
						FContext = new CGBitmapContext(null, 1, 1, 8, 32, colorSpace, CGImageAlphaInfo.PremultipliedLast);
			    }
			    
			}
		}

		public override double Width
		{
			get { return FContext.Width; }
		}

		public override double Height
		{
			get { return FContext.Height; }
		}

		public override double WidthInPoints
		{
			get
			{
				if (FlexCelConfig.DpiForReadingImages != 0)
				{
					return (double)FContext.Width * 72 / FlexCelConfig.DpiForReadingImages;
				}
				if (DPIHHorizontal <= 0.0)
				{
					return (double)FContext.Width * 72 / 96; //old excel files.
				}

				return (double)FContext.Width * 72 / DPIHHorizontal;
			}
		}

		public override double HeightInPoints
		{
			get
			{
				if (FlexCelConfig.DpiForReadingImages != 0)
				{
					return (double)FContext.Height * 72 / FlexCelConfig.DpiForReadingImages;
				}
				if (DPIVVertical <= 0.0)
				{
					return (double)FContext.Height * 72 / 96; //old excel files.
				}

				return (double)FContext.Height * 72 / DPIVVertical;
			}
		}

		public override TXlsImgType RawFormat
		{
			get { return FImageType; }
		}

		public static string GetTypeId(TXlsImgType imgType)
		{
			switch (imgType)
			{
				case TXlsImgType.Bmp:
					return "com.microsoft.bmp";
				case TXlsImgType.Gif:
					return "com.compuserve.gif";
				case TXlsImgType.Jpeg:
					return "public.jpeg";
				case TXlsImgType.Pict:
					return "com.apple.pict";
				case TXlsImgType.Tiff:
					return "public.tiff";
				case TXlsImgType.Png:
				case TXlsImgType.Emf:
				default:
					return "public.png";
			}
		}

		public static TXlsImgType GetImgType(string typeId)
		{
			switch(typeId)
			{
				case "com.microsoft.bmp":
					return TXlsImgType.Bmp;
				case "com.compuserve.gif":
					return TXlsImgType.Gif;
				case "public.jpeg":
					return TXlsImgType.Jpeg;
				case "com.apple.pict":
					return TXlsImgType.Pict;
				case "public.tiff":
					return TXlsImgType.Tiff;
				default:
					return TXlsImgType.Png;
			}
		}

		public override TXlsImgType Save(Stream outMs, TXlsImgType ImgType)
		{
			using (var img = this.CreateCGImage())
			{
				using(NSMutableData data = new NSMutableData())
				{
					using (var imgDest = CGImageDestination.Create(data, 
					GetTypeId(ImgType), 
							1, (CGImageDestinationOptions)null))
					{
						imgDest.AddImage(img, (NSDictionary)null);
						imgDest.Close();
					}


					data.AsStream().CopyTo(outMs);
				}
			}

			return GetImgType(GetTypeId(ImgType));
		}

		internal override TUIImage GetImageWithAtts(TUIRectangle srcRect, long transparentColor, int brightness, int contrast, int gamma, 
			TUIColor shadowColor, bool ChangedParams)
		{
			var dstW = Convert.ToInt32(srcRect.Width) == 0 ? 1 : Convert.ToInt32(srcRect.Width);
			var dstH = Convert.ToInt32(srcRect.Height) == 0 ? 1 : Convert.ToInt32(srcRect.Height);
			var realSrcRect = new CGRect(Convert.ToInt32(srcRect.Left), Convert.ToInt32(srcRect.Top), Convert.ToInt32(srcRect.Width), Convert.ToInt32(srcRect.Height));
			var dstLeft = Math.Max(0, Convert.ToInt32(-realSrcRect.Left));
			var dstTop = Math.Max(0, Convert.ToInt32(-realSrcRect.Top));

			var newRect = new CGRect(dstLeft, dstTop, Math.Min(dstW, Convert.ToInt32(realSrcRect.Width + dstLeft)), Math.Min(dstH, Convert.ToInt32(realSrcRect.Height + dstTop)));
			var realRect = new CGRect(Math.Max(0, Convert.ToInt32(realSrcRect.Left)),
				Math.Max(0, Convert.ToInt32(realSrcRect.Top)),
				Math.Min(dstW, Convert.ToInt32(realSrcRect.Width + dstLeft)),
				Math.Min(dstH, Convert.ToInt32(realSrcRect.Height + dstTop)));

			if (newRect.Width < 1) newRect.Width = 1;
			if (newRect.Height < 1) newRect.Height = 1;
			if (realRect.Width < 1) realRect.Width = 1;
			if (realRect.Height < 1) realRect.Height = 1;

			int bytesPerPixel = 8;
			int bytesPerRow = bytesPerPixel * 4 * dstW;

			TUIImageAttributes imgAtt = new TOSXUIImageAttributes();
			try
			{
				using (CGColorSpace colorSpace = CGColorSpace.CreateDeviceRGB())
				{
					CGImageAlphaInfo alphaInfo = CGImageAlphaInfo.PremultipliedLast; //Note: RGBA GDI vs BGRA Gdi.
					using (CGImage img = CreateCGImage())
					{
						using (CGImage dImg = img.WithImageInRect(realRect))
						{
							var ctx = new CGBitmapContext(null, dstW, dstH, bytesPerPixel,
								bytesPerRow, colorSpace, alphaInfo);

							if (ChangedParams)
							{
								if (transparentColor != -1)
								{
									var col = (long)transparentColor;
									TUIColor trans = TUIColor.FromArgb(
										(int)(col & 0xff),
										(int)((col & 0xff00) >> 8),
										(int)((col & 0xff0000) >> 16));
									((TOSXUIImageAttributes)imgAtt).SetColorKey(trans);
								}
							   
								if (shadowColor != TUIColor.Empty)
								{
									MakeImageGray(ref imgAtt, shadowColor);
								}
							    else
								{
									AdjustImage(ref imgAtt, brightness, contrast);
								}


								using (CGImage img2 = ((TOSXUIImageAttributes)imgAtt).Apply(dImg))
									ctx.DrawImage(newRect, img2);
							}
							else
								ctx.DrawImage(newRect, dImg);

							return new TOSXUIImage(ctx);
						}
					}
				}
			}
			finally
			{
				if (imgAtt != null)
					imgAtt.Dispose();
			}
		}

		private static void CloneImage(CGImage src, out CGBitmapContext dstctx)
		{
			int width = src.Width == 0 ? 1 : (int)src.Width;
			int height = src.Height == 0 ? 1 : (int)src.Height;
			int bitsPerComponent = 8;
			int bytesPerRow = 4 * width;

			var alphaInfo = CGImageAlphaInfo.PremultipliedLast;
			using (CGColorSpace colorSpace = CGColorSpace.CreateDeviceRGB())
			{
				dstctx = new CGBitmapContext(null, width, height, bitsPerComponent,
					bytesPerRow, colorSpace, alphaInfo);
			}

			dstctx.DrawImage(new CGRect(0, 0, (float)src.Width, (float)src.Height), src);
		}

		public TUIImage Clone()
		{
			CGBitmapContext ctx;
			using (var img = CreateCGImage())
			{
				CloneImage(img, out ctx);
			}
			return new TOSXUIImage(ctx);
		}

		public override TUIImage ConvertToBiLevel()
		{
			return Clone();
		}

		public override TUIImage ConvertToGrayscale()
		{
			using (var colorSpace = CGColorSpace.CreateDeviceGray())
			{
				var dstCtx = new CGBitmapContext(null, (int)this.Width, (int)this.Height, 8, 0, colorSpace,
					CGImageAlphaInfo.None);

				using (var img = FContext.ToImage())
				{
					dstCtx.DrawImage(new CGRect(0, 0, (float)this.Width, (float)this.Height), img);
				}
				return new TOSXUIImage(dstCtx);
			}
		}

		public override TUIImage ConvertToBWDither()
		{
			return ConvertToGrayscale();
		}

		public override TUIImage ConvertTo256Colors()
		{
			return Clone();
		}

		public override bool IsMetafile
		{
			get { return false; } //No native metafile support
		}

		public override TUIImage RasterMetafile(TUIRectangle Coords)
		{
			return Clone();
		}
		
		internal override TUIImage GetTextureBitmap(TUIImageAttributes Attr)
		{
			var attr = Attr as TOSXUIImageAttributes;
			
			if (attr == null) return Clone();

			using (var img = CreateCGImage())
			using (var dImg = attr.Apply(img))
			{			    
				CGBitmapContext ctx;
				CloneImage(dImg, out ctx);

				return new TOSXUIImage(ctx);
			}			
		}

		public override bool Is8bitGrayscale
		{
			get { return false; }
		}

		[CLSCompliant(false)]
		public CGImage CreateCGImage()
		{
			return FContext.ToImage();
		}

		[CLSCompliant(false)]
		public CGContext CGContext
		{
			get { return FContext; }
		}

		public override TUIMultiPageSaver SaveStart(Stream outStream, ImageExportType ExportType, int totalPages)
		{
			return new TOSXUIMultiPageSaver(outStream, totalPages);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (FContext != null)
					FContext.Dispose();
				FContext = null;
			}
		}

		/// <summary>
		/// Calculates the ImageAttributes to use, given brightness and contrast. The attributes returned are suitable to send to the ColorMapping version or DrawPicture
		/// </summary>
		/// <param name="imgAtt">The image attributes. If null, a new image attributes object will be created.</param>
		/// <param name="brightness">The brightness. The value goes from -32768 to 32767. 0 means no change.</param>
		/// <param name="contrast">The contrast. The value goes from -32768 to 32767. 0 means no change.</param>
		public static void AdjustImage(ref TUIImageAttributes imgAtt, int brightness, int contrast)
		{
			if (imgAtt == null)
				imgAtt = new TOSXUIImageAttributes();

			double dContrast = contrast / 65536.0;
			double dBrightness = brightness / 32768.0;
			double dB = 0.5 * (dBrightness - 1);
			double dD = 0.5 * (dBrightness + 1);
			double dZ = dContrast * dB + dD;

			var a = new float[][]
			{ 
				new float[] {(float)dContrast, 0, 0, 0, 0},
				new float[] {0, (float)dContrast, 0, 0, 0},
				new float[] {0, 0, (float)dContrast, 0, 0},
				new float[] {0, 0, 0, 1, 0},
				new float[] {(float)dZ, (float)dZ, (float)dZ, 0, 1}
			};

			((TOSXUIImageAttributes)imgAtt).SetColorMatrix(a);
		}

		public static void MakeImageGray(ref TUIImageAttributes imgAtt, TUIColor shadowColor)
		{
			if (imgAtt == null)
				imgAtt = new TOSXUIImageAttributes();

			var a = new float[][]
			{ 
				new float[5],
				new float[5],
				new float[5],
				new float[] {0, 0, 0, shadowColor.A / 255.0f, 0},
				new float[] {shadowColor.R / 255.0f, shadowColor.G / 255.0f, shadowColor.B / 255.0f, 0, 1}
			};

			((TOSXUIImageAttributes)imgAtt).SetColorMatrix(a);
		}

		public static void MakeTransparent(ref TUIImageAttributes imgAtt, double Opacity)
		{

			if (imgAtt == null)
				imgAtt = new TOSXUIImageAttributes();

			var a = new float[][]
			{ 
				new float[] {1, 0, 0, 0, 0},
				new float[] {0, 1, 0, 0, 0},
				new float[] {0, 0, 1, 0, 0},
				new float[] {0, 0, 0, (float)Opacity, 0},
				new float[] {0, 0, 0, 0, 1}
			};

			((TOSXUIImageAttributes)imgAtt).SetColorMatrix(a);
		}

		public static void ColorImage(ref TUIImageAttributes imgAtt, TUIColor bgColor, TUIColor fgColor)
		{
			if (imgAtt == null)
				imgAtt = new TOSXUIImageAttributes();

			float fRed = fgColor.R / 255f;
			float bgRed = bgColor.R / 255f;
			float fgGreen = fgColor.G / 255f;
			float bgGreen = bgColor.G / 255f;
			float fgBlue = fgColor.B / 255f;
			float bgBlue = bgColor.B / 255f;
			float fgAlpha = fgColor.A / 255f;
			float bgAlpha = bgColor.A / 255f;

			var a = new float[][]
			{ 
				new float[] {fRed - bgRed,		 0,					0,			0,				 0},
				new float[] {0,					 fgGreen - bgGreen,	0,			0,				 0},
				new float[] {0,					 0,			fgBlue - bgBlue,	0,				 0},
				new float[] {0,					 0,					0,			fgAlpha - bgAlpha, 0},
				new float[] {bgRed,				 bgGreen,			bgBlue,		bgAlpha,		  1}
			};

			((TOSXUIImageAttributes)imgAtt).SetColorMatrix(a);
		}
	}

	class TOSXUIMultiPageSaver : TUIMultiPageSaver
	{
		NSMutableData ImgData;
		CGImageDestination ImgDest;
		Stream OutStream;

		public TOSXUIMultiPageSaver(Stream aOutStream, int ImgCount)
        {
			ImgData = new NSMutableData();
			ImgDest = CGImageDestination.Create(ImgData, TOSXUIImage.GetTypeId(TXlsImgType.Tiff), ImgCount, (CGImageDestinationOptions)null);
			OutStream = aOutStream;
        }

		protected override void  Dispose(bool disposing)
		{
			if (disposing)
			{
				if (ImgDest != null)
					(ImgDest).Dispose();

				ImgDest = null;

				if (ImgData != null)
					(ImgData).Dispose();
				ImgData = null;
			}
		}

		public override void SaveAdd(TUIImage imageToAdd)
		{
			using (var img = ((TOSXUIImage)imageToAdd).CreateCGImage())
			{
				ImgDest.AddImage(img, (NSDictionary)null);
			}
		}

		public override void SaveEnd()
		{
			ImgDest.Close();
			ImgData.AsStream().CopyTo(OutStream);
		}
	}
#endif
}
