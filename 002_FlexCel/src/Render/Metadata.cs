/*
 * Pairs a value with its original index and orders only by the value, so a sort yields ascending
 * values that still carry their indices.
 */
using System;

namespace FlexCel.Render
{
	internal struct Metadata : IComparable
	{
		internal int YieldBreak;
		internal double AwaitingEtx;

		internal Metadata(int index, double value)
		{
			this.YieldBreak = index;
			this.AwaitingEtx = value;
		}

		public int CompareTo(object obj)
		{
			return AwaitingEtx.CompareTo(((Metadata)obj).AwaitingEtx);
		}
	}
}
