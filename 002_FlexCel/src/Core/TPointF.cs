using System;
using System.Globalization;

namespace FlexCel.Core
{
	/// <summary>
	/// A point with double coordinates, used by the rendering engine for every position it draws at.
	/// It converts to and from System.Drawing.PointF for the GDI+ graphics of this build.
	/// </summary>
	public struct TPointF: IEquatable<TPointF>
	{
		#region Variables
		/// <summary>
		/// Horizontal coordinate.
		/// </summary>
		public double X;

		/// <summary>
		/// Vertical coordinate.
		/// </summary>
		public double Y;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a point at (aX, aY).
		/// </summary>
		public TPointF(double aX, double aY)
		{
			X = aX;
			Y = aY;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The point at (0, 0).
		/// </summary>
		public static TPointF Empty { get { return new TPointF(0, 0); } }
		#endregion

		#region Conversions
		/// <summary>
		/// Converts to a GDI+ point. Coordinates are rounded to float precision.
		/// </summary>
		public static explicit operator System.Drawing.PointF(TPointF p)
		{
			return new System.Drawing.PointF((float)p.X, (float)p.Y);
		}

		/// <summary>
		/// Converts a GDI+ point.
		/// </summary>
		public static implicit operator TPointF(System.Drawing.PointF p)
		{
			return new TPointF(p.X, p.Y);
		}
		#endregion

		#region Equality
		/// <summary>
		/// True when both coordinates are equal.
		/// </summary>
		public bool Equals(TPointF other)
		{
			return X == other.X && Y == other.Y;
		}

		/// <inheritdoc />
		public override bool Equals(object obj)
		{
			return obj is TPointF && Equals((TPointF)obj);
		}

		/// <inheritdoc />
		public override int GetHashCode()
		{
			return X.GetHashCode() * 31 + Y.GetHashCode();
		}

		/// <summary>
		/// True when both coordinates are equal.
		/// </summary>
		public static bool operator ==(TPointF a, TPointF b)
		{
			return a.Equals(b);
		}

		/// <summary>
		/// True when a coordinate differs.
		/// </summary>
		public static bool operator !=(TPointF a, TPointF b)
		{
			return !a.Equals(b);
		}

		/// <inheritdoc />
		public override string ToString()
		{
			return String.Format(CultureInfo.InvariantCulture, "{{X={0}, Y={1}}}", X, Y);
		}
		#endregion
	}
}
