using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A color in the CIE L*a*b* space (D65 white), where distances follow how different colors look. It is used
	/// to find the closest color of a palette.
	/// </summary>
	public struct TLabColor
	{
		/// <summary>
		/// Creates a color from its components.
		/// </summary>
		public TLabColor(double l, double a, double b)
		{
			L = l;
			A = a;
			B = b;
		}

		/// <summary>Lightness, from 0 to 100.</summary>
		public double L { get; }

		/// <summary>Green (negative) to red (positive).</summary>
		public double A { get; }

		/// <summary>Blue (negative) to yellow (positive).</summary>
		public double B { get; }

		/// <summary>
		/// The L*a*b* color of an sRGB color.
		/// </summary>
		public static implicit operator TLabColor(TUIColor color)
		{
			double r = ToLinear(color.R / 255.0), g = ToLinear(color.G / 255.0), b = ToLinear(color.B / 255.0);
			double x = (r * 0.4124 + g * 0.3576 + b * 0.1805) / 0.95047;
			double y = r * 0.2126 + g * 0.7152 + b * 0.0722;
			double z = (r * 0.0193 + g * 0.1192 + b * 0.9505) / 1.08883;
			double fx = F(x), fy = F(y), fz = F(z);
			return new TLabColor(116 * fy - 16, 500 * (fx - fy), 200 * (fy - fz));
		}

		/// <summary>
		/// Square of the distance between two colors.
		/// </summary>
		public double DistanceSquared(TLabColor other)
		{
			double dl = L - other.L, da = A - other.A, db = B - other.B;
			return dl * dl + da * da + db * db;
		}

		private static double ToLinear(double c)
		{
			return c <= 0.04045 ? c / 12.92 : Math.Pow((c + 0.055) / 1.055, 2.4);
		}

		private static double F(double t)
		{
			return t > 216.0 / 24389 ? Math.Pow(t, 1.0 / 3) : (24389.0 / 27 * t + 16) / 116;
		}
	}
}
