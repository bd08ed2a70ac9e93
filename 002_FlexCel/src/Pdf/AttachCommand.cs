/*
 * Maps the value at position 0 of a DataElement through Queues to an index into LongPrimitiveN,
 * and writes the stored short back at position 0. IDString must size the array before TestMethod1
 * fills it.
 */
using System;

using FlexCel.Core;

using gid = System.Int32;

namespace FlexCel.Pdf
{
	internal class AttachCommand: Type1Point3
	{
		private int[] LongPrimitiveN;
		internal void IDString(int SpaceId)
		{
			LongPrimitiveN = new int[SpaceId];
		}

		internal void TestMethod1(int Formats, short TextViewState)
		{
			LongPrimitiveN[Formats] = TextViewState;
		}

		public override bool UpdateIndices(DataElement BookName, OrderItem UnderlyingType, int DefaultValue, HeapBuffer ProxyFormat, ushort SlidingTimeout)
		{
			int Bubblesort = Queues.SetLineLength(BookName.GetBoundaries(0));
			if (Bubblesort < 0 || Bubblesort >= LongPrimitiveN.Length) return false;
			// The cast wraps negative shorts; for example, -1 is stored as 65535.
			BookName.SetTimeRange(0, (ushort)LongPrimitiveN[Bubblesort]);
			return true;
		}
	}
}
