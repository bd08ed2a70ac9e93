/*
 * Holds an image for a record with id 233, either read from a record and its continuation records
 * or built from image bytes and a type. Read data keeps an 8-byte header whose bytes 4 to 7 give
 * the length of the rest. Saving first turns the stored bytes into a header plus BMP form once and
 * caches them in Grammar. TotalStreamSize and SaveToStream then split that cache into a first
 * record and continuation records with id 60. TypeListEquals goes the other way and gives callers
 * the image bytes and their detected type.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class TaskCheckpoint : TBaseRecord
	{
		/// <summary>
		/// Image type of the stored bytes; file data is always Bmp.
		/// </summary>
		internal TXlsImgType Base64Encoded;
		/// <summary>
		/// Raw image bytes; for file data these include the 8-byte header.
		/// </summary>
		private readonly byte[] NotJoinMeeting;
		/// <summary>
		/// Bytes to save, built by DoesFileExist on first use and reused after.
		/// </summary>
		private byte[] Grammar;
		/// <summary>
		/// The byte buffer is copied so the two records never share it; Grammar is not carried
		/// over, so the copy rebuilds it when saved.
		/// </summary>
		protected override TBaseRecord DoCopy(TCopyContext context)
		{
			byte[] array = new byte[NotJoinMeeting.Length];
			Array.Copy(NotJoinMeeting, array, NotJoinMeeting.Length);
			return new TaskCheckpoint(Base64Encoded, array)
			{
				ThrowSym = ThrowSym
			};
		}

		/// <summary>
		/// True when the bytes came from a file record and so already start with the header.
		/// </summary>
		private bool ThrowSym;
		/// <summary>
		/// Count of bytes filled in NotJoinMeeting so far; equals its length once all data is in.
		/// </summary>
		private int OnlyNancy;
		/// <summary>
		/// Largest data size of the first saved record; the same value is used as a literal in
		/// TotalStreamSize and SaveToStream.
		/// </summary>
		private const int Female = 8220;

		/// <summary>
		/// Largest data size of each continuation record, also used as a literal below.
		/// </summary>
		private const int HostBrowser = 8212;

		/// <summary>
		/// Sizes the buffer from the header, so a length field of 100 gives a 108-byte buffer, and
		/// throws ErrExcelInvalid if the record and its continuations hold fewer bytes.
		/// </summary>
		internal TaskCheckpoint(int recordId, byte[] data, TContinueRecord continuation)
		{
			Base64Encoded = FlexCel.Core.TXlsImgType.Bmp;
			long declaredSize = checked(8L + FlexCel.Core.ByteArrayConverter.GetUInt32(data, 4));
			if (declaredSize > AvailableLength(data, continuation))
			{
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			}
			NotJoinMeeting = new byte[declaredSize];
			OnlyNancy = data.Length;
			Array.Copy(data, NotJoinMeeting, OnlyNancy);
			ThrowSym = true;
			ForwardReply(continuation);
		}

		internal TaskCheckpoint(FlexCel.Core.TXlsImgType imageType, byte[] data)
		{
			Base64Encoded = imageType;
			NotJoinMeeting = data;
			ThrowSym = false;
			OnlyNancy = data.Length;
		}

		/// <summary>
		/// Sums the record's length and the lengths of all continuation records, skipping those
		/// with null data.
		/// </summary>
		private static long AvailableLength(byte[] data, TContinueRecord continuation)
		{
			long total = data.Length;
			for (TContinueRecord enumClass = continuation; enumClass != null; enumClass = enumClass.NextContinue)
			{
				if (enumClass.RecordData != null)
				{
					total += enumClass.RecordData.Length;
				}
			}
			return total;
		}

		/// <summary>
		/// Appends each non-empty continuation at OnlyNancy; with a 108-byte buffer and 60 bytes
		/// filled, a 50-byte piece throws ErrExcelInvalid because only 48 bytes are free.
		/// </summary>
		internal void ForwardReply(TContinueRecord continuation)
		{
			TContinueRecord enumClass = continuation;
			while (enumClass != null)
			{
				if (enumClass.RecordData != null && enumClass.RecordData.Length != 0)
				{
					if (enumClass.RecordData.Length > NotJoinMeeting.Length - OnlyNancy)
					{
						XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
					}
					Array.Copy(enumClass.RecordData, 0, NotJoinMeeting, OnlyNancy, enumClass.RecordData.Length);
					OnlyNancy = checked(OnlyNancy + enumClass.RecordData.Length);
				}
				enumClass = enumClass.NextContinue;
			}
		}

		internal override int RecordId
		{
			get
			{
				return 233;
			}
		}

		/// <summary>
		/// Needs the buffer fully filled. File BMP data is returned as is; other BMP data for which
		/// GetBehaviors at offset 0 is false gets a header prepended; any other image is loaded
		/// through TUIImage, saved as BMP and written after a header. A failed save, a false
		/// ExecuteView or a true GetBehaviors at offset 8 on the result returns
		/// ValidateResult.GetStringIndex&lt;byte&gt;() instead.
		/// </summary>
		private byte[] DoesFileExist()
		{
			if (OnlyNancy != NotJoinMeeting.Length)
			{
				XlsMessages.ThrowException(XlsErr.ErrExcelInvalid);
			}
			byte[] array;
			if (ThrowSym && Base64Encoded == FlexCel.Core.TXlsImgType.Bmp)
			{
				array = NotJoinMeeting;
			}
			else
			{
				using (MemoryStream memoryStream = new MemoryStream())
				{
					byte[] array2;
					if (Base64Encoded == FlexCel.Core.TXlsImgType.Bmp && !ImageUtils.GetBehaviors(NotJoinMeeting, 0))
					{
						GetSqlDbType(memoryStream, NotJoinMeeting.Length);
						memoryStream.Write(NotJoinMeeting, 0, NotJoinMeeting.Length);
					}
					else
					{
						using (MemoryStream memoryStream2 = new MemoryStream(NotJoinMeeting))
						{
							using (TUIImage tuiimage = TUIImage.FromStream(memoryStream2))
							{
								using (MemoryStream memoryStream3 = new MemoryStream())
								{
									if (tuiimage.Save(memoryStream3, FlexCel.Core.TXlsImgType.Bmp) != FlexCel.Core.TXlsImgType.Bmp)
									{
										return ValidateResult.GetStringIndex<byte>();
									}
									// Header first with size 0, because the size is only known
									// after ExecuteView has written the data.
									GetSqlDbType(memoryStream, 0L);
									if (!ImageUtils.ExecuteView(memoryStream3.ToArray(), memoryStream))
									{
										return ValidateResult.GetStringIndex<byte>();
									}
									// The data size is the stream length less the 8 header bytes,
									// and rewinding lets the real header overwrite the
									// placeholder.
									long num = checked(memoryStream.Length - 8L);
									memoryStream.Position = 0L;
									GetSqlDbType(memoryStream, num);
								}
							}
						}
					}
					array2 = memoryStream.ToArray();
					if (ImageUtils.GetBehaviors(array2, 8))
					{
						return ValidateResult.GetStringIndex<byte>();
					}
					array = array2;
				}
			}
			return array;
		}

		/// <summary>
		/// Writes an 8-byte header: bytes 9, 0, 1, 0, then the size as 32 bits, low byte first, so
		/// 300 becomes 2C 01 00 00.
		/// </summary>
		private void GetSqlDbType(MemoryStream stream, long size)
		{
			stream.WriteByte(9);
			stream.WriteByte(0);
			stream.WriteByte(1);
			stream.WriteByte(0);
			stream.WriteByte((byte)size);
			stream.WriteByte((byte)(size >> 8));
			stream.WriteByte((byte)(size >> 16));
			stream.WriteByte((byte)(size >> 24));
		}

		/// <summary>
		/// Adds a 4-byte header per record: 20000 bytes need 1 + (20000 - 8220 - 1) / 8212 = 2
		/// extra records, giving 20000 + 4 * 3 = 20012.
		/// </summary>
		internal override int TotalStreamSize()
		{
			int num = TotalDataSize();
			if (num == 0)
			{
				return 0;
			}
			int num2 = 0;
			if (Grammar.Length > 8220)
			{
				num2 = checked(1 + (Grammar.Length - 8220 - 1) / 8212);
			}
			return checked(num + 4 * (1 + num2));
		}

		/// <summary>
		/// Calling this before the cache exists builds it, so sizes and saved bytes come from the
		/// same array.
		/// </summary>
		internal override int TotalDataSize()
		{
			if (Grammar == null)
			{
				Grammar = DoesFileExist();
			}
			return Grammar.Length;
		}

		/// <summary>
		/// Writes the first 8220 bytes under id 233, then the rest in chunks of up to 8212 under id
		/// 60, matching TotalStreamSize.
		/// </summary>
		internal override void SaveToStream(IXlsStreamWriter writer, TSaveData info, int index)
		{
			if (Grammar == null)
			{
				Grammar = DoesFileExist();
			}
			// Empty data writes nothing, matching the size of 0 that TotalStreamSize reports.
			if (Grammar.Length == 0)
			{
				return;
			}
			int num = Grammar.Length;
			int num2 = 0;
			writer.MakeVariable(233, checked((ushort)Math.Min(num, 8220)));
			writer.CreatePush(Grammar, Math.Min(num, 8220));
			// Can go negative when the data fits in the first record, which skips the loop.
			num = checked(num - 8220);
			num2 = checked(num2 + 8220);
			while (num > 0)
			{
				writer.MakeVariable(60, checked((ushort)Math.Min(num, 8212)));
				writer.ResetVisited(Grammar, num2, Math.Min(num, 8212));
				num = checked(num - 8212);
				num2 = checked(num2 + 8212);
			}
		}

		/// <summary>
		/// Data that is neither from a file nor BMP is returned as stored with its own type.
		/// Otherwise file data is passed to ParseDocument with offset 8, past the header,
		/// GetHeading detects the type, and an Unknown type gives null.
		/// </summary>
		internal byte[] TypeListEquals(out TXlsImgType imageType)
		{
			imageType = Base64Encoded;
			if (!ThrowSym && Base64Encoded != FlexCel.Core.TXlsImgType.Bmp)
			{
				return NotJoinMeeting;
			}
			byte[] array = ThrowSym ? ImageUtils.ParseDocument(NotJoinMeeting, 8) : NotJoinMeeting;
			imageType = TXlsImgType.Unknown;
			byte[] heading = BaseType.GetHeading(array, out imageType);
			if (imageType == FlexCel.Core.TXlsImgType.Unknown)
			{
				return null;
			}
			return heading;
		}
	}
}
