/*
 * Mixes integers into one hash value. TabEscape scrambles a single int with xor-shifts and two
 * multiplications, and AsGetAsync combines two scrambled values. Each fixed-arity overload nests
 * AsGetAsync calls in its own shape, so results depend on argument order and on which overload is
 * used. StructureMap folds an array from left to right starting at 0, and NDCTest1 feeds it each
 * object's GetHashCode. TransformLock is a separate multiply-and-add step that uses the Primes
 * table.
 */
using System;

namespace FlexCel.Core
{
	internal static class AudienceScope
	{
		/// <summary>
		/// Three xor-shift rounds with two multiplications between them spread every input bit over
		/// the whole result, all in unsigned arithmetic inside unchecked so it never throws. An
		/// input of 0 stays 0.
		/// </summary>
		internal static int TabEscape(int Value)
		{
			uint num = unchecked((uint)Value);
			num = unchecked((num ^ (num >> 16)) * 0x7FEB352Du);
			num = unchecked((num ^ (num >> 15)) * 0x846CA68Bu);
			return unchecked((int)(num ^ (num >> 16)));
		}

		/// <summary>
		/// Not symmetric: both inputs are scrambled first, then the first one is rotated left by 5,
		/// added to itself, and xored with the second. So (a, b) and (b, a) generally give
		/// different hashes.
		/// </summary>
		internal static int AsGetAsync(int Value1, int Value2)
		{
			int num = TabEscape(Value1);
			int num2 = TabEscape(Value2);
			// The left shift by 5 is combined with a logical right shift by 27 of the same bits,
			// so this is a 32-bit rotation and no bits are lost.
			int num3 = (num << 5) | (int)(((uint)num) >> 27);
			return (num3 + num) ^ num2;
		}

		internal static int Precalculate(int Value1, int Value2, int Value3)
		{
			return AsGetAsync(AsGetAsync(Value1, Value2), Value3);
		}

		internal static int StatusMessage3(int Value1, int Value2, int Value3, int Value4)
		{
			return AsGetAsync(AsGetAsync(Value1, Value2), AsGetAsync(Value3, Value4));
		}

		/// <summary>
		/// Nests to the right, so the last two values are combined first; StatusMessage3 pairs the
		/// values up instead.
		/// </summary>
		internal static int GetEvent(int Value1, int Value2, int Value3, int Value4, int Value5)
		{
			return AsGetAsync(Value1, AsGetAsync(Value2, AsGetAsync(Value3, AsGetAsync(Value4, Value5))));
		}

		internal static int GetOccurrences(int Value1, int Value2, int Value3, int Value4, int Value5, int Value6)
		{
			return AsGetAsync(StatusMessage3(Value1, Value2, Value3, Value4), AsGetAsync(Value5, Value6));
		}

		internal static int IsNullOrZero(int Value1, int Value2, int Value3, int Value4, int Value5, int Value6, int Value7)
		{
			return AsGetAsync(Value1, AsGetAsync(Value2, AsGetAsync(Value3, AsGetAsync(Value4, AsGetAsync(Value5, AsGetAsync(Value6, Value7))))));
		}

		internal static int AddEventsRange(int Value1, int Value2, int Value3, int Value4, int Value5, int Value6, int Value7, int Value8)
		{
			return AsGetAsync(StatusMessage3(Value1, Value2, Value3, Value4), StatusMessage3(Value5, Value6, Value7, Value8));
		}

		internal static int FixedStatement(int Value1, int Value2, int Value3, int Value4, int Value5, int Value6, int Value7, int Value8, int Value9, int Value10)
		{
			return AsGetAsync(GetEvent(Value1, Value2, Value3, Value4, Value5), GetEvent(Value6, Value7, Value8, Value9, Value10));
		}

		internal static int DoInitialize(int Value1, int Value2, int Value3, int Value4, int Value5, int Value6, int Value7, int Value8, int Value9, int Value10, int Value11, int Value12, int Value13)
		{
			return AsGetAsync(IsNullOrZero(Value1, Value2, Value3, Value4, Value5, Value6, Value7), GetOccurrences(Value8, Value9, Value10, Value11, Value12, Value13));
		}

		internal static int GetReader(int Value1, int Value2, int Value3, int Value4, int Value5, int Value6, int Value7, int Value8, int Value9, int Value10, int Value11, int Value12, int Value13, int Value14)
		{
			return AsGetAsync(IsNullOrZero(Value1, Value2, Value3, Value4, Value5, Value6, Value7), IsNullOrZero(Value8, Value9, Value10, Value11, Value12, Value13, Value14));
		}

		internal static int SyncUp(int Value1, int Value2, int Value3, int Value4, int Value5, int Value6, int Value7, int Value8, int Value9, int Value10, int Value11, int Value12, int Value13, int Value14, int Value15, int Value16, int Value17, int Value18, int Value19, int Value20)
		{
			return AsGetAsync(FixedStatement(Value1, Value2, Value3, Value4, Value5, Value6, Value7, Value8, Value9, Value10), FixedStatement(Value11, Value12, Value13, Value14, Value15, Value16, Value17, Value18, Value19, Value20));
		}

		/// <summary>
		/// An empty array gives 0. Since TabEscape(0) is 0, the first step AsGetAsync(0, v) reduces
		/// to TabEscape(v), so one element {v} hashes to TabEscape(v).
		/// </summary>
		internal static int StructureMap(int[] values)
		{
			int num = 0;
			for (int i = 0; i < values.Length; i++)
			{
				num = AsGetAsync(num, values[i]);
			}
			return num;
		}

		/// <summary>
		/// Index wraps around the table, so index 19 uses the same multiplier as index 0.
		/// </summary>
		internal static int TransformLock(int Hash, int Value, int Index)
		{
			return (Hash * Primes[Index % Primes.Length]) + Value;
		}

		/// <summary>
		/// Null entries keep the default 0 in ids, so a null and an object whose hash code is 0 add
		/// the same value.
		/// </summary>
		internal static int NDCTest1(params object[] values)
		{
			int[] ids = new int[values.Length];
			for (int i = 0; i < ids.Length; i++)
			{
				object obj2 = values[i];
				if (obj2 != null)
				{
					ids[i] = obj2.GetHashCode();
				}
			}
			return StructureMap(ids);
		}

		/// <summary>
		/// Read only by TransformLock, through Index modulo its 19 entries.
		/// </summary>
		private static readonly int[] Primes = new int[] { 0x17, 0x2f, 0x35, 0x3b, 0x3d, 0x43, 0x47, 0x49, 0x4f, 0x53, 0x59, 0x61, 0x65, 0x67, 0x6b, 0x6d, 0x71, 0x7f, 0x83 };
	}
}
