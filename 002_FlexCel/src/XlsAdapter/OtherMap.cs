/*
 * Holds one stored picture record as a byte buffer whose first byte selects the image format,
 * whose byte 33 is added to a fixed 36-byte start to find the picture data, and whose offset 24
 * holds a value that IsDefault and NewLines adjust. WithContext writes the stored bytes out as an
 * image stream, building a file header for bitmaps and passing metafiles to a separate writer.
 * Tiff and Gif records are converted on first use, after which GetUnixTime and Route2 forward to a
 * record built from the converted data.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class OtherMap: CultureChange
	{
		internal OtherMap(ClassWithGuid flxData, KayakRegistry fWorkbookGlobals, DatabaseSchema parser, OpenImagesPad recordCatalog)
			: base(flxData, fWorkbookGlobals, parser, recordCatalog)
		{
		}

		internal int Alterations;
		internal TCellAddressRange RetryStrategy;
		/// <summary>
		/// Set only by VerifyAssigned and RemapNormal; a non-null JsonPath means the converted data
		/// is held here.
		/// </summary>
		StaticVisitor TimerService;


		/// <summary>
		/// Returns at once once JsonPath is set, so the conversion runs at most once per record;
		/// other formats leave JsonPath null and use the stored bytes as they are.
		/// </summary>
		private void VerifyAssigned()
		{
			if (TimerService.JsonPath != null) return;
			if (GetFilesIn() == TXlsImgType.Tiff || GetFilesIn()== TXlsImgType.Gif) //Layout is always wrong for images. Also gif is assumed to come from ChartFX, and its layout is always wrong. Excel ignores this.
			{
				using (MemoryStream tmp = new MemoryStream())
				{
					TXlsImgType dummy;
					OtherMap.InsertAsRight(ThrowOnStop, tmp, out dummy);
					TimerService.JsonPath = PathIsEmpty.Test2x1x2(tmp.ToArray(), out TimerService.ServiceClient);
				}
			}
		}

		/// <summary>
		/// Passes +1 for offset 24, the same field CompleteCalled reads.
		/// </summary>
		internal void IsDefault()
		{
			FlexCel.Core.Preferences.IsWhitespace(ThrowOnStop, 24, 1);
		}

		internal void NewLines()
		{
			// Passes -1 for offset 24; when CompleteCalled then reads 0, the record is handed to
			// KeyGenerator's AddCandidates.
			FlexCel.Core.Preferences.IsWhitespace(ThrowOnStop, 24, -1);
			if (CompleteCalled == 0 && AllTypeMaps.KeyGenerator != null)
				AllTypeMaps.KeyGenerator.ViewType.AddCandidates(this);
		}


		internal override void GetUnixTime(FlexCel.Core.MongoUtils feti, CV_PMFR32_NVMA rti, UpdateReason mso)
		{
			VerifyAssigned();
			if (TimerService.JsonPath  != null)
			{
				// The converted record must not need converting again, so a non-null JsonPath on
				// it is treated as an internal error.
				OtherMap dataReader = StartCore.StateFormatter(TimerService.JsonPath,  TimerService.ServiceClient, AllTypeMaps, Unaligned);
				if (dataReader.TimerService.JsonPath  != null) FlxMessages.ThrowException(FlxErr.ErrInternal);
				// Copies this record's offset-24 value into the converted record before forwarding
				// the call.
				FlexCel.Core.Preferences.EnforceMerge(dataReader.ThrowOnStop, 24, CompleteCalled);
				dataReader.GetUnixTime(feti, rti, mso);
				return;
			}
			base.GetUnixTime(feti, rti, mso);
		}

		internal override long Route2()
		{
			VerifyAssigned();
			if (TimerService.JsonPath != null)
			{
				OtherMap dataReader = StartCore.StateFormatter(TimerService.JsonPath, TimerService.ServiceClient, AllTypeMaps, Unaligned);
				if (dataReader.TimerService.JsonPath != null) FlxMessages.ThrowException(FlxErr.ErrInternal);
				return dataReader.Route2();
			}
			return base.Route2();
		}

		protected override MvxSourceStep RemapNormal(int taskId, int addlEntries, DatabaseSchema parser, KayakRegistry parentKeywords, CoreTick bm)
		{
			// The copy's offset-24 field is reset to 0 and it gets its own CacheLongTime result
			// rather than sharing this record's.
			OtherMap dataReader = (OtherMap)base.RemapNormal(taskId, addlEntries, parser, parentKeywords, bm);
			FlexCel.Core.Preferences.EnforceMerge(dataReader.ThrowOnStop, 24, 0);
			dataReader.TimerService = TimerService.CacheLongTime();
			return dataReader;
		}

		internal long CompleteCalled { get { return FlexCel.Core.Preferences.GetUsingList(ThrowOnStop, 24); } }

		/// <summary>
		/// A null argument sorts after this record. Otherwise records are ordered by CurPos, then
		/// by bytes 2 to 17, then by the picture bytes.
		/// </summary>
		internal override int LeftBalance(MvxSourceStep Result)
		{
			if (Result == null) return -1;
			if (CurPos < Result.CurPos) return -1;
			if (CurPos > Result.CurPos) return 1;

			OtherMap fca = (OtherMap)Result;

			for (int i = 2; i < 18; i++)
			{
				if (ThrowOnStop[i] < fca.ThrowOnStop[i]) return -1;
				if (ThrowOnStop[i] > fca.ThrowOnStop[i]) return 1;
			}
			return ExpectInt32(ThrowOnStop, fca.ThrowOnStop);
		}

		private static int ExpectInt32(byte[] a1, byte[] a2)
		{
			// Both arrays are read from a1's data start up to a1's length, so the caller compares
			// them only once their CurPos values match.
			int start = 36 + EnsureIsZero(a1);
			for (int i = start; i < a1.Length; i++)
			{
				if (a1[i] < a2[i]) return -1;
				if (a1[i] > a2[i]) return 1;
			}
			return 0;
		}

		internal void ReadOverrides(byte[] opts2, ClassWithGuid header, Stream huge)
		{
			// The header, the extra bytes counted at byte 33, header.IsLast bytes and the stream
			// must add up exactly to CurPos, or an internal error is raised.
			if (36 + EnsureIsZero(ThrowOnStop) + huge.Length + header.IsLast != CurPos)
				XlsMessages.ThrowException(XlsErr.ErrInternal); //this can not be corrected by shifting.

			opts2.CopyTo(ThrowOnStop, 0);
			header.PrimaryColor.CopyTo(ThrowOnStop, 36 + EnsureIsZero(ThrowOnStop));
			// The stream is read into the buffer just after the header.IsLast bytes that follow
			// the header copy.
			Sh.Read(huge, ThrowOnStop, 36 + EnsureIsZero(ThrowOnStop) + header.IsLast, (int)huge.Length);
			AccessResult = CurPos;
		}

		internal void VisitKeywords(Stream fts, out TXlsImgType imgType)
		{
			InsertAsRight(ThrowOnStop, fts, out imgType);
		}

		internal TXlsImgType GetFilesIn()
		{
			return CastAs(ThrowOnStop);
		}
		public static void InsertAsRight(byte[] buf, Stream fts, out TXlsImgType imgType)
		{
			imgType = CastAs(buf);
			WithContext(buf, 36 + EnsureIsZero(buf), fts, imgType);
		}

		/// <summary>
		/// The value at byte 33 is added to 36 wherever the picture data start is needed.
		/// </summary>
		static byte EnsureIsZero(byte[] a)
		{
			return a[33];
		}

		static TXlsImgType CastAs(byte[] object2)
		{
			switch ((KeyProcessor)object2[0])
			{
				case KeyProcessor.Value1:
					return TXlsImgType.Emf;

				case KeyProcessor.SectThunk:
					return TXlsImgType.Wmf;

				case KeyProcessor.FoundIssues:
					return TXlsImgType.Jpeg;

				case KeyProcessor.Bitmask:
					return TXlsImgType.Png;

				case KeyProcessor.TypeParameter:
					return TXlsImgType.Bmp;

				case KeyProcessor.DynamicKeyword:
					return TXlsImgType.Gif;

				case KeyProcessor.UsingCounts:
					return TXlsImgType.Tiff;

				default:
					return TXlsImgType.Unknown;
			}
		}

		/// <summary>
		/// Does nothing when fts is null. Example: with byte 33 at 0, a Png starts at 36 + 8 + 17 =
		/// 61, or at 77 when the masked signature matches.
		/// </summary>
		public static void WithContext(byte[] b, int offset, Stream fts, TXlsImgType imgType)
		{
			if (fts == null) return;

			int length = 16;
			if (imgType == TXlsImgType.Jpeg || imgType == TXlsImgType.Png || imgType == TXlsImgType.Bmp || imgType == TXlsImgType.Gif || imgType == TXlsImgType.Tiff)
				length = 17;

			int contentPos = offset + 8 + length;
			ushort signature = FlexCel.Core.Preferences.CreateField(b, offset);
			// The low four bits are cleared before the signature is compared with each format's
			// value.
			ushort signature1 = (ushort)(signature & 0xFFF0);

			switch (imgType)
			{
				case TXlsImgType.Emf:
					if (signature1 == 15696)
					{
						contentPos += 16;
					}
					break;
				case TXlsImgType.Wmf:
					if (signature1 == 8560)
					{
						contentPos += 16;
					}
					break;
				case TXlsImgType.Jpeg:
					if (signature1 == 18096 || signature1 == 28208) //First one is the standard Jpeg header, second one is the header used in MS Office PhotoStudio
					{
						contentPos += 16;
					}
					break;
				case TXlsImgType.Png:
					if (signature1 == 28176)
					{
						contentPos += 16;
					}
					break;
				case TXlsImgType.Bmp:
					if (signature1 == 31376)
					{
						contentPos += 16;
					}
					break;
				case TXlsImgType.Pict:
					if (signature1 == 21552)
					{
						contentPos += 16;
					}
					break;
				case TXlsImgType.Tiff:
					if (signature1 == 28240)
					{
						contentPos += 16;
					}
					break;
			}

			// Builds a 14-byte file header: the total size is 14 plus the bytes written, and the
			// data offset is corrected for the color table.
			if (imgType == TXlsImgType.Bmp)
			{
				byte[] newSig = new byte[14];
				FlexCel.Core.Preferences.InsertAt(newSig, 0, 0x4D42);
				FlexCel.Core.Preferences.EnforceMerge(newSig, 2, (UInt32)(14 + b.Length - contentPos));
				int bfOffBits = FlexCel.Core.Preferences.CreateField(b, contentPos);
				//This is a hack. The excel clipboard puts color registry at the end of the RGB structure instead of using the right structure
				//Or the correct size. We fix it here.
				int colorTable, colorSize;
				int posColorEntries = 0, numColorEntries = 4;
				// A first field of 12 or less uses 3 bytes per color entry and reads the bit count
				// at +10; larger ones use 4 and read it at +14.
				if (bfOffBits <= 12)
				{
					colorSize = FlexCel.Core.Preferences.CreateField(b, contentPos + 10);
					colorTable = colorSize;
					numColorEntries = 3;
				}
				else
				{
					colorSize = FlexCel.Core.Preferences.CreateField(b, contentPos + 14);
					posColorEntries = FlexCel.Core.Preferences.CreateField(b, contentPos + 12);
					colorTable = FlexCel.Core.Preferences.CreateField(b, contentPos + 30);
					if (colorTable == 0 && colorSize < 24)
						colorTable = colorSize;
				}

				// Example: first field 40, bit count 8, table field 0, so the table value becomes
				// 8, giving 40 + 4 × 256 = 1064 and a stored offset of 14 + 1064 = 1078.
				if (colorSize < 16)
				{
					bfOffBits += numColorEntries * (1 << colorTable);
				}
				else if (posColorEntries != 0 && colorTable > 0)
				{
					bfOffBits += numColorEntries * (1 << colorTable);
				}

				FlexCel.Core.Preferences.InsertAt(newSig, 10, 14 + bfOffBits);
				fts.Write(newSig, 0, newSig.Length);
			}

			// Metafiles go to LookupBlock, where the flag separates Emf (true) from Wmf (false);
			// every other format is written unchanged from contentPos to the end of the buffer.
			if (imgType == TXlsImgType.Wmf)
			{
				Int64Enum.LookupBlock(b, contentPos, fts, false);
			}
			else if (imgType == TXlsImgType.Emf)
			{
				Int64Enum.LookupBlock(b, contentPos, fts, true);
			}
			else
			{
				fts.Write(b, contentPos, b.Length - contentPos);
			}
		}
	}
}
