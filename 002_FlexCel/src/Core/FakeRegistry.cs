/*
 * Static helpers that read and write little-endian integers in byte arrays at an offset. They also
 * cover clamped addition, bit flag packing, and byte array equality and ordering that tolerate
 * null. The offset readers and writers do no bounds checks, so going past the array end throws
 * IndexOutOfRangeException.
 */
using System;
using FlexCel.Core;
using FlexCel.XlsAdapter;

#nullable disable
namespace FlexCel.Core
{
	internal static class FakeRegistry
	{
		#region Endian Conversions
		/// <summary>
		/// Adds I64 to the unsigned 32-bit value at Offset and stores only the low four bytes, so
		/// the sum wraps: 0xFFFFFFFF plus 1 stores 0.
		/// </summary>
		internal static void X64Module(byte[] Data, int Offset, long I64)
		{
			long l = StartAttaching(Data, Offset) + I64;
            Test3655Case4(Data, Offset, l);
		}

		internal static int TestMapUInt16(byte[] Data, int Offset)
		{
			return
                Data[Offset]
				+ (Data[Offset + 1] << 8);
		}

        internal static void TestArgb(byte[] Data, int Offset, int I16)
        {
            Data[Offset] = (byte)I16;
            Data[Offset + 1] = (byte)(I16 >> 8);
        }

        /// <summary>
        /// The uint cast keeps the result non-negative. Bytes FF FF FF FF give 4294967295 here,
        /// while GetSentences3 returns -1 for the same bytes.
        /// </summary>
        internal static long StartAttaching(byte[] Data, int Offset)
        {
            return (uint)(
                Data[Offset] +
                (Data[Offset + 1] << 8) +
                (Data[Offset + 2] << 16) +
                (Data[Offset + 3] << 24));
        }

        internal static long OrOperator(byte[] Data, int Offset)
        {
            return
                (long)Data[Offset] +
                ((long)Data[Offset + 1] << 8) +
                ((long)Data[Offset + 2] << 16) +
                ((long)Data[Offset + 3] << 24) +
                ((long)Data[Offset + 4] << 32) +
                ((long)Data[Offset + 5] << 40) +
                ((long)Data[Offset + 6] << 48) +
                ((long)Data[Offset + 7] << 56);
        }

        internal static int GetSentences3(byte[] Data, int Offset)
        {
            return
                Data[Offset] +
                (Data[Offset + 1] << 8) +
                (Data[Offset + 2] << 16) +
                (Data[Offset + 3] << 24);
        }

        internal static void Test3655Case4(byte[] Data, int Offset, long I64)
        {
            Data[Offset] = (byte)(I64);
            Data[Offset + 1] = (byte)(I64 >> 8);
            Data[Offset + 2] = (byte)(I64 >> 16);
            Data[Offset + 3] = (byte)(I64 >> 24);
        }

        internal static void SerializeXNode(byte[] Data, int Offset, long I64)
        {
            Data[Offset] = (byte)(I64);
            Data[Offset + 1] = (byte)(I64 >> 8);
            Data[Offset + 2] = (byte)(I64 >> 16);
            Data[Offset + 3] = (byte)(I64 >> 24);
            Data[Offset + 4] = (byte)(I64 >> 32);
            Data[Offset + 5] = (byte)(I64 >> 40);
            Data[Offset + 6] = (byte)(I64 >> 48);
            Data[Offset + 7] = (byte)(I64 >> 56);
        }

        #endregion Endian Conversions

        /// <summary>
        /// Returns A + B clamped to Min..Max. For example, A 5 and B 10 with Max 12 give 12.
        /// </summary>
        internal static int Reorder(int A, int B, int Max, int Min)
		{
			if (B + A > Max) A = Max;
			else if (B + A < Min) A = Min;
			else A = A + B;
			return A;
		}

		/// <summary>
		/// True with Shift 3 gives 8.
		/// </summary>
		internal static int GenerateSecret(bool Value, int Shift)
		{
			return Value ? 1 << Shift : 0;
		}

		/// <summary>
		/// Null and an empty array count as equal.
		/// </summary>
		internal static bool ReadAux(byte[] Buffer1, byte[] Buffer2)
		{
			if (Buffer1 == null) return ((Buffer2 == null || Buffer2.Length == 0));
			if (Buffer2 == null) return (Buffer1.Length == 0);
			if (Buffer1.Length != Buffer2.Length) return false;
			for (int i = 0; i < Buffer1.Length; i++)
			{
				if (Buffer1[i] != Buffer2[i]) return false;
			}
			return true;
		}

		/// <summary>
		/// PartData must fit inside Data from DataOffset on, because the remaining length of Data
		/// is not checked.
		/// </summary>
		internal static bool ErrorTest(byte[] PartData, byte[] Data, int DataOffset)
		{
			for (int i = 0; i < PartData.Length; i++)
			{
				if (PartData[i] != Data[i + DataOffset]) return false;
			}
			return true;
		}

		/// <summary>
		/// Orders by length first, then by unsigned bytes, so {9} sorts before {0, 0}. Null equals
		/// an empty array and sorts before any non-empty one.
		/// </summary>
		internal static int IsRelativeTime(byte[] This, byte[] Other)
		{
			if (This == null)
			{
				if (Other == null || Other.Length == 0) return 0;
				return -1;
			}
			if (Other == null)
			{
				if (This.Length == 0) return 0;
				return 1;
			}
			int ThisLength = This.Length;
			int OtherLength = Other.Length;

			int RetVar = ThisLength.CompareTo(OtherLength);
			if (RetVar != 0) return RetVar;
			for (int i = 0; i < This.Length; i++)
			{
				if (This[i] < Other[i]) return -1;
				if (This[i] > Other[i]) return 1;
			}
			return 0;
		}

        /// <summary>
        /// The first argument is bit 0, so (true, false, true) gives 5. Bit becomes 0 after 32
        /// shifts, so arguments from the 33rd on have no effect.
        /// </summary>
        internal static int Extract(params bool[] A)
        {
            int Result = 0;
            int Bit = 1;
            for (int i = 0; i < A.Length; i++)
            {
                if (A[i]) Result |= Bit;
                Bit <<= 1;
            }
            return Result;
        }


    }
}
