using System;
using System.IO;
using System.IO.Compression;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Reads PNG files for the PDF images. The compressed pixel data of a PNG is already in the form that a PDF
	/// FlateDecode filter with PNG predictors reads, so it is copied as it is; only the alpha channel, which PDF
	/// keeps in a separate soft mask, needs the pixels decoded.
	/// </summary>
	internal static class TPdfPng
	{
		#region Constants
		private static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		private const uint ChunkIHDR = 0x49484452;
		private const uint ChunkPLTE = 0x504C5445;
		private const uint ChunkIDAT = 0x49444154;
		private const uint ChunkTRNS = 0x74524E53;
		private const uint ChunkPHYS = 0x70485973;
		private const uint ChunkIEND = 0x49454E44;

		private const double InchesPerMeter = 0.0254;
		#endregion

		#region Public methods
		/// <summary>
		/// Returns true if the stream starts with the PNG signature. The stream position moves past the bytes read.
		/// </summary>
		internal static bool IsPng(Stream stream)
		{
			byte[] sig = new byte[PngSignature.Length];
			if (ReadFully(stream, sig, sig.Length) < sig.Length) return false;
			for (int i = 0; i < sig.Length; i++)
			{
				if (sig[i] != PngSignature[i]) return false;
			}
			return true;
		}

		/// <summary>
		/// Reads a PNG file into <paramref name="info"/>. The compressed pixel data goes to the stream of info, ready
		/// for a FlateDecode filter with predictor 15. For images with an alpha channel, the color goes to that stream
		/// and the alpha to the soft mask of info (and to a 1-bit mask too, when every pixel is either opaque or
		/// transparent).
		/// </summary>
		internal static void ReadPng(Stream stream, PngImageInfo info)
		{
			if (!IsPng(stream)) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

			bool HasHeader = false;
			using (MemoryStream idat = new MemoryStream())
			{
				byte[] head = new byte[8];
				while (true)
				{
					if (ReadFully(stream, head, 8) < 8) break; //a file without IEND ends here.
					long len = ReadUInt32(head, 0);
					uint chunkType = (uint)ReadUInt32(head, 4);
					if (len > int.MaxValue) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

					byte[] data = new byte[len];
					if (ReadFully(stream, data, data.Length) < data.Length) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
					byte[] crc = new byte[4];
					ReadFully(stream, crc, 4);

					switch (chunkType)
					{
						case ChunkIHDR:
							if (data.Length < 13) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
							info.Width = ReadUInt32(data, 0);
							info.Height = ReadUInt32(data, 4);
							info.BitDepth = data[8];
							info.ColorType = data[9];
							info.CompressionMethod = data[10];
							info.FilterMethod = data[11];
							info.InterlaceMethod = data[12];
							HasHeader = true;
							break;

						case ChunkPLTE:
							info.Palette = data;
							break;

						case ChunkTRNS:
							info.Transparency = data;
							break;

						case ChunkPHYS:
							if (data.Length >= 9 && data[8] == 1) //the unit is the meter.
							{
								info.DpiX = ReadUInt32(data, 0) * InchesPerMeter;
								info.DpiY = ReadUInt32(data, 4) * InchesPerMeter;
							}
							break;

						case ChunkIDAT:
							idat.Write(data, 0, data.Length);
							break;
					}

					if (chunkType == ChunkIEND) break;
				}

				if (!HasHeader || info.Width <= 0 || info.Height <= 0) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

				byte colorType = info.ColorType;
				bool HasAlpha = colorType == 4 || colorType == 6;
				// Interlaced and 16 bit images are rejected by the callers, so their data is passed on as it is.
				if (!HasAlpha || info.BitDepth != 8 || info.InterlaceMethod != 0)
				{
					idat.WriteTo(info.Data);
					return;
				}

				SplitAlpha(idat.ToArray(), checked((int)info.Width), checked((int)info.Height), colorType == 6 ? 3 : 1, info);
			}
		}

		/// <summary>
		/// Returns the soft mask of an indexed image with a transparency chunk: one alpha byte for each pixel, compressed
		/// in the form that a FlateDecode filter with predictor 15 reads.
		/// </summary>
		/// <param name="pngData">The compressed pixel data of the PNG.</param>
		/// <param name="width">Width of the image in pixels.</param>
		/// <param name="height">Height of the image in pixels.</param>
		/// <param name="transparency">Alpha of each palette entry. Entries past its end are opaque.</param>
		/// <param name="bitDepth">Bits of each palette index: 1, 2, 4 or 8.</param>
		internal static byte[] GetPaletteAlpha(byte[] pngData, int width, int height, byte[] transparency, int bitDepth)
		{
			byte[] pixels = Unfilter(Inflate(pngData), width, height, bitDepth);
			int rowBytes = RowLength(width, bitDepth);
			int mask = (1 << bitDepth) - 1;

			byte[] alpha = new byte[height * (width + 1)];
			int k = 0;
			for (int r = 0; r < height; r++)
			{
				alpha[k++] = 0; //no filter in this row.
				int rowStart = r * rowBytes;
				for (int c = 0; c < width; c++)
				{
					int bitPos = c * bitDepth;
					int shift = 8 - bitDepth - (bitPos & 7);
					int index = (pixels[rowStart + (bitPos >> 3)] >> shift) & mask;
					alpha[k++] = index < transparency.Length ? transparency[index] : (byte)255;
				}
			}

			return Deflate(alpha);
		}
		#endregion

		#region Alpha
		/// <summary>
		/// Splits 8 bit pixels with alpha in color and alpha planes, each one compressed with a "no filter" byte at
		/// the start of each row.
		/// </summary>
		private static void SplitAlpha(byte[] pngData, int width, int height, int colorChannels, PngImageInfo info)
		{
			int channels = colorChannels + 1;
			byte[] pixels = Unfilter(Inflate(pngData), width, height, channels * 8);

			byte[] color = new byte[height * (width * colorChannels + 1)];
			byte[] alpha = new byte[height * (width + 1)];
			int maskRowBytes = (width + 7) / 8;
			byte[] mask1Bit = new byte[height * maskRowBytes];
			bool IsBinary = true;

			int p = 0, ci = 0, ai = 0;
			for (int r = 0; r < height; r++)
			{
				color[ci++] = 0;
				alpha[ai++] = 0;
				for (int c = 0; c < width; c++)
				{
					for (int k = 0; k < colorChannels; k++) color[ci++] = pixels[p++];
					byte a = pixels[p++];
					alpha[ai++] = a;
					if (a != 0 && a != 255) IsBinary = false;
					// In an image mask, 1 is a pixel that is not painted.
					if (a == 0) mask1Bit[r * maskRowBytes + (c >> 3)] |= (byte)(0x80 >> (c & 7));
				}
			}

			byte[] colorData = Deflate(color);
			info.Data.Write(colorData, 0, colorData.Length);
			info.SMask = Deflate(alpha);
			if (IsBinary) info.OneBitMask = Deflate(mask1Bit);
		}
		#endregion

		#region Filters
		private static int RowLength(int width, int bitsPerPixel)
		{
			return checked((width * bitsPerPixel + 7) / 8);
		}

		/// <summary>
		/// Reverts the PNG filters of each row, and returns the rows without their filter bytes.
		/// </summary>
		private static byte[] Unfilter(byte[] data, int width, int height, int bitsPerPixel)
		{
			int rowBytes = RowLength(width, bitsPerPixel);
			int bpp = Math.Max(1, bitsPerPixel / 8);
			if (data.Length < (long)height * (rowBytes + 1)) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);

			byte[] result = new byte[height * rowBytes];
			int src = 0;
			for (int r = 0; r < height; r++)
			{
				int filter = data[src++];
				int row = r * rowBytes;
				int prior = row - rowBytes;
				for (int i = 0; i < rowBytes; i++)
				{
					int x = data[src++];
					int a = i >= bpp ? result[row + i - bpp] : 0;
					int b = r > 0 ? result[prior + i] : 0;
					int c = (r > 0 && i >= bpp) ? result[prior + i - bpp] : 0;
					switch (filter)
					{
						case 0: break;
						case 1: x += a; break;
						case 2: x += b; break;
						case 3: x += (a + b) >> 1; break;
						case 4: x += Paeth(a, b, c); break;
						default: PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage); break;
					}
					result[row + i] = (byte)x;
				}
			}
			return result;
		}

		private static int Paeth(int a, int b, int c)
		{
			int p = a + b - c;
			int pa = Math.Abs(p - a);
			int pb = Math.Abs(p - b);
			int pc = Math.Abs(p - c);
			if (pa <= pb && pa <= pc) return a;
			if (pb <= pc) return b;
			return c;
		}
		#endregion

		#region zlib
		/// <summary>
		/// Uncompresses a zlib stream (a 2 byte header, deflate data and an adler-32 checksum).
		/// </summary>
		private static byte[] Inflate(byte[] zlibData)
		{
			if (zlibData == null || zlibData.Length < 2) PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
			using (MemoryStream src = new MemoryStream(zlibData, 2, zlibData.Length - 2))
			using (DeflateStream inflater = new DeflateStream(src, CompressionMode.Decompress))
			using (MemoryStream result = new MemoryStream())
			{
				try
				{
					inflater.CopyTo(result);
				}
				catch (InvalidDataException)
				{
					PdfMessages.ThrowException(PdfErr.ErrInvalidPngImage);
				}
				return result.ToArray();
			}
		}

		/// <summary>
		/// Compresses data as a zlib stream, which is what the PDF FlateDecode filter reads.
		/// </summary>
		private static byte[] Deflate(byte[] data)
		{
			using (MemoryStream result = new MemoryStream())
			{
				result.WriteByte(0x78);
				result.WriteByte(0x9C);
				using (DeflateStream deflater = new DeflateStream(result, CompressionMode.Compress, true))
				{
					deflater.Write(data, 0, data.Length);
				}

				uint adler = Adler32(data);
				result.WriteByte((byte)(adler >> 24));
				result.WriteByte((byte)(adler >> 16));
				result.WriteByte((byte)(adler >> 8));
				result.WriteByte((byte)adler);
				return result.ToArray();
			}
		}

		private static uint Adler32(byte[] data)
		{
			const uint Mod = 65521;
			uint s1 = 1, s2 = 0;
			for (int i = 0; i < data.Length; i++)
			{
				s1 = (s1 + data[i]) % Mod;
				s2 = (s2 + s1) % Mod;
			}
			return (s2 << 16) | s1;
		}
		#endregion

		#region Utilities
		private static long ReadUInt32(byte[] data, int pos)
		{
			return ((long)data[pos] << 24) | ((long)data[pos + 1] << 16) | ((long)data[pos + 2] << 8) | data[pos + 3];
		}

		private static int ReadFully(Stream stream, byte[] buffer, int count)
		{
			int total = 0;
			while (total < count)
			{
				int read = stream.Read(buffer, total, count - total);
				if (read <= 0) break;
				total += read;
			}
			return total;
		}
		#endregion
	}
}
