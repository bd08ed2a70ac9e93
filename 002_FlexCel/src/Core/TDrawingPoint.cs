using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A point of a drawing, with coordinates in EMUs. This struct is immutable.
	/// </summary>
	public struct TDrawingPoint : IEquatable<TDrawingPoint>
	{
		private readonly TDrawingCoordinate FX;
		private readonly TDrawingCoordinate FY;

		/// <summary>
		/// Creates a point.
		/// </summary>
		/// <param name="aX">Horizontal coordinate.</param>
		/// <param name="aY">Vertical coordinate.</param>
		public TDrawingPoint(TDrawingCoordinate aX, TDrawingCoordinate aY)
		{
			FX = aX;
			FY = aY;
		}

		/// <summary>Horizontal coordinate.</summary>
		public TDrawingCoordinate X => FX;

		/// <summary>Vertical coordinate.</summary>
		public TDrawingCoordinate Y => FY;

		/// <summary>Two points are equal when both their coordinates are.</summary>
		public bool Equals(TDrawingPoint other)
		{
			return FX.Equals(other.FX) && FY.Equals(other.FY);
		}

		/// <summary>Two points are equal when both their coordinates are.</summary>
		public override bool Equals(object obj)
		{
			return obj is TDrawingPoint && Equals((TDrawingPoint)obj);
		}

		/// <summary>Hash code of the point.</summary>
		public override int GetHashCode()
		{
			return HashCode.Combine(FX, FY);
		}

		/// <summary>Determines whether two points are equal.</summary>
		public static bool operator ==(TDrawingPoint a, TDrawingPoint b)
		{
			return a.Equals(b);
		}

		/// <summary>Determines whether two points are not equal.</summary>
		public static bool operator !=(TDrawingPoint a, TDrawingPoint b)
		{
			return !a.Equals(b);
		}
	}
}
