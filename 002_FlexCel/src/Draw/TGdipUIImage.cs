using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Draw
{
	/// <summary>
	/// GDI+ image: a bitmap or a metafile.
	/// </summary>
	public class TGdipUIImage: TUIImage
	{
		#region Variables
		private Image FHandle;
		private readonly bool FOwnsHandle;
		#endregion

		#region Constructors
		/// <summary>
		/// Wraps a GDI+ image. When aOwnsHandle is true, disposing this object disposes aHandle.
		/// </summary>
		internal TGdipUIImage(Image aHandle, bool aOwnsHandle)
		{
			FHandle = aHandle;
			FOwnsHandle = aOwnsHandle;
		}

		/// <summary>
		/// Loads an image from a stream. The data is copied first, since GDI+ needs its stream
		/// for as long as the image lives.
		/// </summary>
		internal static TGdipUIImage Load(Stream aStream)
		{
			MemoryStream ms = new MemoryStream();
			aStream.CopyTo(ms);
			ms.Position = 0;
			return new TGdipUIImage(Image.FromStream(ms), true);
		}
		#endregion

		#region Properties
		/// <summary>
		/// The GDI+ image.
		/// </summary>
		public Image Handle { get { return FHandle; } }

		/// <inheritdoc />
		public override double Width { get { return FHandle.Width; } }

		/// <inheritdoc />
		public override double Height { get { return FHandle.Height; } }

		/// <inheritdoc />
		public override double WidthInPoints { get { return FHandle.Width * 72.0 / FHandle.HorizontalResolution; } }

		/// <inheritdoc />
		public override double HeightInPoints { get { return FHandle.Height * 72.0 / FHandle.VerticalResolution; } }

		/// <inheritdoc />
		public override TXlsImgType RawFormat
		{
			get
			{
				Guid g = FHandle.RawFormat.Guid;
				if (g == ImageFormat.Png.Guid) return TXlsImgType.Png;
				if (g == ImageFormat.Jpeg.Guid) return TXlsImgType.Jpeg;
				if (g == ImageFormat.Gif.Guid) return TXlsImgType.Gif;
				if (g == ImageFormat.Bmp.Guid || g == ImageFormat.MemoryBmp.Guid) return TXlsImgType.Bmp;
				if (g == ImageFormat.Tiff.Guid) return TXlsImgType.Tiff;
				if (g == ImageFormat.Emf.Guid) return TXlsImgType.Emf;
				if (g == ImageFormat.Wmf.Guid) return TXlsImgType.Wmf;
				return TXlsImgType.Unknown;
			}
		}

		/// <inheritdoc />
		public override bool IsMetafile { get { return FHandle is Metafile; } }

		/// <inheritdoc />
		public override bool Is8bitGrayscale
		{
			get
			{
				if (FHandle.PixelFormat != PixelFormat.Format8bppIndexed) return false;
				Color[] Entries = FHandle.Palette.Entries;
				for (int i = 0; i < Entries.Length; i++)
				{
					if (Entries[i].R != Entries[i].G || Entries[i].G != Entries[i].B) return false;
				}
				return true;
			}
		}
		#endregion

		#region Save
		/// <inheritdoc />
		public override TXlsImgType Save(Stream outMs, TXlsImgType ImgType)
		{
			switch (ImgType)
			{
				case TXlsImgType.Jpeg: FHandle.Save(outMs, ImageFormat.Jpeg); return TXlsImgType.Jpeg;
				case TXlsImgType.Gif: FHandle.Save(outMs, ImageFormat.Gif); return TXlsImgType.Gif;
				case TXlsImgType.Bmp: FHandle.Save(outMs, ImageFormat.Bmp); return TXlsImgType.Bmp;
				case TXlsImgType.Tiff: FHandle.Save(outMs, ImageFormat.Tiff); return TXlsImgType.Tiff;
				default: FHandle.Save(outMs, ImageFormat.Png); return TXlsImgType.Png;
			}
		}
		#endregion

		#region Conversions
		private static Bitmap NewBitmap(int w, int h, Image Resolution)
		{
			Bitmap Result = new Bitmap(Math.Max(1, w), Math.Max(1, h), PixelFormat.Format32bppArgb);
			Result.SetResolution(Resolution.HorizontalResolution, Resolution.VerticalResolution);
			return Result;
		}

		/// <summary>
		/// Draws the part src of the image on a new bitmap of src's size, through atts (may be null).
		/// </summary>
		private TGdipUIImage Redraw(Rectangle src, ImageAttributes atts)
		{
			Bitmap Result = NewBitmap(src.Width, src.Height, FHandle);
			try
			{
				using (Graphics g = Graphics.FromImage(Result))
				{
					g.PixelOffsetMode = PixelOffsetMode.Half;
					g.InterpolationMode = InterpolationMode.HighQualityBicubic;
					g.DrawImage(FHandle, new Rectangle(0, 0, src.Width, src.Height), src.X, src.Y, src.Width, src.Height, GraphicsUnit.Pixel, atts);
				}
			}
			catch
			{
				Result.Dispose();
				throw;
			}
			return new TGdipUIImage(Result, true);
		}

		private Rectangle Whole { get { return new Rectangle(0, 0, FHandle.Width, FHandle.Height); } }

		/// <inheritdoc />
		public override TUIImage RasterMetafile(TUIRectangle Coords)
		{
			int w = (int)Math.Ceiling(Coords.Width * 96.0 / 72.0);
			int h = (int)Math.Ceiling(Coords.Height * 96.0 / 72.0);
			Bitmap Result = new Bitmap(Math.Max(1, w), Math.Max(1, h), PixelFormat.Format32bppArgb);
			try
			{
				Result.SetResolution(96, 96);
				using (Graphics g = Graphics.FromImage(Result))
				{
					g.InterpolationMode = InterpolationMode.HighQualityBicubic;
					g.DrawImage(FHandle, new Rectangle(0, 0, Result.Width, Result.Height));
				}
			}
			catch
			{
				Result.Dispose();
				throw;
			}
			return new TGdipUIImage(Result, true);
		}

		/// <inheritdoc />
		public override TUIImage ConvertToGrayscale()
		{
			using (ImageAttributes atts = new ImageAttributes())
			{
				atts.SetColorMatrix(new ColorMatrix(new float[][]
				{
					new float[] {0.299f, 0.299f, 0.299f, 0, 0},
					new float[] {0.587f, 0.587f, 0.587f, 0, 0},
					new float[] {0.114f, 0.114f, 0.114f, 0, 0},
					new float[] {0, 0, 0, 1, 0},
					new float[] {0, 0, 0, 0, 1}
				}));
				return Redraw(Whole, atts);
			}
		}

		/// <inheritdoc />
		public override TUIImage ConvertToBiLevel()
		{
			using (ImageAttributes atts = new ImageAttributes())
			{
				// Gray first, then a steep gain around the middle gray pushes each pixel to black
				// or white.
				const float Gain = 1000f;
				atts.SetColorMatrix(new ColorMatrix(new float[][]
				{
					new float[] {0.299f * Gain, 0.299f * Gain, 0.299f * Gain, 0, 0},
					new float[] {0.587f * Gain, 0.587f * Gain, 0.587f * Gain, 0, 0},
					new float[] {0.114f * Gain, 0.114f * Gain, 0.114f * Gain, 0, 0},
					new float[] {0, 0, 0, 1, 0},
					new float[] {-Gain / 2, -Gain / 2, -Gain / 2, 0, 1}
				}));
				return Redraw(Whole, atts);
			}
		}

		/// <inheritdoc />
		public override TUIImage ConvertTo256Colors()
		{
			using (MemoryStream ms = new MemoryStream())
			{
				// The GDI+ gif encoder quantizes to a 256 color palette.
				FHandle.Save(ms, ImageFormat.Gif);
				ms.Position = 0;
				using (Image Gif = Image.FromStream(ms))
				{
					return new TGdipUIImage(new Bitmap(Gif), true);
				}
			}
		}

		internal override TUIImage GetTextureBitmap(TUIImageAttributes Attr)
		{
			return Redraw(Whole, Attr == null ? null : ((TGdipUIImageAttributes)Attr).Handle);
		}

		internal override TUIImage GetImageWithAtts(TUIRectangle srcRect, long transparentColor, int brightness, int contrast, int gamma, TUIColor shadowColor, bool ChangedParams)
		{
			Rectangle src = new Rectangle((int)Math.Round(srcRect.Left), (int)Math.Round(srcRect.Top), (int)Math.Round(srcRect.Width), (int)Math.Round(srcRect.Height));
			if (!ChangedParams) return Redraw(src, null);

			ImageAttributes atts = null;
			try
			{
				SetTransparentColor(ref atts, transparentColor);
				if (!shadowColor.IsEmpty) MakeImageGray(ref atts, shadowColor);
				else
				{
					AdjustImage(ref atts, brightness, contrast);
					SetGamma(ref atts, gamma);
				}
				return Redraw(src, atts);
			}
			finally
			{
				if (atts != null) atts.Dispose();
			}
		}
		#endregion

		#region Attributes
		/// <summary>
		/// Makes transparentColor (0x00BBGGRR, the low byte is red) transparent. -1 means none.
		/// </summary>
		internal static void SetTransparentColor(ref ImageAttributes atts, long transparentColor)
		{
			if (transparentColor == -1) return;
			Color Key = Color.FromArgb((int)(transparentColor & 0xFF), (int)((transparentColor >> 8) & 0xFF), (int)((transparentColor >> 16) & 0xFF));
			if (atts == null) atts = new ImageAttributes();
			atts.SetColorKey(Key, Key);
		}

		/// <summary>
		/// Applies gamma in 16.16 fixed point (65536 is 1.0). 0 means unchanged.
		/// </summary>
		internal static void SetGamma(ref ImageAttributes atts, int gamma)
		{
			if (gamma == 0) return;
			if (atts == null) atts = new ImageAttributes();
			atts.SetGamma((uint)gamma / 65536f);
		}

		/// <summary>
		/// Paints every pixel in color, keeping the shape of the image through its alpha.
		/// </summary>
		internal static void MakeImageGray(ref ImageAttributes atts, TUIColor color)
		{
			if (atts == null) atts = new ImageAttributes();
			atts.SetColorMatrix(new ColorMatrix(new float[][]
			{
				new float[5],
				new float[5],
				new float[5],
				new float[] {0, 0, 0, color.A / 255f, 0},
				new float[] {color.R / 255f, color.G / 255f, color.B / 255f, 0, 1}
			}));
		}

		/// <summary>
		/// Applies brightness (0 unchanged, added to each channel) and contrast (65536 unchanged,
		/// scaling each channel around its middle), both in 1/65536 units.
		/// </summary>
		internal static void AdjustImage(ref ImageAttributes atts, int brightness, int contrast)
		{
			if (brightness == 0 && contrast == 65536) return;
			float c = contrast / 65536f;
			float Offset = 0.5f * (1 - c) + brightness / 65536f;
			if (atts == null) atts = new ImageAttributes();
			atts.SetColorMatrix(new ColorMatrix(new float[][]
			{
				new float[] {c, 0, 0, 0, 0},
				new float[] {0, c, 0, 0, 0},
				new float[] {0, 0, c, 0, 0},
				new float[] {0, 0, 0, 1, 0},
				new float[] {Offset, Offset, Offset, 0, 1}
			}));
		}

		/// <summary>
		/// Returns a bitmap of a metafile at its own size, for when it must be handled as pixels.
		/// </summary>
		internal static Bitmap RasterizeWMF(Image metafile)
		{
			Bitmap Result = new Bitmap(Math.Max(1, metafile.Width), Math.Max(1, metafile.Height), PixelFormat.Format32bppArgb);
			try
			{
				using (Graphics g = Graphics.FromImage(Result))
				{
					g.DrawImage(metafile, new Rectangle(0, 0, Result.Width, Result.Height));
				}
			}
			catch
			{
				Result.Dispose();
				throw;
			}
			return Result;
		}
		#endregion

		/// <summary>
		/// Frees the GDI+ image when this object owns it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && FHandle != null)
			{
				if (FOwnsHandle) FHandle.Dispose();
				FHandle = null;
			}
			base.Dispose(disposing);
		}
	}
}
