/*
 * A OrderSeats node that holds only a string. DispatchCommit yields 0 and StartAsync yields an
 * empty string, while TestLength1 returns the stored string.
 */
using System;

namespace FlexCel.Core
{
	internal class LocationRegion:OrderSeats
	{
		private readonly string ToType;

		internal LocationRegion(string IsInterface): base()
		{
			ToType = IsInterface;
		}

		protected override double DispatchCommit(int Breakpoints, TDrawingRelativeRect Finder, Guid CanSplit)
		{
			return 0;
		}

		internal override string StartAsync()
		{
			return "";
		}

		internal override string TestLength1()
		{
			return ToType;
		}

		/// <summary>
		/// Two instances are equal when their strings match, and two null strings count as a match.
		/// GetHashCode hashes the same string, so equal instances hash alike.
		/// </summary>
		public override bool Equals(object ReadWindow)
		{
			LocationRegion op2 = ReadWindow as LocationRegion;
			if (op2 == null) return false;

			if (!object.Equals(ToType, op2.ToType)) return false;
			return true;
		}

		public override int GetHashCode()
		{
			return LeafLabel.GetBitArray(ToType);
		}

		/// <summary>
		/// A copy needs only the string, so the MainProgram argument is not used.
		/// </summary>
		public override OrderSeats TestCGuidEmpty(MainProgram LongPrimitive)
		{
			return new LocationRegion(ToType);
		}
	}
}
