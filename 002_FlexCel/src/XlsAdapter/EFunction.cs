/*
 * Encodes and decodes stream bytes with a password-keyed cipher. A 16-bit key and a 16-bit hash
 * are derived from a password of at most 15 characters, and a 16-entry key table is built from the
 * key and the password. Unassign rotates each byte left by 3 and XORs it with the table entry
 * chosen by stream position modulo 16. ImageSections and the single-value helpers XOR first and
 * then rotate right, which undoes that step. The key and hash are fixed at construction, written
 * out by CollectNodes, and checked against a candidate password by CharTest1.
 */
namespace FlexCel.XlsAdapter;


internal class EFunction: SentinelType
{

	#region Private Fields

	private readonly ushort DayOfYear;
	private readonly ushort PairSplitter;

	private readonly byte[] FnDo17;

	#endregion

    /// <summary>
    /// The checked casts throw OverflowException if key or hash lies outside 0..65535; UpdateUser
    /// reads only the low 16 bits of key.
    /// </summary>
    internal EFunction(int key, int hash, string password)
    {
        if (password.Length == 0)
        {
            password = "VelvetSweatshop";
        }

        checked
        {
            PairSplitter = (ushort)hash;
            DayOfYear = (ushort)key;
        }

        FnDo17 = UpdateUser(key, password);
    }

	/// <summary>
	/// This constructor derives key and verifier from the password itself; like the other one, it
	/// substitutes the built-in default for an empty password.
	/// </summary>
	internal EFunction(string password)
	{
		if (password.Length == 0)
		{
			password = "VelvetSweatshop";
		}

		checked
		{
			// Both derived values always fit in 16 bits, so these checked casts cannot throw; the
			// key table is then built from the stored key, as the other constructor does with its
			// key argument.
			PairSplitter = (ushort)TestPopFirst(password);
			DayOfYear = (ushort)Interpolate(password);
		}

		FnDo17 = UpdateUser(DayOfYear, password);
	}
    /// <summary>
    /// Recomputes both values from the candidate and accepts it only when hash and key both match
    /// the stored ones; a candidate longer than 15 characters throws from TestPopFirst instead of
    /// returning false.
    /// </summary>
    internal override bool CharTest1(string password)
    {
        if (password.Length == 0)
        {
            password = "VelvetSweatshop";
        }

        return TestPopFirst(password) == PairSplitter && Interpolate(password) == DayOfYear;
    }

    internal override byte[] Unassign(byte[] data, long streamPosition, int start, int count, int offset)
    {
        // The table index follows the absolute byte position: for streamPosition 20 and offset 3,
        // the first byte uses entry 23 & 0xF = 7, the next uses entry 8, and entry 15 is followed
        // by entry 0.
        int keyPos = (int)((streamPosition + offset) & 0xF);
        // Only positions start through start+count-1 are filled; the rest of the returned array
        // stays zero.
        byte[] result = new byte[data.Length];
        int i = start;

        int last = start + count - 1;
        for (; i <= last; i++)
        {
            // The cast drops the bits shifted past eight, which makes this a left rotation by 3:
            // 0x81 becomes 0x0C before the XOR.
            result[i] = (byte)(((data[i] << 3) | (data[i] >> 5)) ^ FnDo17[keyPos]);

            keyPos = ((keyPos + 1) & 0xF);
        }

        return result;
    }

    internal override byte[] ImageSections(byte[] data, long streamPosition, int start, int count, int offset)
    {
        int keyPos = (int)((streamPosition + offset) & 0xF);
        byte[] result = new byte[data.Length];
        int i = start;

        int last = start + count - 1;
        for (; i <= last; i++)
        {
            byte b = (byte)(data[i] ^ FnDo17[keyPos]);
            // Reverses Unassign's step with the same key byte: XOR first, then rotate right by 3,
            // so 0x0C becomes 0x81 again.
            result[i] = (byte)((b >> 3) | (b << 5));
            keyPos = ((keyPos + 1) & 0xF);
        }

        return result;
    }

    internal override int BuildMessage()
    {
        return 10;
    }

    internal override byte[] CollectNodes()
    {
        // Layout: 47 at offset 0, the remaining length 10 - 4 = 6 at offset 2, zero at offset 4,
        // the key at offset 6 and the hash at offset 8, each as a 16-bit value.
        byte[] result = new byte[BuildMessage()];
        FlexCel.Core.ByteArrayConverter.SetUInt16(result, 0, 47);

        checked
        {
            FlexCel.Core.ByteArrayConverter.SetUInt16(result, 2, BuildMessage() - 4);
        }

        FlexCel.Core.ByteArrayConverter.SetUInt16(result, 4, 0);
        FlexCel.Core.ByteArrayConverter.SetUInt16(result, 6, DayOfYear);
        FlexCel.Core.ByteArrayConverter.SetUInt16(result, 8, PairSplitter);
        return result;
    }

    internal override byte UnquoteToken(byte value, long streamPosition, int offset)
    {
        byte[] data = new byte[1] { value };
        return ImageSections(data, streamPosition, 0, data.Length, offset)[0];
    }

    internal override ushort GetContructor(ushort value, long streamPosition, int offset)
    {
        // The value is decoded one byte at a time, low byte first, with consecutive table entries:
        // the low byte uses entry keyPos and the high byte uses keyPos + 1, wrapping from 15 to 0.
        int keyPos = (int)((streamPosition + offset) & 0xF);
        ushort result = 0;
        int shift = 0;
        for (int i = 0; i < 2; i++)
        {
            byte b = (byte)((value >> shift) ^ FnDo17[keyPos]);
            // The & 0xFF keeps the rotated bits inside one byte; without it, bits from b << 5
            // would spill into the next byte of result.
            result = (ushort)(result | ((((b >> 3) | (((b << 5) & 0xFF))) << shift)));
            keyPos = ((keyPos + 1) & 0xF);
            shift += 8;
        }

        return result;
    }

    internal override uint TestCommit(uint value, long streamPosition, int offset)
    {
        // Uses the same scheme as GetContructor, over four bytes and four consecutive table
        // entries.
        int keyPos = (int)((streamPosition + offset) & 0xF);
        uint result = 0u;
        int shift = 0;
        for (int i = 0; i < 4; i++)
        {
            byte b = (byte)((value >> shift) ^ FnDo17[keyPos]);
            result |= (uint)(((b >> 3) | ((b << 5) & 0xFF)) << shift);
            keyPos = ((keyPos + 1) & 0xF);
            shift += 8;
        }

        return result;
    }

    /// <summary>
    /// Computes the hash by shifting each character left by its 1-based position, folding the
    /// result into the hash, and finally XORing in the length and 0xCE4B. For the single character
    /// 'a' (0x61): 0x61 &lt;&lt; 1 = 0xC2, and 0xC2 ^ 1 ^ 0xCE4B = 0xCE88.
    /// </summary>
    internal static int TestPopFirst(string password)
    {
        int hash = 0;
        int length = password.Length;
        if (length > 15)
        {
            XlsMessages.ThrowException(XlsErr.ErrPasswordTooLong);
        }

        checked
        {
            for (int i = 0; i < length; i++)
            {
                // Bits at position 15 or above are shifted down and ORed back in. The 15-character
                // limit caps the shift at 15, so the int cannot overflow in this checked block.
                int shifted = password[i] << (i + 1);
                hash ^= (shifted & 0x7FFF) | (shifted >> 15);
            }

            return hash ^ length ^ 0xCE4B;
        }
    }

    /// <summary>
    /// Computes the key from the last character to the first, using only each character's low 7
    /// bits, so the eighth inner step never sets a bit. For every set bit of a character, the
    /// current register is XORed into result.
    /// </summary>
    internal static int Interpolate(string password)
    {
        int result = 0;
        int register = 32768;
        int finalMask = 65535;
        int length = password.Length;
        if (length > 15)
        {
            XlsMessages.ThrowException(XlsErr.ErrPasswordTooLong);
        }

        checked
        {
            for (int i = 0; i < length; i++)
            {
                byte b = (byte)(password[length - i - 1] & 0x7F);
                for (int j = 0; j < 8; j++)
                {
                    // Rotates register left within 16 bits and XORs in 0x1020 when a 1 lands in
                    // bit 0. The first step from 0x8000 gives 0x0001, then 0x1021.
                    register = (((register << 1) | ((register & 0xFFFF) >> 15)) & 0xFFFF);
                    if ((register & 1) == 1)
                    {
                        register ^= 0x1020;
                    }

                    // finalMask advances in step with register but ignores the character bits, so
                    // its final value depends only on the length; its first step from 0xFFFF gives
                    // 0xEFDF.
                    finalMask = (((finalMask << 1) | ((finalMask & 0xFFFF) >> 15)) & 0xFFFF);
                    if ((finalMask & 1) == 1)
                    {
                        finalMask ^= 0x1020;
                    }

                    if ((b & 1) == 1)
                    {
                        result ^= register;
                    }

                    b = (byte)(b >> 1);
                }
            }

            return result ^ finalMask;
        }
    }

    /// <summary>
    /// Builds the 16-entry table from the password bytes followed by fixed padding. Even positions
    /// are then XORed with the key's low byte and odd positions with its high byte, and each entry
    /// is rotated left by 2.
    /// </summary>
    internal static byte[] UpdateUser(int key, string password)
    {
        byte[] keyBytes = new byte[16];
        int length = password.Length;
        if (length > 15)
        {
            XlsMessages.ThrowException(XlsErr.ErrPasswordTooLong);
        }

        checked
        {
            for (int i = 0; i < length; i++)
            {
                // This conversion is checked, so a character above 255 throws OverflowException
                // instead of being truncated.
                keyBytes[i] = (byte)password[i];
            }

            byte[] padding = new byte[15]
            {
                187,
                byte.MaxValue,
                byte.MaxValue,
                186,
                byte.MaxValue,
                byte.MaxValue,
                185,
                128,
                0,
                190,
                15,
                0,
                191,
                15,
                0
            };
            // Padding begins at its first entry right after the password: a 5-character password
            // places padding[0] through padding[10] at positions 5 to 15.
            for (int j = length; j < keyBytes.Length; j++)
            {
                keyBytes[j] = padding[j - length];
            }
        }

        // For key 0x1234, even entries are XORed with 0x34 and odd entries with 0x12.
        byte low = (byte)key;
        byte high = (byte)(key >> 8);
        for (int k = 0; k < 16; k += 2)
        {
            keyBytes[k] ^= low;
            keyBytes[k + 1] ^= high;
        }

        for (int l = 0; l < keyBytes.Length; l++)
        {
            // Rotates each entry left by 2: 0xC1 becomes 0x07.
            keyBytes[l] = (byte)((keyBytes[l] << 2) | (keyBytes[l] >> 6));
        }

        return keyBytes;
    }
}
