using System.IO;

namespace FlexCel.Pdf
{
	/// <summary>
	/// What <see cref="TPdfPng.ReadPng"/> reads from a PNG file: the header, the palette and transparency chunks, the
	/// resolution, and the pixel data for the PDF image.
	/// </summary>
	internal sealed class PngImageInfo
	{
		/// <summary>Height of the image in pixels.</summary>
		internal long Height;

		/// <summary>Width of the image in pixels.</summary>
		internal long Width;

		/// <summary>Bits of each sample: 1, 2, 4, 8 or 16.</summary>
		internal byte BitDepth;

		/// <summary>0 gray, 2 RGB, 3 indexed, 4 gray with alpha, 6 RGB with alpha.</summary>
		internal byte ColorType;

		/// <summary>Compression method of the file (0 is deflate).</summary>
		internal byte CompressionMethod;

		/// <summary>Filter method of the file (0 is the adaptive filters of PNG).</summary>
		internal byte FilterMethod;

		/// <summary>0 for rows in order, 1 for Adam7 interlacing.</summary>
		internal byte InterlaceMethod;

		/// <summary>Horizontal resolution in dots per inch, or 0 when the file doesn't tell.</summary>
		internal double DpiX;

		/// <summary>Vertical resolution in dots per inch, or 0 when the file doesn't tell.</summary>
		internal double DpiY;

		/// <summary>Gets the compressed pixel data, in the form that FlateDecode with predictor 15 reads.</summary>
		internal MemoryStream Data;

		/// <summary>The PLTE chunk: 3 bytes (red, green, blue) for each color.</summary>
		internal byte[] Palette;

		/// <summary>The tRNS chunk.</summary>
		internal byte[] Transparency;

		/// <summary>The alpha of each pixel, compressed as a soft mask, or null.</summary>
		internal byte[] SMask;

		/// <summary>The alpha as a compressed 1-bit image mask, when every pixel is opaque or transparent; else null.</summary>
		internal byte[] OneBitMask;

		internal PngImageInfo(MemoryStream aData)
		{
			Data = aData;
		}
	}
}
