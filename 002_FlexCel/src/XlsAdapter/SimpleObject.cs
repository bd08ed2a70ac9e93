/*
 * Builds a SaveCommand that holds an image blob made from raw image bytes. A header buffer is
 * created, part of it goes into a memory stream, and the image data is appended in a layout chosen
 * by image type. JPEG, PNG, TIFF and GIF data are copied whole, and BMP data may drop a leading
 * header. Other types get length and bounds fields before the data that ArglistAccess.Advance
 * writes. The buffer is then filled with type and length values and handed to SaveCommand with the
 * stream.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	#region Helpers

	internal static class SimpleObject
	{
		internal static SaveCommand RightsFor(byte[] String1, TXlsImgType CharValue, BoundedCache SkipLockedRows, HintAttribute SelectionBrush)
		{
			byte[] ma = Address.PagedQuery(String1, 36, 2);
			using (MemoryStream InputIdtoGrpch = new MemoryStream())
			{
				// Sixteen bytes from offset 2 of the buffer are written first, ahead of the image
				// data.
				InputIdtoGrpch.Write(ma, 2, 16);

				if (CharValue == TXlsImgType.Jpeg || CharValue == TXlsImgType.Png || CharValue == TXlsImgType.Tiff || CharValue == TXlsImgType.Gif)
				{
					CreateRevert(String1, CharValue, InputIdtoGrpch);
				}
				else if (CharValue == TXlsImgType.Bmp)
				{
					PushEach(String1, CharValue, InputIdtoGrpch);
				}
				else
				{
					HandleSubAny(String1, CharValue, InputIdtoGrpch);
				}

				ma[0] = ((byte)TagReader.RemoveNonceRow(CharValue));
				ma[1] = 4;
				FlexCel.Core.ChildDto.PopLast(ma, 18, 0xFF);
				// Offset 20 stores the stream length plus 8. That value is read back below, and
				// the outer record size is that value plus the buffer length.
				FlexCel.Core.ChildDto.AddAfterSelf(ma, 20, InputIdtoGrpch.Length + 0x08);
				FlexCel.Core.ChildDto.AddAfterSelf(ma, 24, 0L);
				FlexCel.Core.ChildDto.AddAfterSelf(ma, 28, 0L);

				SaveCommand Ordinals = new SaveCommand(new UriElement(){AutoSort = 61447,
					MemberNames = 2 + ((int)TagReader.RemoveNonceRow(CharValue) << 4),
					DefaultPoint = FlexCel.Core.ChildDto.TestCredential(ma, 20) + ma.Length}, SkipLockedRows, SelectionBrush, SkipLockedRows.Libexec);
				UriElement BlipHeader = new UriElement() { AutoSort = TagReader.AsGetAsync(CharValue), MemberNames = (int)TagReader.WhenAnyDynamic(CharValue) << 0x4,
                DefaultPoint = InputIdtoGrpch.Length};
				InputIdtoGrpch.Position = 0;
				Ordinals.AssertMany(ma, BlipHeader, InputIdtoGrpch);
				return Ordinals;
			}
		}

		private static void CreateRevert(byte[] BuildLogger, TXlsImgType RemainingSeats, Stream NameSuffix)
		{
			NameSuffix.WriteByte(0xFF);
			NameSuffix.Write(BuildLogger, 0, BuildLogger.Length);
		}

		private static void PushEach(byte[] IsDestructor, TXlsImgType ItemId, Stream Optimization)
		{
			int OurIndex = 0;
			// When the 16-bit value at offset 0 equals 0x4d42, writing starts at offset 14.
			// Otherwise the whole array follows the 0xFF byte.
			if (FlexCel.Core.ChildDto.GetAndSet(IsDestructor, 0) == 0x4d42)
			{ //skip BFH
				OurIndex = 14;
			}
			Optimization.WriteByte(0xFF);
			Optimization.Write(IsDestructor, OurIndex, IsDestructor.Length - OurIndex);
		}

		private static void HandleSubAny(byte[] Symmetry, TXlsImgType Standalone, Stream LabelToken)
		{
			byte[] size;
			long start_fmo;

			byte[] bl = BitConverter.GetBytes((uint)Symmetry.Length);
			LabelToken.Write(bl, 0, bl.Length);

			if (Standalone == TXlsImgType.Wmf)
			{
				// Each 16-bit value at offsets 6, 8, 10 and 12 is widened to 32 bits, so the
				// bounds take 16 bytes.
				LabelToken.Write(BitConverter.GetBytes((Int32)BitConverter.ToInt16(Symmetry, 6)), 0, 4); //Upper Left
				LabelToken.Write(BitConverter.GetBytes((Int32)BitConverter.ToInt16(Symmetry, 8)), 0, 4);
				LabelToken.Write(BitConverter.GetBytes((Int32)BitConverter.ToInt16(Symmetry, 10)), 0, 4);
				LabelToken.Write(BitConverter.GetBytes((Int32)BitConverter.ToInt16(Symmetry, 12)), 0, 4);
				byte[] header = {24, 240, 255, 0, 24, 240, 255, 0};
				LabelToken.Write(header, 0, header.Length);
			}
			else
			{
				byte[] dpi = new byte[16];
				Array.Copy(Symmetry, 8, dpi, 0, dpi.Length);
				LabelToken.Write(dpi, 0, dpi.Length);

                // Width subtracts the value at offset 24 from the one at 32, and height subtracts
                // offset 28 from 36. For example, 100 and 1100 give 1000, which is written as
                // 360000.
                int sizeX = (BitConverter.ToInt32(Symmetry, 32) - BitConverter.ToInt32(Symmetry, 24));
                int sizeY = (BitConverter.ToInt32(Symmetry, 36) - BitConverter.ToInt32(Symmetry, 28));

				byte[] size_x = BitConverter.GetBytes(sizeX * 360);
				LabelToken.Write(size_x, 0, size_x.Length);

				byte[] size_y = BitConverter.GetBytes(sizeY * 360);
				LabelToken.Write(size_y, 0, size_y.Length);
			}

			size = new byte[] { 0, 0, 0, 0, 0, 254 };
			// The position is kept so the six placeholder bytes can be overwritten once the length
			// of the data written by Advance is known.
			start_fmo = LabelToken.Position;

			LabelToken.Write(size, 0, 6);

			ArglistAccess.Advance(Symmetry, LabelToken, (Standalone == TXlsImgType.Emf));

			LabelToken.Position = start_fmo;
			// For example, if start_fmo is 40 and the stream ends at 146, the value written is
			// 100.
			Sh.Write32(LabelToken, (UInt32)(LabelToken.Length - start_fmo - 6)); //6 bytes already written.

			LabelToken.Position = LabelToken.Length;
		}

	}

	#endregion
}
