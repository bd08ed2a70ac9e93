/*
 * Reads and writes little-endian integers at a given position in a byte array, with helpers for
 * bit flags and for comparing byte arrays. Nothing checks the positions, so an index past the end
 * throws from the array access.
 */
using System;

namespace FlexCel.Core
{
	internal static class LittleEndian
	{
		internal static void AddUInt32(byte[] Data, int Pos, long Value)
		{
			// The long addition is checked, but SetUInt32 keeps only the low 32 bits, so
			// 0xFFFFFFFF plus 1 is stored as 0.
			long Sum = checked(GetUInt32(Data, Pos) + Value);
			SetUInt32(Data, Pos, Sum);
		}

		internal static int GetUInt16(byte[] Data, int Pos)
		{
			return Data[Pos] + (Data[Pos + 1] << 8);
		}

		internal static void SetUInt16(byte[] Data, int Pos, int Value)
		{
			Data[Pos] = (byte)Value;
			Data[Pos + 1] = (byte)(Value >> 8);
		}

		internal static long GetUInt32(byte[] Data, int Pos)
		{
			// The uint cast makes 0xFFFFFFFF read as 4294967295, not -1.
			return (uint)(Data[Pos] + (Data[Pos + 1] << 8) + (Data[Pos + 2] << 16) + (Data[Pos + 3] << 24));
		}

		internal static long GetInt64(byte[] Data, int Pos)
		{
			// The low four bytes go through uint so a high bit in byte 3 does not spread a sign
			// into the upper half.
			return (uint)(Data[Pos] + (Data[Pos + 1] << 8) + (Data[Pos + 2] << 16) + (Data[Pos + 3] << 24)) + ((long)Data[Pos + 4] << 32) + ((long)Data[Pos + 5] << 40) + ((long)Data[Pos + 6] << 48) + ((long)Data[Pos + 7] << 56);
		}

		internal static int GetInt32(byte[] Data, int Pos)
		{
			return Data[Pos] + (Data[Pos + 1] << 8) + (Data[Pos + 2] << 16) + (Data[Pos + 3] << 24);
		}

		internal static void SetUInt32(byte[] Data, int Pos, long Value)
		{
			Data[Pos] = (byte)Value;
			Data[Pos + 1] = (byte)(Value >> 8);
			Data[Pos + 2] = (byte)(Value >> 16);
			Data[Pos + 3] = (byte)(Value >> 24);
		}

		internal static void SetInt64(byte[] Data, int Pos, long Value)
		{
			Data[Pos] = (byte)Value;
			Data[Pos + 1] = (byte)(Value >> 8);
			Data[Pos + 2] = (byte)(Value >> 16);
			Data[Pos + 3] = (byte)(Value >> 24);
			Data[Pos + 4] = (byte)(Value >> 32);
			Data[Pos + 5] = (byte)(Value >> 40);
			Data[Pos + 6] = (byte)(Value >> 48);
			Data[Pos + 7] = (byte)(Value >> 56);
		}

		internal static int AddClamped(int Value, int Increment, int Max, int Min)
		{
			// Max comes before Min. Example: (5, 10, 12, 0) gives 12. If the sum overflows int, an
			// OverflowException is thrown instead of clamping.
			if (checked(Increment + Value) > Max) Value = Max;
			else if (checked(Increment + Value) < Min) Value = Min;
			else Value = checked(Value + Increment);

			return Value;
		}

		internal static int FlagBit(bool Value, int Bit)
		{
			if (Value) return 1 << Bit;
			return 0;
		}

		internal static bool SameBytes(byte[] Array1, byte[] Array2)
		{
			// Null and an empty array count as equal.
			if (Array1 == null) return Array2 == null || Array2.Length == 0;
			if (Array2 == null) return Array1.Length == 0;
			if (Array1.Length != Array2.Length) return false;

			for (int i = 0; i < Array1.Length; i++)
			{
				if (Array1[i] != Array2[i]) return false;
			}
			return true;
		}

		internal static bool BytesAt(byte[] Search, byte[] Data, int Offset)
		{
			for (int i = 0; i < Search.Length; i++)
			{
				// Search must fit inside Data from Offset on, or the index throws.
				if (Search[i] != Data[checked(i + Offset)]) return false;
			}
			return true;
		}

		internal static int CompareBytes(byte[] Array1, byte[] Array2)
		{
			if (Array1 == null) return (Array2 == null || Array2.Length == 0) ? 0 : -1;
			if (Array2 == null) return Array1.Length == 0 ? 0 : 1;

			// Length decides first, so {9} sorts before {0, 0}; bytes are compared only when the
			// lengths match.
			int LenCompare = Array1.Length.CompareTo(Array2.Length);
			if (LenCompare != 0) return LenCompare;

			for (int i = 0; i < Array1.Length; i++)
			{
				if (Array1[i] < Array2[i]) return -1;
				if (Array1[i] > Array2[i]) return 1;
			}
			return 0;
		}

		internal static int PackFlags(params bool[] Bits)
		{
			int Result = 0;
			int Mask = 1;
			for (int i = 0; i < Bits.Length; i++)
			{
				if (Bits[i]) Result |= Mask;
				// Bit i holds Bits[i], so (true, false, true) gives 5. After 32 shifts Mask
				// becomes 0, so any flags past index 31 are dropped.
				Mask <<= 1;
			}
			return Result;
		}
	}
}
