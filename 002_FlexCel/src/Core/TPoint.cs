using System;
using System.Globalization;

namespace FlexCel.Core
{
	/// <summary>
	/// A point with integer coordinates.
	/// </summary>
	public struct TPoint: IEquatable<TPoint>
	{
		/// <summary>
		/// Horizontal coordinate.
		/// </summary>
		public int X;

		/// <summary>
		/// Vertical coordinate.
		/// </summary>
		public int Y;

		/// <summary>
		/// Creates a point at (aX, aY).
		/// </summary>
		public TPoint(int aX, int aY)
		{
			X = aX;
			Y = aY;
		}

		/// <summary>
		/// True when both coordinates are equal.
		/// </summary>
		public bool Equals(TPoint other)
		{
			return X == other.X && Y == other.Y;
		}

		/// <inheritdoc />
		public override bool Equals(object obj)
		{
			return obj is TPoint && Equals((TPoint)obj);
		}

		/// <inheritdoc />
		public override int GetHashCode()
		{
			return unchecked(X * 31 + Y);
		}

		/// <summary>
		/// True when both coordinates are equal.
		/// </summary>
		public static bool operator ==(TPoint a, TPoint b)
		{
			return a.Equals(b);
		}

		/// <summary>
		/// True when a coordinate differs.
		/// </summary>
		public static bool operator !=(TPoint a, TPoint b)
		{
			return !a.Equals(b);
		}

		/// <inheritdoc />
		public override string ToString()
		{
			return String.Format(CultureInfo.InvariantCulture, "{{X={0}, Y={1}}}", X, Y);
		}
	}
}
