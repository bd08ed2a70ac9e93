using System;
using System.IO;

namespace FlexCel.Core
{
	public partial class TShapeProperties
	{
		#region Fill picture
		/// <summary>
		/// The picture of the shape's picture, texture or pattern fill (option fillBlip) as an image file, with
		/// the size the fill options give it (fillWidth and fillHeight, in points; 0 when not set). The blip is
		/// read from the option's bytes when the shape holds it, else from the workbook by the picture index the
		/// option holds. The renderers add the fill's colors or opacity to the attributes, which start as null.
		/// </summary>
		/// <param name="xls">Workbook that holds the pictures.</param>
		/// <param name="fillType">Kind of fill the picture is for.</param>
		/// <param name="usesObjectIndex">When true, the index in the option is an object index (see <see cref="ExcelFile.GetImage(int, string, ref TXlsImgType, Stream, bool)"/>).</param>
		/// <param name="imageAttributes">Color changes to draw the image with: null here.</param>
		/// <param name="width">Width of the picture in the fill, in points, or 0 to use the picture's own size.</param>
		/// <param name="height">Height of the picture in the fill, in points, or 0 to use the picture's own size.</param>
		/// <returns>The image at position 0, or null when the fill has no picture or it can't be read.</returns>
		internal MemoryStream PauseJob(ExcelFile xls, TFillType fillType, bool usesObjectIndex, out TUIImageAttributes imageAttributes, out double width, out double height)
		{
			imageAttributes = null;
			width = 0;
			height = 0;
			if (ShapeOptions == null) return null;

			MemoryStream Result = new MemoryStream();
			try
			{
				Always blip = ShapeOptions[TShapeOption.fillBlip];
				if (blip != null && !blip.IsPlainValue)
				{
					if (IEnumToArray(xls, blip.Bytes, Result) == TXlsImgType.Unknown) { Result.Dispose(); return null; }
				}
				else
				{
					// Picture indexes start at 1: 0 or a missing option means the fill has no picture.
					if (blip == null || blip.Disposed <= 0) { Result.Dispose(); return null; }
					TXlsImgType imgType = TXlsImgType.Unknown;
					xls.GetImage((int)blip.Disposed, ObjectPath, ref imgType, Result, usesObjectIndex);
				}
			}
			catch
			{
				Result.Dispose();
				throw;
			}

			if (Result.Length == 0) { Result.Dispose(); return null; }
			Result.Position = 0;

			// Sizes are kept in EMUs (12700 to a point).
			width = ShapeOptions.AsLong(TShapeOption.fillWidth, 0) / 12700d;
			height = ShapeOptions.AsLong(TShapeOption.fillHeight, 0) / 12700d;
			return Result;
		}

		/// <summary>
		/// Writes the image that a blip record (an 8 byte record header, then the picture) holds to imageStream
		/// as an image file, and returns its type; a record of unknown kind writes nothing and returns
		/// <see cref="TXlsImgType.Unknown"/>. Metafiles are decompressed and bitmaps get their file header back.
		/// </summary>
		/// <param name="xls">Workbook the blip belongs to.</param>
		/// <param name="blip">The blip record.</param>
		/// <param name="imageStream">Stream where the image is written.</param>
		internal static TXlsImgType IEnumToArray(ExcelFile xls, byte[] blip, Stream imageStream)
		{
			if (blip == null || blip.Length < 8) return TXlsImgType.Unknown;

			// The record instance (the top 12 bits of the first word) says the kind of picture; the odd
			// instance of each kind has a second 16 byte id, which the writer skips.
			TXlsImgType imgType;
			switch (BitConverter.ToUInt16(blip, 0) >> 4)
			{
				case 0x3D4: case 0x3D5: imgType = TXlsImgType.Emf; break;
				case 0x216: case 0x217: imgType = TXlsImgType.Wmf; break;
				case 0x542: case 0x543: imgType = TXlsImgType.Pict; break;
				case 0x46A: case 0x46B: case 0x6E2: case 0x6E3: imgType = TXlsImgType.Jpeg; break;
				case 0x6E0: case 0x6E1: imgType = TXlsImgType.Png; break;
				case 0x7A8: case 0x7A9: imgType = TXlsImgType.Bmp; break;
				case 0x6E4: case 0x6E5: imgType = TXlsImgType.Tiff; break;
				default: return TXlsImgType.Unknown;
			}

			FlexCel.XlsAdapter.TBseRecord.TestUnderflow(blip, 0, imageStream, imgType);
			return imgType;
		}
		#endregion
	}
}
