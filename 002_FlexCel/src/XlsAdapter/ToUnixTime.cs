/*
 * Implements a 16-byte XOR key stream with bit rotation for a password-protected stream, together
 * with the 16-bit password key and hash that identify the password. The key stream comes from
 * either a stored hash plus password or a password alone, and `CommitSingle` recomputes both
 * 16-bit values to check a candidate. The byte, `ushort` and `uint` methods index `XorArray` by
 * (stream position + offset) & 15. `ShouldRetry` reverses `PrintModifiers`, and `TestPoint2D`
 * writes the 10-byte record with the hash and key.
 */
using System;
using FlexCel.Core;

#pragma warning disable 1591

namespace FlexCel.XlsAdapter
{
	internal class ToUnixTime: UriElement
	{
		private readonly byte[] XorArray;
		private readonly ushort PasswordHash;
		private readonly ushort PasswordKey;

		/// <summary>
		/// Rebuilds state from a stored hash and key; the checked casts throw `OverflowException`
		/// for values outside 0..65535.
		/// </summary>
		internal ToUnixTime(int RenewalDate, int ClosingBracket, string MaxBatchSize)
		{
			if (MaxBatchSize.Length == 0)
				MaxBatchSize = "VelvetSweatshop";

			PasswordKey = checked((ushort)ClosingBracket);
			PasswordHash = checked((ushort)RenewalDate);

			XorArray = GetUserAsync(RenewalDate, MaxBatchSize);
		}

		internal ToUnixTime(string EnumBraceStyle)
		{
			if (EnumBraceStyle.Length == 0)
				EnumBraceStyle = "VelvetSweatshop";

			PasswordKey = checked((ushort)GetFirstLine(EnumBraceStyle));
			PasswordHash = checked((ushort)AdjustBy(EnumBraceStyle));

			XorArray = GetUserAsync(PasswordHash, EnumBraceStyle);
		}

		internal override bool CommitSingle(string JobInstance)
		{
			if (JobInstance.Length == 0)
				JobInstance = "VelvetSweatshop";

			return GetFirstLine(JobInstance) == PasswordKey && AdjustBy(JobInstance) == PasswordHash;
		}

		/// <summary>
		/// Each byte is rotated left 3 bits, then XORed with the key byte. Only [TestLogger,
		/// TestLogger+AnotherValue) is filled; the rest of the result stays zero.
		/// </summary>
		internal override byte[] PrintModifiers(byte[] ConceptId, long ChunkNumber, int TestLogger, int AnotherValue, int DequeueCount)
		{
			int keyPos = (int)((ChunkNumber + DequeueCount) & 0x0F);
			byte[] result = new byte[ConceptId.Length];
			for (int I1 = TestLogger; I1 < TestLogger + AnotherValue; I1++)
			{
				result[I1] = (byte)(((ConceptId[I1] << 3) | (ConceptId[I1] >> 5)) ^ XorArray[keyPos]);
				keyPos = (keyPos + 1) & 0x0F;
			}

			return result;

		}

		/// <summary>
		/// Inverse of `PrintModifiers`: XOR first, then rotate right 3 bits. Calling it with the
		/// same position and offset restores the original bytes.
		/// </summary>
		internal override byte[] ShouldRetry(byte[] ADateTime, long VisualElement, int SkipDbVerify, int AdminDistrict, int TextSnapshot)
		{
			int keyPos = (int)((VisualElement + TextSnapshot) & 0x0F);
			byte[] result= new byte[ADateTime.Length];
			for (int I1 = SkipDbVerify; I1 < SkipDbVerify + AdminDistrict; I1++)
			{
				byte data = (byte)(ADateTime[I1] ^ XorArray[keyPos]);
				result[I1] = (byte)((data >> 3) | (data << 5));
				keyPos = (keyPos + 1) & 0x0F;
			}

			return result;
		}

		internal override int WakeupAsync()
		{
			return 10;
		}

		internal override byte[] TestPoint2D()
		{
			byte[] result = new byte[WakeupAsync()];
			FlexCel.Core.LittleEndian.SetUInt16(result, 0, 47);
			FlexCel.Core.LittleEndian.SetUInt16(result, 2, (WakeupAsync() - 4));
			FlexCel.Core.LittleEndian.SetUInt16(result, 4, 0);
			FlexCel.Core.LittleEndian.SetUInt16(result, 6, PasswordHash);
			FlexCel.Core.LittleEndian.SetUInt16(result, 8, PasswordKey);
			return result;
		}

		internal override byte ReadAttribulte(byte IsLinkMetaData, long IgnoreFailures, int NickNames)
		{
			byte[] data = new byte[]{IsLinkMetaData};
			return ShouldRetry(data, IgnoreFailures, 0, data.Length, NickNames)[0];
		}

		/// <summary>
		/// Decrypts low byte first, stepping the key position per byte as the array form does. The
		/// &amp; 0xFF drops bits shifted above the byte before they move into the high half.
		/// </summary>
		internal override ushort WhatIWantToDo(ushort ExcludePaths, long Localities, int IsEndElement)
		{
			int keyPos = (int)((Localities + IsEndElement) & 0x0F);
			ushort result = 0;
			int shift = 0;
			for (int I1 = 0; I1 < 2; I1++)
			{
				byte data = (byte)((ExcludePaths >> shift) ^ XorArray[keyPos]);
				result |= (ushort)((((data >> 3) | ((data << 5) & 0xFF))) << shift);
				keyPos = (keyPos + 1) & 0x0F;
				shift += 8;
			}

			return result;
		}

		internal override uint NewCommand(uint Coffeescript, long LifetimeEvent, int Predicate)
		{
			int keyPos = (int)((LifetimeEvent + Predicate) & 0x0F);
			uint result = 0;
			int shift = 0;
			for (int I1 = 0; I1 < 4; I1++)
			{
				byte data = (byte)((Coffeescript >> shift) ^ XorArray[keyPos]);
				result |= (((uint)((data >> 3) | ((data << 5) & 0xFF)) << shift));
				keyPos = (keyPos + 1) & 0x0F;
				shift += 8;
			}

			return result;
		}

		/// <summary>
		/// Each character is shifted left by its index + 1 and folded into 15 bits. The result is
		/// then XORed with the length and 0xCE4B. For example, "a" gives 194 ^ 1 ^ 0xCE4B = 0xCE88.
		/// </summary>
		internal static int GetFirstLine(string PurgingStorage)
		{
			int key = 0;
			int len= PurgingStorage.Length;
			if (len > 15)
				XlsMessages.ThrowException(XlsErr.ErrPasswordTooLong);
			for (int I1 = 0; I1 < len; I1++)
			{
				int rotated = PurgingStorage[I1] << (I1 + 1);
				key ^= (rotated & 0x7fff) | (rotated >> 15);
			}

			return key ^ len ^ 0xCE4B;
		}

		/// <summary>
		/// Characters are read from last to first, using their low 7 bits and 8 bit steps each.
		/// Both registers rotate left within 16 bits and XOR 0x1020 when the low bit becomes 1.
		/// `check` never looks at the characters, so it depends only on the length.
		/// </summary>
		internal static int AdjustBy(string OmitRootObject)
		{
			int BinHash = 0x0000;
			int intermediate = 0x8000;
			int check = 0xffff;

			int len = OmitRootObject.Length;
			if (len > 15)
				XlsMessages.ThrowException(XlsErr.ErrPasswordTooLong);
			for (int I1 = 0; I1 < len; I1++)
			{
				byte ch = (byte)(OmitRootObject[len - I1 - 1] & 0x7f);

				for (int J1 = 0; J1 < 8; J1++)
				{
					intermediate = ((intermediate << 1) | ((intermediate & 0xffff) >> 15)) & 0xffff;
					if ((intermediate & 0x0001) == 1)
						intermediate ^= 0x1020;
					check = ((check << 1) | ((check & 0xffff) >> 15)) & 0xffff;
					if ((check & 0x0001) == 1)
						check ^= 0x1020;

					if ((ch & 0x01) == 1)
						BinHash ^= intermediate;
					ch = (byte)(ch >> 1);
				}
			}
			return BinHash ^ check;

		}

		/// <summary>
		/// The checked cast throws for any character above 255. With 15 characters, only the first
		/// padding byte is used.
		/// </summary>
		internal static byte[] GetUserAsync(int TheInt2, string ByteBuffer)
		{
			byte[] result = new byte[16];
			int len = ByteBuffer.Length;
			if (len > 15)
				XlsMessages.ThrowException(XlsErr.ErrPasswordTooLong);
			int I1;
			for (I1 = 0; I1 < len; I1++)
				result[I1] = checked((byte)ByteBuffer[I1]);

			byte[] padding = new byte[]{0xBB, 0xFF, 0xFF, 0xBA, 0xFF, 0xFF, 0xB9, 0x80, 0x00, 0xBE, 0x0F, 0x00, 0xBF, 0x0F, 0x00};
			for (I1 = len; I1 < result.Length; I1++)
				result[I1] = padding[I1 - len];

			byte lowByte = (byte)TheInt2;
			byte highByte = (byte)(TheInt2 >> 8);
			// Even bytes take the hash's low byte and odd bytes its high byte, before each byte is
			// rotated left 2 bits.
			for (int I2 = 0; I2 < 16; I2 += 2)
			{
				result[I2] = (byte)(result[I2] ^ lowByte);
				result[I2 + 1] = (byte)(result[I2 + 1] ^ highByte);
			}

			for (int I3 = 0; I3 < result.Length; I3++)
				result[I3] = (byte)((result[I3] << 2) | (result[I3] >> 6));

			return result;
		}
	}
}
