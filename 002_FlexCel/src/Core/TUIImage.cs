using System;
using System.IO;

namespace FlexCel.Core
{
	/// <summary>
	/// Base of the images the renderers load, change and draw. <see cref="FromStream"/> returns the
	/// image of this build's graphics (GDI+). Dispose an image when done with it.
	/// </summary>
	public abstract class TUIImage: IDisposable
	{
		#region Create
		/// <summary>
		/// Loads a bitmap (png, jpeg, gif, bmp, tiff) or a metafile (emf, wmf) from a stream.
		/// </summary>
		public static TUIImage FromStream(Stream aStream)
		{
			return FlexCel.Draw.TGdipUIImage.Load(aStream);
		}
		#endregion

		#region Size
		/// <summary>
		/// Width in pixels.
		/// </summary>
		public abstract double Width { get; }

		/// <summary>
		/// Height in pixels.
		/// </summary>
		public abstract double Height { get; }

		/// <summary>
		/// Width in points, from the pixels and the horizontal resolution.
		/// </summary>
		public abstract double WidthInPoints { get; }

		/// <summary>
		/// Height in points, from the pixels and the vertical resolution.
		/// </summary>
		public abstract double HeightInPoints { get; }
		#endregion

		#region Format
		/// <summary>
		/// Format the image was loaded from.
		/// </summary>
		public abstract TXlsImgType RawFormat { get; }

		/// <summary>
		/// True for vector images (emf, wmf).
		/// </summary>
		public abstract bool IsMetafile { get; }

		/// <summary>
		/// True when the image holds 8 bit gray pixels only.
		/// </summary>
		public abstract bool Is8bitGrayscale { get; }

		/// <summary>
		/// Saves the image in ImgType format (png when the graphics can't write that format) and
		/// returns the format it used.
		/// </summary>
		public abstract TXlsImgType Save(Stream outMs, TXlsImgType ImgType);

		/// <summary>
		/// Starts saving a multi-page TIFF image of ExportType to outStream, with this image as its first page. Add the
		/// pages after it with <see cref="TUIMultiPageSaver.SaveAdd"/>, end with <see cref="TUIMultiPageSaver.SaveEnd"/>,
		/// and keep this image until then.
		/// </summary>
		/// <param name="outStream">Stream the image is saved to.</param>
		/// <param name="ExportType">Kind of TIFF.</param>
		/// <param name="totalPages">Number of pages the file will hold.</param>
		public abstract TUIMultiPageSaver SaveStart(Stream outStream, ImageExportType ExportType, int totalPages);
		#endregion

		#region Conversions
		/// <summary>
		/// Returns a bitmap of a metafile, big enough to be drawn at Coords (in points) at screen
		/// resolution.
		/// </summary>
		public abstract TUIImage RasterMetafile(TUIRectangle Coords);

		/// <summary>
		/// Returns a copy with every pixel converted to gray.
		/// </summary>
		public abstract TUIImage ConvertToGrayscale();

		/// <summary>
		/// Returns a copy where every pixel is black or white.
		/// </summary>
		public abstract TUIImage ConvertToBiLevel();

		/// <summary>
		/// Returns a copy with 256 colors at most.
		/// </summary>
		public abstract TUIImage ConvertTo256Colors();

		/// <summary>
		/// Returns a copy of the image with the color changes of Attr applied, or a plain copy when
		/// Attr is null.
		/// </summary>
		internal abstract TUIImage GetTextureBitmap(TUIImageAttributes Attr);

		/// <summary>
		/// Returns the part srcRect (in pixels) of the image. When ChangedParams is true it also
		/// applies: transparentColor (0x00BBGGRR, or -1 for none) made transparent; brightness (0
		/// unchanged) and contrast (65536 unchanged) in 1/65536 units; gamma (0 unchanged) in 1/65536
		/// units; and, when shadowColor isn't empty, every pixel painted in shadowColor.
		/// </summary>
		internal abstract TUIImage GetImageWithAtts(TUIRectangle srcRect, long transparentColor, int brightness, int contrast, int gamma, TUIColor shadowColor, bool ChangedParams);
		#endregion

		#region IDisposable Members
		/// <summary>
		/// Frees the native image.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Derived images free their native objects here.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		}
		#endregion
	}
}
