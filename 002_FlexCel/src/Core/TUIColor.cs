using System;
using System.Globalization;

namespace FlexCel.Core
{
	/// <summary>
	/// An ARGB color as the rendering engine uses it. <see cref="Empty"/> stands for "no color" and
	/// is different from transparent black. It converts to and from System.Drawing.Color.
	/// </summary>
	public struct TUIColor: IEquatable<TUIColor>
	{
		#region Variables
		private readonly byte FA;
		private readonly byte FR;
		private readonly byte FG;
		private readonly byte FB;
		private readonly bool FHasValue;
		#endregion

		#region Constructors
		private TUIColor(byte aA, byte aR, byte aG, byte aB)
		{
			FA = aA;
			FR = aR;
			FG = aG;
			FB = aB;
			FHasValue = true;
		}

		/// <summary>
		/// The "no color" value. Its components are all 0.
		/// </summary>
		public static TUIColor Empty { get { return new TUIColor(); } }

		/// <summary>
		/// Creates an opaque color. Each component must be between 0 and 255.
		/// </summary>
		public static TUIColor FromArgb(int red, int green, int blue)
		{
			return FromArgb(255, red, green, blue);
		}

		/// <summary>
		/// Creates a color from its four components. Each must be between 0 and 255.
		/// </summary>
		public static TUIColor FromArgb(int alpha, int red, int green, int blue)
		{
			return new TUIColor(ToByte(alpha, "alpha"), ToByte(red, "red"), ToByte(green, "green"), ToByte(blue, "blue"));
		}

		/// <summary>
		/// The color of a packed 0xAARRGGBB value.
		/// </summary>
		internal static TUIColor ToMont(int argb)
		{
			return FromArgb((argb >> 24) & 0xFF, (argb >> 16) & 0xFF, (argb >> 8) & 0xFF, argb & 0xFF);
		}

		/// <summary>
		/// A packed color with its red and blue bytes swapped (0xAARRGGBB and 0xAABBGGRR, the order
		/// the xls drawing records and palette keep), so the same call goes either way.
		/// </summary>
		internal static int WriteOpCode(int color)
		{
			return (int)(((uint)color & 0xFF00FF00u) | (((uint)color & 0xFFu) << 16) | (((uint)color >> 16) & 0xFFu));
		}

		private static byte ToByte(int value, string name)
		{
			if (value < 0 || value > 255) throw new ArgumentOutOfRangeException(name, value, "A color component must be between 0 and 255.");
			return (byte)value;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Alpha component: 0 is transparent, 255 opaque.
		/// </summary>
		public byte A { get { return FA; } }

		/// <summary>
		/// Red component.
		/// </summary>
		public byte R { get { return FR; } }

		/// <summary>
		/// Green component.
		/// </summary>
		public byte G { get { return FG; } }

		/// <summary>
		/// Blue component.
		/// </summary>
		public byte B { get { return FB; } }

		/// <summary>
		/// True for <see cref="Empty"/>.
		/// </summary>
		public bool IsEmpty { get { return !FHasValue; } }

		/// <summary>
		/// The color as 0xAARRGGBB.
		/// </summary>
		public int ToArgb()
		{
			return unchecked((int)(((uint)FA << 24) | ((uint)FR << 16) | ((uint)FG << 8) | FB));
		}

		/// <summary>
		/// Red component between 0 and 1.
		/// </summary>
		public double Rd()
		{
			return FR / 255.0;
		}

		/// <summary>
		/// Green component between 0 and 1.
		/// </summary>
		public double Gd()
		{
			return FG / 255.0;
		}

		/// <summary>
		/// Blue component between 0 and 1.
		/// </summary>
		public double Bd()
		{
			return FB / 255.0;
		}
		#endregion

		#region Conversions
		/// <summary>
		/// Converts a GDI+ color. Color.Empty becomes <see cref="Empty"/>.
		/// </summary>
		public static implicit operator TUIColor(System.Drawing.Color c)
		{
			if (c.IsEmpty) return Empty;
			return new TUIColor(c.A, c.R, c.G, c.B);
		}

		/// <summary>
		/// Converts to a GDI+ color. <see cref="Empty"/> becomes Color.Empty.
		/// </summary>
		public static implicit operator System.Drawing.Color(TUIColor c)
		{
			if (c.IsEmpty) return System.Drawing.Color.Empty;
			return System.Drawing.Color.FromArgb(c.FA, c.FR, c.FG, c.FB);
		}
		#endregion

		#region Equality
		/// <summary>
		/// True when both are empty, or both have the same components.
		/// </summary>
		public bool Equals(TUIColor other)
		{
			return FHasValue == other.FHasValue && FA == other.FA && FR == other.FR && FG == other.FG && FB == other.FB;
		}

		/// <inheritdoc />
		public override bool Equals(object obj)
		{
			return obj is TUIColor && Equals((TUIColor)obj);
		}

		/// <inheritdoc />
		public override int GetHashCode()
		{
			return FHasValue ? ToArgb() : 0x5A5A5A5A;
		}

		/// <summary>
		/// True when both are empty, or both have the same components.
		/// </summary>
		public static bool operator ==(TUIColor a, TUIColor b)
		{
			return a.Equals(b);
		}

		/// <summary>
		/// True when the colors differ.
		/// </summary>
		public static bool operator !=(TUIColor a, TUIColor b)
		{
			return !a.Equals(b);
		}

		/// <inheritdoc />
		public override string ToString()
		{
			if (IsEmpty) return "TUIColor [Empty]";
			return String.Format(CultureInfo.InvariantCulture, "TUIColor [A={0}, R={1}, G={2}, B={3}]", FA, FR, FG, FB);
		}
		#endregion
	}
}
