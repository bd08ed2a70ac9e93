using System;
using System.Globalization;

namespace FlexCel.Core
{
	/// <summary>
	/// A width and a height in double precision. It converts to and from System.Drawing.SizeF.
	/// </summary>
	public struct TUISize: IEquatable<TUISize>
	{
		#region Variables
		/// <summary>
		/// Horizontal extent.
		/// </summary>
		public double Width;

		/// <summary>
		/// Vertical extent.
		/// </summary>
		public double Height;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a size of aWidth x aHeight.
		/// </summary>
		public TUISize(double aWidth, double aHeight)
		{
			Width = aWidth;
			Height = aHeight;
		}
		#endregion

		#region Properties
		/// <summary>
		/// A size of 0 x 0.
		/// </summary>
		public static TUISize Empty { get { return new TUISize(0, 0); } }
		#endregion

		#region Conversions
		/// <summary>
		/// Converts a GDI+ size.
		/// </summary>
		public static implicit operator TUISize(System.Drawing.SizeF s)
		{
			return new TUISize(s.Width, s.Height);
		}

		/// <summary>
		/// Converts to a GDI+ size, rounded to float precision.
		/// </summary>
		public static explicit operator System.Drawing.SizeF(TUISize s)
		{
			return new System.Drawing.SizeF((float)s.Width, (float)s.Height);
		}
		#endregion

		#region Equality
		/// <summary>
		/// True when width and height are equal.
		/// </summary>
		public bool Equals(TUISize other)
		{
			return Width == other.Width && Height == other.Height;
		}

		/// <inheritdoc />
		public override bool Equals(object obj)
		{
			return obj is TUISize && Equals((TUISize)obj);
		}

		/// <inheritdoc />
		public override int GetHashCode()
		{
			return Width.GetHashCode() * 31 + Height.GetHashCode();
		}

		/// <summary>
		/// True when width and height are equal.
		/// </summary>
		public static bool operator ==(TUISize a, TUISize b)
		{
			return a.Equals(b);
		}

		/// <summary>
		/// True when width or height differs.
		/// </summary>
		public static bool operator !=(TUISize a, TUISize b)
		{
			return !a.Equals(b);
		}

		/// <inheritdoc />
		public override string ToString()
		{
			return String.Format(CultureInfo.InvariantCulture, "{{Width={0}, Height={1}}}", Width, Height);
		}
		#endregion
	}
}
