using System;



using FlexCel.Core;
using static FlexCel.Core.FakeRegistry;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Generates a table of encryption information, for XOR obfuscation
	/// </summary>
	internal class CommandHandler: DoubleParser
	{
		/// <summary>
		/// Keeps both stored values as given and only builds the key table, seeded with the first
		/// argument.
		/// </summary>
		internal CommandHandler(int CaretOffset, int DispatchIntent, string DefaultKey)
		{
			if (DefaultKey.Length == 0) DefaultKey = "VelvetSweatshop";
			XmlFileName = (ushort)DispatchIntent;
			YOrigin = (ushort)CaretOffset;
			Journal = AddOAuthData(CaretOffset, DefaultKey);
		}

		/// <summary>
		/// Derives both values from the password and seeds the key table with the FindModelType
		/// result.
		/// </summary>
		internal CommandHandler(string MaximumItems)
		{
			if (MaximumItems.Length == 0) MaximumItems = "VelvetSweatshop";
			XmlFileName = (ushort)OnChanging(MaximumItems);
			YOrigin = (ushort)FindModelType(MaximumItems);
			Journal = AddOAuthData(YOrigin, MaximumItems);
		}

        /// <summary>
        /// True only when both values recomputed from the candidate equal the stored ones.
        /// </summary>
        internal override bool NotOutputJson3(string MaxBatchSize)
        {
            if (MaxBatchSize.Length == 0)
                MaxBatchSize = "VelvetSweatshop";
            return OnChanging(MaxBatchSize) == XmlFileName && FindModelType(MaxBatchSize) == YOrigin;
        }

		/// <summary>
		/// Record size: 4 bytes of id and length plus 6 bytes of data, as laid out by PushContext.
		/// </summary>
		internal override int TestInteger()
		{
			return 10;
		}

		internal override byte[] ReadInt32(byte[] Int32Value, long LogDate, int OldPassword, int IsConnecting, int IsConstructor)
		{
			// Example: position 20 with extra 0 starts at key byte 4, and the index wraps from 15
			// back to 0.
			int j = (int)((LogDate + IsConstructor) & 0x0F);
			// Only bytes inside the requested range are transformed; the rest of the result stays
			// zero.
			byte[] ret = new byte[Int32Value.Length];

			for (int i = OldPassword; i < OldPassword + IsConnecting; i++)
			{
				// Rotates left by 3 within 8 bits, because the byte cast drops the shifted-out
				// bits, then XORs the key byte; 0x01 becomes 0x08 before the XOR.
				ret[i] = (byte)(((Int32Value[i] << 3) | (Int32Value[i] >> 5)) ^ Journal[j]);
				j = (j + 1) & 0x0F;
			}

			return ret;

		}

		internal override byte[] PushContext()
		{
			byte[] ret = new byte[TestInteger()];
			TestArgb(ret, 0, 0x002F); //Record id
			TestArgb(ret, 2, TestInteger() - 4);  //Data Length
			TestArgb(ret, 4, 0); //Encryption Type
			TestArgb(ret, 6, YOrigin); //Key
			TestArgb(ret, 8, XmlFileName); //Verifier

			return ret;
		}


		internal override byte[] UpdateUserName(byte[] LineEnding, long DelaySign, int Exporter, int DeviceType, int SubProperty2)
		{
			int j = (int)((DelaySign + SubProperty2) & 0x0F);
			byte[] ret = new byte[LineEnding.Length];

            for (int i = Exporter; i < Exporter + DeviceType; i++)
			{
				// Reverses ReadInt32 by XORing first and then rotating right by 3; 0x08 gives 0x01
				// | 0x100, and the cast keeps 0x01.
				var temp = (LineEnding[i] ^ Journal[j]);
				ret[i] = (byte)((temp >> 3) | (temp << 5));
				j = (j + 1) & 0x0F;
			}

			return ret;
		}

		internal override byte TestSkipWhile(byte IsOnce, long Value2fff, int TrueBool)
		{
			byte[] array = { IsOnce };
			// Decrypts a single byte, using the same key-index rule as the array form.
			return UpdateUserName(array, Value2fff, 0, array.Length, TrueBool)[0];
		}

		internal override ushort ResolveMeta(ushort OtherIds, long Headliner, int PresetBorder)
		{
			int j = (int)((Headliner + PresetBorder) & 0x0F);
			ushort ret = 0;

			// Handles the low byte first (k = 0), then the high byte (k = 8), each with the next
			// key byte.
			for (int i = 0, k = 0; i < 2; i++, k += 8)
			{
				var temp = (byte)((OtherIds >> k) ^ Journal[j]);
				// The & 0xFF stops this byte's left-shifted bits from spilling into the other byte
				// once shifted by k.
				ret |= (ushort)(((temp >> 3) | ((temp << 5) & 0xFF)) << k);
				j = (j + 1) & 0x0F;
			}

			return ret;
		}

		internal override uint GetReader(uint Value5, long UnknownSender, int PreRequestHook)
		{
			int j = (int)((UnknownSender + PreRequestHook) & 0x0F);
			uint ret = 0;
			
			// Applies the same per-byte decryption to four bytes, lowest first, with four
			// consecutive key bytes.
			for (int i = 0,k = 0; i < 4; i++, k += 8)
			{
				uint temp = (byte)((Value5 >> k) ^ Journal[j]);
				ret |= ((temp >> 3) | ((temp << 5) & 0xFF)) << k;
				j = (j + 1) & 0x0F;
			}

			return ret;
		}

        /// <summary>
        /// Each character is shifted left by its 1-based index, bits 15 and up are ORed back into
        /// the low bits, and the results are XORed together with the length and a constant. For "A"
        /// (65), 130 ^ 1 ^ 0xCE4B gives 0xCEC8.
        /// </summary>
        internal static int OnChanging(string FailureReason)
		{
			int Key = 0;
			int length = FailureReason.Length;
			// Over 15 characters reports ErrPasswordTooLong; FindModelType and AddOAuthData check
			// the same limit.
			if (length > 15) InputArg.TransformUri(XlsErr.ErrPasswordTooLong);
			for (int i = 0; i < length; i++)
			{
				int defKeyByte = FailureReason[i] << (i + 1);
				Key ^= (((defKeyByte & 0x7FFF) | (defKeyByte >> 15))) ; 
			}

			return Key ^ length ^ 0xCE4B;
		}

		/// <summary>
		/// Runs two 16-bit shift registers over the characters from last to first, using only their
		/// low 7 bits; an empty string yields 0xFFFF.
		/// </summary>
		internal static int FindModelType(string TimeToLive)
		{

			int verifier = 0x0000;
			int intermediate1 = 0x8000;
			int intermediate2 = 0xFFFF;
			int length = TimeToLive.Length;
			if (length > 15) InputArg.TransformUri(XlsErr.ErrPasswordTooLong);

			for (int i = 0; i < length; i++) 
			{
				byte cipherChar = (byte)(TimeToLive[length - i - 1] & 0x7F);

				for (int k = 0; k < 8; k++) 
				{
					// A 16-bit rotate left that XORs in 0x1020 when the wrapped bit is set; from
					// 0x8000 this gives 0x0001 and then 0x1021.
					intermediate1 = ((intermediate1 << 1) | (((intermediate1 & 0xffff) >> 15) & 0xffff)) & 0xffff;
					if ((intermediate1 & 0x1) == 0x1)
						intermediate1 ^= 0x1020;

					intermediate2 = ((intermediate2 << 1) | (((intermediate2 & 0xffff) >> 15) & 0xffff)) & 0xffff;
					if ((intermediate2 & 0x1) == 0x1)
						intermediate2 ^= 0x1020;

					// Each set bit of the character, lowest first, mixes the first register's
					// current state into the result.
					if ((cipherChar & 0x0001) == 0x0001)
						verifier ^= intermediate1;

					cipherChar >>= 1;
				}
			}

			return verifier ^ intermediate2;
		}

		/// <summary>
		/// Fills the table with password bytes and then fixed fill bytes, XORs even positions with
		/// the seed's low byte and odd positions with its high byte, then rotates each byte left by
		/// 2.
		/// </summary>
		internal static byte[] AddOAuthData(int Occupied, string OrderbyToken)
		{
			byte[] ret = new byte[16];
			int length = OrderbyToken.Length;
			if (length > 15) InputArg.TransformUri(XlsErr.ErrPasswordTooLong);

			// Each character keeps only its low byte.
			for (int i = 0; i < length; i++) ret[i] = (byte)OrderbyToken[i];
			// The table has 15 entries, so filling up to position 15 needs a length of at least 1;
			// both constructors replace an empty password first.
			byte[] padding = new byte[]{0xBB, 0xFF, 0xFF, 0xBA, 0xFF, 0xFF, 0xB9, 0x80, 0x00,
				0xBE, 0x0F, 0x00, 0xBF, 0x0F, 0x00};

			//Actually we should assume the ansi codepage used to encode the password and convert it to bytes accordingly,
			//but if it has a one to one mapping (it does), we can probably live with this.

			for (int i = length; i < ret.Length; i++) ret[i] = padding[i - length];

			byte lower = (byte)Occupied;
			byte upper = (byte)(Occupied >> 8);

			for (int i = 0; i < 16; i += 2)
			{
				ret[i] ^= lower;
				ret[i + 1] ^= upper;
			}

			// Example: 0x80 becomes 0x02.
			for (int i = 0; i < ret.Length; i++) ret[i] = (byte)((ret[i] << 2) | (ret[i] >> 6));

			return ret;
		}

		/// <summary>
		/// Key-table seed, written at record offset 6.
		/// </summary>
		private readonly ushort YOrigin;
		/// <summary>
		/// Written at record offset 8 and compared with OnChanging by NotOutputJson3.
		/// </summary>
		private readonly ushort XmlFileName;
		/// <summary>
		/// The 16-byte key table used by every transform.
		/// </summary>
		private readonly byte[] Journal;
	}
}
