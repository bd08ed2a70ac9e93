using System;
using System.IO;
using System.Text;

namespace FlexCel.Core
{
	/// <summary>
	/// Reads what the bytes of an image say about it: its format, the orientation of a photo, an OLE header
	/// before it; and turns bitmaps into the device independent bitmaps that xls files store.
	/// </summary>
	internal static class ImageUtils
	{
		#region Image type
		private static bool StartsWith(byte[] data, int offset, params byte[] signature)
		{
			if (data == null || offset < 0 || data.Length - offset < signature.Length) return false;
			for (int i = 0; i < signature.Length; i++)
			{
				if (data[offset + i] != signature[i]) return false;
			}
			return true;
		}

		private static bool IsSvg(byte[] data, int offset)
		{
			int Len = Math.Min(1024, data.Length - offset);
			if (Len <= 0) return false;
			string Head = Encoding.UTF8.GetString(data, offset, Len).TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
			if (!Head.StartsWith("<", StringComparison.Ordinal)) return false;
			return Head.IndexOf("<svg", StringComparison.OrdinalIgnoreCase) >= 0;
		}

		/// <summary>
		/// Format of the image that starts at <paramref name="offset"/>, from its signature.
		/// <see cref="TXlsImgType.Unknown"/> when no format is recognized.
		/// </summary>
		public static TXlsImgType GetImageType(byte[] data, int offset)
		{
			if (data == null) return TXlsImgType.Unknown;
			if (StartsWith(data, offset, 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A)) return TXlsImgType.Png;
			if (StartsWith(data, offset, 0xFF, 0xD8, 0xFF)) return TXlsImgType.Jpeg;
			if (StartsWith(data, offset, (byte)'G', (byte)'I', (byte)'F', (byte)'8')) return TXlsImgType.Gif;
			if (StartsWith(data, offset, (byte)'I', (byte)'I', 0x2A, 0x00) || StartsWith(data, offset, (byte)'M', (byte)'M', 0x00, 0x2A)) return TXlsImgType.Tiff;
			if (TryHandleRedo(data, offset)) return TXlsImgType.Bmp;
			// An EMF starts with its header record (type 1) and has the " EMF" signature at byte 40.
			if (StartsWith(data, offset, 0x01, 0x00, 0x00, 0x00) && StartsWith(data, offset + 40, 0x20, 0x45, 0x4D, 0x46)) return TXlsImgType.Emf;
			// A WMF is either placeable (with its own key) or starts with the standard header of 9 words.
			if (StartsWith(data, offset, 0xD7, 0xCD, 0xC6, 0x9A)) return TXlsImgType.Wmf;
			if (StartsWith(data, offset, 0x01, 0x00, 0x09, 0x00) || StartsWith(data, offset, 0x02, 0x00, 0x09, 0x00)) return TXlsImgType.Wmf;
			if (IsSvg(data, offset)) return TXlsImgType.Svg;
			return TXlsImgType.Unknown;
		}

		/// <summary>
		/// The type of the image whose bytes are data (from their start), or Unknown.
		/// </summary>
		public static TXlsImgType GetImageType(byte[] data)
		{
			if (data == null) return TXlsImgType.Unknown;
			return GetImageType(data, 0);
		}

		/// <summary>
		/// Format of the image that starts at the position of the stream. The position is left where it was.
		/// </summary>
		public static TXlsImgType GetImageType(Stream data)
		{
			long Pos = data.Position;
			byte[] Head = new byte[1024];
			int Read = 0;
			int r;
			while (Read < Head.Length && (r = data.Read(Head, Read, Head.Length - Read)) > 0) Read += r;
			data.Position = Pos;
			if (Read < Head.Length) Array.Resize(ref Head, Read);
			return GetImageType(Head, 0);
		}

		/// <summary>
		/// The image inside data that an OLE container (as in the picture fields of some databases) keeps after
		/// a header of its own. Data that already starts with an image, or where no image is found, is returned
		/// as is.
		/// </summary>
		public static byte[] StripOLEHeader(byte[] data)
		{
			if (data == null || GetImageType(data, 0) != TXlsImgType.Unknown) return data;
			for (int i = 1; i < data.Length; i++)
			{
				switch (GetImageType(data, i))
				{
					case TXlsImgType.Png:
					case TXlsImgType.Jpeg:
					case TXlsImgType.Gif:
					case TXlsImgType.Tiff:
					case TXlsImgType.Emf:
						return GetStart(data, i);

					case TXlsImgType.Bmp:
						// "BM" is common in any data: take it only when the size it gives fits in what is left.
						int Size = BitConverter.ToInt32(data, i + 2);
						if (Size > 14 && Size <= data.Length - i) return GetStart(data, i);
						break;
				}
			}
			return data;
		}

		/// <summary>
		/// Detects the type of an image that comes without one, and when asked, turns an image of no known type
		/// into PNG through the graphics of the build (which reads more formats than the signatures above).
		/// </summary>
		/// <param name="data">Image. On return, the converted image if it was converted.</param>
		/// <param name="imgType">Type of the image; on return, the detected or converted type.</param>
		/// <param name="convertUnknown">If true, an image of unknown type is converted to PNG.</param>
		public static void StartListening(ref byte[] data, ref TXlsImgType imgType, bool convertUnknown)
		{
			if (data == null) return;
			if (imgType == TXlsImgType.Unknown) imgType = GetImageType(data, 0);
			if (imgType != TXlsImgType.Unknown || !convertUnknown) return;

			using (MemoryStream Src = new MemoryStream(data))
			using (TUIImage Img = TUIImage.FromStream(Src))
			using (MemoryStream Dest = new MemoryStream())
			{
				imgType = Img.Save(Dest, TXlsImgType.Png);
				data = Dest.ToArray();
			}
		}
		#endregion

		#region Jpeg orientation
		private static int ReadU16(byte[] data, int pos, bool littleEndian)
		{
			return littleEndian ? data[pos] | (data[pos + 1] << 8) : (data[pos] << 8) | data[pos + 1];
		}

		private static int ReadI32(byte[] data, int pos, bool littleEndian)
		{
			return littleEndian
				? data[pos] | (data[pos + 1] << 8) | (data[pos + 2] << 16) | (data[pos + 3] << 24)
				: (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
		}

		/// <summary>
		/// Orientation of a JPEG photo, from the Orientation tag of its EXIF data. <see cref="TJpegOrientation.Normal"/>
		/// for other images, photos without the tag and damaged data.
		/// </summary>
		public static TJpegOrientation GetJPEGOrientation(byte[] data)
		{
			if (GetImageType(data, 0) != TXlsImgType.Jpeg) return TJpegOrientation.Normal;
			int Pos = 2;
			while (Pos + 4 <= data.Length && data[Pos] == 0xFF)
			{
				int Marker = data[Pos + 1];
				if (Marker == 0xD9 || Marker == 0xDA) break; // end of image, or start of the compressed data.
				int SegLen = ReadU16(data, Pos + 2, false);
				if (SegLen < 2) break;
				int SegStart = Pos + 4;
				int SegEnd = Math.Min(data.Length, Pos + 2 + SegLen);
				if (Marker == 0xE1 && SegEnd - SegStart > 14 && StartsWith(data, SegStart, (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0))
				{
					TJpegOrientation Result;
					if (ReadExifOrientation(data, SegStart + 6, SegEnd, out Result)) return Result;
				}
				Pos += 2 + SegLen;
			}
			return TJpegOrientation.Normal;
		}

		private static bool ReadExifOrientation(byte[] data, int tiffStart, int end, out TJpegOrientation orientation)
		{
			orientation = TJpegOrientation.Normal;
			bool Little;
			if (StartsWith(data, tiffStart, (byte)'I', (byte)'I')) Little = true;
			else if (StartsWith(data, tiffStart, (byte)'M', (byte)'M')) Little = false;
			else return false;

			int Ifd = tiffStart + ReadI32(data, tiffStart + 4, Little);
			if (Ifd < tiffStart || Ifd + 2 > end) return false;
			int Count = ReadU16(data, Ifd, Little);
			for (int i = 0; i < Count; i++)
			{
				int Entry = Ifd + 2 + i * 12;
				if (Entry + 12 > end) return false;
				if (ReadU16(data, Entry, Little) != 0x0112) continue;
				int Value = ReadU16(data, Entry + 8, Little);
				if (Value < 1 || Value > 8) return false;
				orientation = (TJpegOrientation)Value;
				return true;
			}
			return false;
		}
		#endregion

		#region Bitmaps
		/// <summary>
		/// True if a bitmap file (with its "BM" file header) starts at <paramref name="offset"/>. The bitmaps that
		/// xls files store have no file header.
		/// </summary>
		public static bool TryHandleRedo(byte[] data, int offset)
		{
			return StartsWith(data, offset, (byte)'B', (byte)'M');
		}

		/// <summary>
		/// The bytes of data from <paramref name="start"/> on, as a new array.
		/// </summary>
		public static byte[] GetStart(byte[] data, int start)
		{
			if (start <= 0) return data;
			if (start >= data.Length) return new byte[0];
			byte[] Result = new byte[data.Length - start];
			Array.Copy(data, start, Result, 0, Result.Length);
			return Result;
		}

		/// <summary>
		/// Writes a bitmap file as the device independent bitmap that xls files store: a core header
		/// (BITMAPCOREHEADER) and 24 bit pixels, bottom row first. Uncompressed bitmaps of 1, 4, 8, 24 and 32
		/// bits per pixel are read.
		/// </summary>
		/// <returns>False, with nothing written, if the file can't be read or is too big for a core header.</returns>
		public static bool GetUserAsync(byte[] bmpFile, Stream outStream)
		{
			if (!TryHandleRedo(bmpFile, 0) || bmpFile.Length < 26) return false;
			int PixelStart = ReadI32(bmpFile, 10, true);
			int HeaderSize = ReadI32(bmpFile, 14, true);
			int Width, Height, BitCount, Compression = 0, ColorsUsed = 0, PaletteEntrySize;
			if (HeaderSize == 12)
			{
				Width = ReadU16(bmpFile, 18, true);
				Height = (short)ReadU16(bmpFile, 20, true);
				BitCount = ReadU16(bmpFile, 24, true);
				PaletteEntrySize = 3;
			}
			else
			{
				if (HeaderSize < 40 || bmpFile.Length < 14 + 40) return false;
				Width = ReadI32(bmpFile, 18, true);
				Height = ReadI32(bmpFile, 22, true);
				BitCount = ReadU16(bmpFile, 28, true);
				Compression = ReadI32(bmpFile, 30, true);
				ColorsUsed = ReadI32(bmpFile, 46, true);
				PaletteEntrySize = 4;
			}

			bool TopDown = Height < 0;
			if (TopDown) Height = -Height;
			if (Width <= 0 || Height <= 0 || Width > ushort.MaxValue || Height > ushort.MaxValue) return false;
			// BI_RGB, or BI_BITFIELDS with 32 bits (the byte order GDI+ writes: blue, green, red, alpha).
			if (Compression != 0 && !(Compression == 3 && BitCount == 32)) return false;
			if (BitCount != 1 && BitCount != 4 && BitCount != 8 && BitCount != 24 && BitCount != 32) return false;

			int PaletteStart = 14 + HeaderSize;
			if (Compression == 3 && HeaderSize == 40) PaletteStart += 12; // the three masks follow the header.
			int PaletteCount = BitCount <= 8 ? (ColorsUsed > 0 ? ColorsUsed : 1 << BitCount) : 0;
			if (PaletteStart + PaletteCount * PaletteEntrySize > bmpFile.Length) return false;

			int SrcStride = ((Width * BitCount + 31) / 32) * 4;
			if (PixelStart < 0 || (long)PixelStart + (long)SrcStride * Height > bmpFile.Length) return false;
			int DestStride = ((Width * 24 + 31) / 32) * 4;

			byte[] Header = new byte[12];
			BitConverter.GetBytes(12).CopyTo(Header, 0);
			BitConverter.GetBytes((ushort)Width).CopyTo(Header, 4);
			BitConverter.GetBytes((ushort)Height).CopyTo(Header, 6);
			BitConverter.GetBytes((ushort)1).CopyTo(Header, 8);
			BitConverter.GetBytes((ushort)24).CopyTo(Header, 10);
			outStream.Write(Header, 0, Header.Length);

			byte[] Row = new byte[DestStride];
			for (int y = 0; y < Height; y++)
			{
				// The rows are written bottom first: in a top-down file that is the last row.
				int SrcRow = PixelStart + (TopDown ? Height - 1 - y : y) * SrcStride;
				for (int x = 0; x < Width; x++)
				{
					int Src;
					switch (BitCount)
					{
						case 24: Src = SrcRow + x * 3; break;
						case 32: Src = SrcRow + x * 4; break;
						default:
							int Bit = x * BitCount;
							int Index = (bmpFile[SrcRow + Bit / 8] >> (8 - BitCount - Bit % 8)) & ((1 << BitCount) - 1);
							if (Index >= PaletteCount) Index = 0;
							Src = PaletteStart + Index * PaletteEntrySize;
							break;
					}
					Row[x * 3] = bmpFile[Src];
					Row[x * 3 + 1] = bmpFile[Src + 1];
					Row[x * 3 + 2] = bmpFile[Src + 2];
				}
				outStream.Write(Row, 0, Row.Length);
			}
			return true;
		}
		#endregion

		#region Other names
		/// <summary>Same as <see cref="TryHandleRedo"/>.</summary>
		public static bool GetBehaviors(byte[] data, int offset) { return TryHandleRedo(data, offset); }
		/// <summary>Same as <see cref="TryHandleRedo"/>.</summary>
		public static bool GetMock(byte[] data, int offset) { return TryHandleRedo(data, offset); }
		/// <summary>
		/// The device independent bitmap that starts at <paramref name="start"/> (as xls files store it, see <see cref="GetUserAsync"/>)
		/// as a bitmap file: the "BM" file header, which gives where the pixels start, goes before it.
		/// </summary>
		public static byte[] ParseDocument(byte[] data, int start)
		{
			byte[] Dib = GetStart(data, start);
			if (Dib.Length < 12 || TryHandleRedo(Dib, 0)) return Dib;
			int HeaderSize = ReadI32(Dib, 0, true);
			bool CoreHeader = HeaderSize == 12;
			int BitCount = CoreHeader ? ReadU16(Dib, 10, true) : Dib.Length >= 16 ? ReadU16(Dib, 14, true) : 0;
			int ColorsUsed = !CoreHeader && Dib.Length >= 36 ? ReadI32(Dib, 32, true) : 0;
			int PaletteSize = BitCount <= 8 ? (ColorsUsed > 0 ? ColorsUsed : 1 << BitCount) * (CoreHeader ? 3 : 4) : 0;
			byte[] Result = new byte[14 + Dib.Length];
			Result[0] = (byte)'B';
			Result[1] = (byte)'M';
			BitConverter.GetBytes(Result.Length).CopyTo(Result, 2);
			BitConverter.GetBytes(14 + HeaderSize + PaletteSize).CopyTo(Result, 10);
			Dib.CopyTo(Result, 14);
			return Result;
		}
		/// <summary>Same as <see cref="GetStart"/>.</summary>
		public static byte[] CanReadOptions(byte[] data, int start) { return GetStart(data, start); }
		/// <summary>Same as <see cref="GetUserAsync"/>.</summary>
		public static bool ExecuteView(byte[] bmpFile, Stream outStream) { return GetUserAsync(bmpFile, outStream); }
		/// <summary>Same as <see cref="GetUserAsync"/>.</summary>
		public static bool FlushLog(byte[] bmpFile, Stream outStream) { return GetUserAsync(bmpFile, outStream); }
		#endregion
	}
}
