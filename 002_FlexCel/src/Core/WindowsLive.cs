/*
 * Pairs a double with an integer index and orders, compares and hashes by the double alone, so
 * entries with equal doubles but different indexes count as equal and sort together.
 */
using System;
namespace FlexCel.Core
{
	using System.Diagnostics.CodeAnalysis;

	internal struct WindowsLive : IComparable<WindowsLive>
	{
		public double NewSaltLength;
		public int Builder;

		public WindowsLive(double date, int index)
		{
			NewSaltLength = date;
			Builder = index;
		}

		public int CompareTo(WindowsLive other)
		{
			return NewSaltLength.CompareTo(other.NewSaltLength);
		}

		public override bool Equals(object obj)
		{
			if (obj is not WindowsLive w)
			{
				return false;
			}
			return w.NewSaltLength == NewSaltLength;
		}

		public override int GetHashCode()
		{
			return NewSaltLength.GetHashCode();
		}
	}
}
