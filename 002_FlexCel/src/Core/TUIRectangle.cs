using System;
using System.Globalization;

namespace FlexCel.Core
{
	/// <summary>
	/// A rectangle in double precision, stored as its top-left corner and its size. Width and height
	/// may be negative until <see cref="MakePositive"/> normalizes them. It converts to and from
	/// System.Drawing.RectangleF.
	/// </summary>
	public struct TUIRectangle: IEquatable<TUIRectangle>
	{
		#region Variables
		private double FLeft;
		private double FTop;
		private double FWidth;
		private double FHeight;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a rectangle from its top-left corner and its size.
		/// </summary>
		public TUIRectangle(double aLeft, double aTop, double aWidth, double aHeight)
		{
			FLeft = aLeft;
			FTop = aTop;
			FWidth = aWidth;
			FHeight = aHeight;
		}

		/// <summary>
		/// Creates a rectangle from its four edges.
		/// </summary>
		public static TUIRectangle FromLTRB(double aLeft, double aTop, double aRight, double aBottom)
		{
			return new TUIRectangle(aLeft, aTop, aRight - aLeft, aBottom - aTop);
		}

		/// <summary>
		/// A rectangle at (0, 0) with no size.
		/// </summary>
		public static TUIRectangle Empty { get { return new TUIRectangle(0, 0, 0, 0); } }
		#endregion

		#region Properties
		/// <summary>
		/// Left edge. Setting it moves the rectangle and keeps its width.
		/// </summary>
		public double Left { get { return FLeft; } set { FLeft = value; } }

		/// <summary>
		/// Top edge. Setting it moves the rectangle and keeps its height.
		/// </summary>
		public double Top { get { return FTop; } set { FTop = value; } }

		/// <summary>
		/// Same as <see cref="Left"/>.
		/// </summary>
		public double X { get { return FLeft; } set { FLeft = value; } }

		/// <summary>
		/// Same as <see cref="Top"/>.
		/// </summary>
		public double Y { get { return FTop; } set { FTop = value; } }

		/// <summary>
		/// Horizontal size.
		/// </summary>
		public double Width { get { return FWidth; } set { FWidth = value; } }

		/// <summary>
		/// Vertical size.
		/// </summary>
		public double Height { get { return FHeight; } set { FHeight = value; } }

		/// <summary>
		/// Right edge (Left + Width). Setting it changes the width and keeps the left edge.
		/// </summary>
		public double Right { get { return FLeft + FWidth; } set { FWidth = value - FLeft; } }

		/// <summary>
		/// Bottom edge (Top + Height). Setting it changes the height and keeps the top edge.
		/// </summary>
		public double Bottom { get { return FTop + FHeight; } set { FHeight = value - FTop; } }

		/// <summary>
		/// Top-left corner. Setting it moves the rectangle.
		/// </summary>
		public TPointF Location { get { return new TPointF(FLeft, FTop); } set { FLeft = value.X; FTop = value.Y; } }

		/// <summary>
		/// Bottom-right corner.
		/// </summary>
		public TPointF BottomRight { get { return new TPointF(Right, Bottom); } }
		#endregion

		#region Methods
		/// <summary>
		/// Makes width and height positive, keeping the rectangle over the same area. For example,
		/// Left=10, Width=-4 becomes Left=6, Width=4.
		/// </summary>
		public void MakePositive()
		{
			if (FWidth < 0)
			{
				FWidth = -FWidth;
				FLeft -= FWidth;
			}
			if (FHeight < 0)
			{
				FHeight = -FHeight;
				FTop -= FHeight;
			}
		}

		/// <summary>
		/// Moves the rectangle by (dx, dy).
		/// </summary>
		public void Offset(double dx, double dy)
		{
			FLeft += dx;
			FTop += dy;
		}

		/// <summary>
		/// Grows the rectangle by dx on the left and on the right, and by dy on the top and on the
		/// bottom. Negative values shrink it.
		/// </summary>
		public void Inflate(double dx, double dy)
		{
			FLeft -= dx;
			FTop -= dy;
			FWidth += 2 * dx;
			FHeight += 2 * dy;
		}

		/// <summary>
		/// Returns a copy of r grown by dx on the left and on the right, and by dy on the top and on
		/// the bottom.
		/// </summary>
		public static TUIRectangle Inflate(TUIRectangle r, double dx, double dy)
		{
			r.Inflate(dx, dy);
			return r;
		}

		/// <summary>
		/// Returns the smallest rectangle that holds both a and b.
		/// </summary>
		public static TUIRectangle Union(TUIRectangle a, TUIRectangle b)
		{
			return FromLTRB(Math.Min(a.Left, b.Left), Math.Min(a.Top, b.Top), Math.Max(a.Right, b.Right), Math.Max(a.Bottom, b.Bottom));
		}

		/// <summary>
		/// Returns the area that this rectangle and r share, or <see cref="Empty"/> when they don't
		/// overlap.
		/// </summary>
		public TUIRectangle Intersect(TUIRectangle r)
		{
			double l = Math.Max(Left, r.Left);
			double t = Math.Max(Top, r.Top);
			double rt = Math.Min(Right, r.Right);
			double b = Math.Min(Bottom, r.Bottom);
			if (rt < l || b < t) return Empty;
			return FromLTRB(l, t, rt, b);
		}

		/// <summary>
		/// True when p is inside the rectangle grown by margin on every side. Points on the edges are
		/// inside.
		/// </summary>
		public bool Contains(TPointF p, double margin)
		{
			return p.X >= Left - margin && p.X <= Right + margin && p.Y >= Top - margin && p.Y <= Bottom + margin;
		}

		/// <summary>
		/// True when this rectangle and r share no area: this one is fully to the left, right, top
		/// or bottom of r.
		/// </summary>
		public bool FullyOutside(TUIRectangle r)
		{
			return Right <= r.Left || Left >= r.Right || Bottom <= r.Top || Top >= r.Bottom;
		}
		#endregion

		#region Conversions
		/// <summary>
		/// Converts to a GDI+ rectangle, rounded to float precision.
		/// </summary>
		public static implicit operator System.Drawing.RectangleF(TUIRectangle r)
		{
			return new System.Drawing.RectangleF((float)r.Left, (float)r.Top, (float)r.Width, (float)r.Height);
		}

		/// <summary>
		/// Converts a GDI+ rectangle.
		/// </summary>
		public static implicit operator TUIRectangle(System.Drawing.RectangleF r)
		{
			return new TUIRectangle(r.X, r.Y, r.Width, r.Height);
		}
		#endregion

		#region Equality
		/// <summary>
		/// True when position and size are equal.
		/// </summary>
		public bool Equals(TUIRectangle other)
		{
			return FLeft == other.FLeft && FTop == other.FTop && FWidth == other.FWidth && FHeight == other.FHeight;
		}

		/// <inheritdoc />
		public override bool Equals(object obj)
		{
			return obj is TUIRectangle && Equals((TUIRectangle)obj);
		}

		/// <inheritdoc />
		public override int GetHashCode()
		{
			unchecked
			{
				return ((FLeft.GetHashCode() * 31 + FTop.GetHashCode()) * 31 + FWidth.GetHashCode()) * 31 + FHeight.GetHashCode();
			}
		}

		/// <summary>
		/// True when position and size are equal.
		/// </summary>
		public static bool operator ==(TUIRectangle a, TUIRectangle b)
		{
			return a.Equals(b);
		}

		/// <summary>
		/// True when position or size differs.
		/// </summary>
		public static bool operator !=(TUIRectangle a, TUIRectangle b)
		{
			return !a.Equals(b);
		}

		/// <inheritdoc />
		public override string ToString()
		{
			return String.Format(CultureInfo.InvariantCulture, "{{Left={0}, Top={1}, Width={2}, Height={3}}}", FLeft, FTop, FWidth, FHeight);
		}
		#endregion
	}
}
