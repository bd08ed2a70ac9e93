using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Format of an image.
	/// </summary>
	public enum TXlsImgType
	{
		/// <summary>
		/// Not known.
		/// </summary>
		Unknown = -1,

		/// <summary>
		/// Enhanced metafile.
		/// </summary>
		Emf = 0,

		/// <summary>
		/// Windows metafile.
		/// </summary>
		Wmf = 1,

		/// <summary>
		/// JPEG.
		/// </summary>
		Jpeg = 2,

		/// <summary>
		/// PNG.
		/// </summary>
		Png = 3,

		/// <summary>
		/// Bitmap.
		/// </summary>
		Bmp = 4,

		/// <summary>
		/// Macintosh PICT.
		/// </summary>
		Pict = 5,

		/// <summary>
		/// TIFF.
		/// </summary>
		Tiff = 6,

		/// <summary>
		/// GIF.
		/// </summary>
		Gif = 7,

		/// <summary>
		/// SVG.
		/// </summary>
		Svg = 8,

		/// <summary>
		/// Same as Unknown.
		/// </summary>
		None = Unknown,

		/// <summary>
		/// Same as Unknown.
		/// </summary>
		Undefined = Unknown
	}
}
