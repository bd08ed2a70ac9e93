using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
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
		/// <remarks>An image that records no resolution (libgdiplus gives 0 for a JPEG whose JFIF density has no unit) is taken at 96 dpi.</remarks>
		public override double WidthInPoints { get { return FHandle.Width * 72.0 / (FHandle.HorizontalResolution > 0 ? FHandle.HorizontalResolution : 96.0); } }

		/// <inheritdoc />
		public override double HeightInPoints { get { return FHandle.Height * 72.0 / (FHandle.VerticalResolution > 0 ? FHandle.VerticalResolution : 96.0); } }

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

		/// <inheritdoc />
		/// <remarks>The GDI+ saver writes this image at once and needs no page count. libgdiplus (Mono) writes this first page but
		/// adds no other: SaveAdd and SaveEnd fail there with NotImplementedException.</remarks>
		public override TUIMultiPageSaver SaveStart(Stream outStream, ImageExportType ExportType, int totalPages)
		{
			// The fax kinds take a second parameter, their compression.
			return new TGdipUIMultiPageParameters(outStream, ExportType == ImageExportType.Tiff ? 1 : 2, ExportType, FHandle);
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
		/// Draws the part src of the image (metafiles as pixels) on a new 32 bit bitmap of src's
		/// size, through atts (may be null).
		/// </summary>
		private Bitmap Redraw(Rectangle src, ImageAttributes atts)
		{
			Image Source = IsMetafile ? RasterizeWMF(FHandle) : FHandle;
			Bitmap Result = NewBitmap(src.Width, src.Height, FHandle);
			try
			{
				using (Graphics g = Graphics.FromImage(Result))
				{
					// A copy at the same size: each pixel maps to one pixel, with no blending of
					// neighbours.
					g.PixelOffsetMode = PixelOffsetMode.Half;
					g.InterpolationMode = InterpolationMode.NearestNeighbor;
					g.DrawImage(Source, new Rectangle(0, 0, src.Width, src.Height), src.X, src.Y, src.Width, src.Height, GraphicsUnit.Pixel, atts);
				}
			}
			catch
			{
				Result.Dispose();
				throw;
			}
			finally
			{
				if (!ReferenceEquals(Source, FHandle)) Source.Dispose();
			}
			return Result;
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
				return new TGdipUIImage(Redraw(Whole, atts), true);
			}
		}

		/// <inheritdoc />
		public override TUIImage ConvertToBiLevel()
		{
			Bitmap Result = Redraw(Whole, null);
			// Pixels lighter than middle gray (weighted as the eye sees them) become white, the
			// others black; alpha stays.
			MapPixels(Result, argb =>
			{
				int r = (argb >> 16) & 0xFF, g = (argb >> 8) & 0xFF, b = argb & 0xFF;
				bool Light = 0.299 * r + 0.587 * g + 0.114 * b >= 127.5;
				return (argb & unchecked((int)0xFF000000)) | (Light ? 0xFFFFFF : 0);
			});
			return new TGdipUIImage(Result, true);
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
			return new TGdipUIImage(Redraw(Whole, Attr == null ? null : ((TGdipUIImageAttributes)Attr).Handle), true);
		}

		internal override TUIImage GetImageWithAtts(TUIRectangle srcRect, long transparentColor, int brightness, int contrast, int gamma, TUIColor shadowColor, bool ChangedParams)
		{
			Rectangle src = new Rectangle((int)Math.Round(srcRect.Left), (int)Math.Round(srcRect.Top), (int)Math.Round(srcRect.Width), (int)Math.Round(srcRect.Height));
			Bitmap Result = Redraw(src, null);
			if (ChangedParams) ApplyChanges(Result, transparentColor, brightness, contrast, gamma, shadowColor);
			return new TGdipUIImage(Result, true);
		}
		#endregion

		#region Pixels
		/// <summary>
		/// Replaces each pixel of a 32 bit ARGB bitmap by map(pixel).
		/// </summary>
		private static void MapPixels(Bitmap bmp, Func<int, int> map)
		{
			Rectangle r = new Rectangle(0, 0, bmp.Width, bmp.Height);
			BitmapData Data = bmp.LockBits(r, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			try
			{
				int[] Row = new int[bmp.Width];
				for (int y = 0; y < bmp.Height; y++)
				{
					IntPtr p = new IntPtr(Data.Scan0.ToInt64() + (long)y * Data.Stride);
					Marshal.Copy(p, Row, 0, Row.Length);
					for (int x = 0; x < Row.Length; x++) Row[x] = map(Row[x]);
					Marshal.Copy(Row, 0, p, Row.Length);
				}
			}
			finally
			{
				bmp.UnlockBits(Data);
			}
		}

		/// <summary>
		/// Changes the pixels of a 32 bit ARGB bitmap: transparentColor (0x00BBGGRR, the low byte is
		/// red; -1 for none) becomes transparent; then, when recolor isn't empty, every pixel is
		/// painted in it, keeping the shape of the image through its alpha; else brightness (0
		/// unchanged, added to each channel) and contrast (65536 unchanged, scaling each channel
		/// around its middle), both in 1/65536 units, and gamma (65536 is 1.0, 0 unchanged; each
		/// channel is raised to it) are applied.
		/// </summary>
		internal static void ApplyChanges(Bitmap bmp, long transparentColor, int brightness, int contrast, int gamma, TUIColor recolor)
		{
			int Key = transparentColor == -1 ? -1 : (int)(((transparentColor & 0xFF) << 16) | (transparentColor & 0xFF00) | ((transparentColor >> 16) & 0xFF));
			double c = contrast / 65536.0;
			double b = brightness / 65536.0;
			double g = gamma == 0 ? 1 : (uint)gamma / 65536.0;
			bool Adjust = brightness != 0 || contrast != 65536 || gamma != 0;
			if (Key == -1 && recolor.IsEmpty && !Adjust) return;

			MapPixels(bmp, argb =>
			{
				if (Key != -1 && (argb & 0xFFFFFF) == Key) return 0;
				int a = (argb >> 24) & 0xFF;
				if (!recolor.IsEmpty) return ((a * recolor.A / 255) << 24) | (recolor.R << 16) | (recolor.G << 8) | recolor.B;
				if (!Adjust) return argb;
				return (a << 24) | (Channel((argb >> 16) & 0xFF, c, b, g) << 16) | (Channel((argb >> 8) & 0xFF, c, b, g) << 8) | Channel(argb & 0xFF, c, b, g);
			});
		}

		private static int Channel(int v, double contrast, double brightness, double gamma)
		{
			double d = (v / 255.0 - 0.5) * contrast + 0.5 + brightness;
			if (d <= 0) return 0;
			if (d >= 1) return 255;
			if (gamma != 1) d = Math.Pow(d, gamma);
			return (int)Math.Round(d * 255);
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
