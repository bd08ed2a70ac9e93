using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A color given by hue, saturation and luminance. It converts to and from <see cref="TUIColor"/>. This struct is immutable.
	/// </summary>
	public struct THSLColor : IEquatable<THSLColor>
	{
		private readonly double FHue;
		private readonly double FSat;
		private readonly double FLum;

		/// <summary>
		/// Creates a color.
		/// </summary>
		/// <param name="aHue">Hue, in degrees from 0 to 360.</param>
		/// <param name="aSat">Saturation, from 0 to 1.</param>
		/// <param name="aLum">Luminance, from 0 (black) to 1 (white).</param>
		public THSLColor(double aHue, double aSat, double aLum)
		{
			FHue = aHue;
			FSat = aSat;
			FLum = aLum;
		}

		/// <summary>Hue, in degrees from 0 to 360.</summary>
		public double Hue => FHue;

		/// <summary>Saturation, from 0 to 1.</summary>
		public double Sat => FSat;

		/// <summary>Luminance, from 0 (black) to 1 (white).</summary>
		public double Lum => FLum;

		/// <summary>
		/// Converts a color to hue, saturation and luminance. The transparency of the color is not kept.
		/// </summary>
		public static explicit operator THSLColor(TUIColor color)
		{
			double h, s, l;
			TExcelColor.RgbToHsl(color.R / 255.0, color.G / 255.0, color.B / 255.0, out h, out s, out l);
			return new THSLColor(h * 360.0, s, l);
		}

		/// <summary>
		/// Converts the color to an opaque <see cref="TUIColor"/>. Values out of range are clamped.
		/// </summary>
		public static implicit operator TUIColor(THSLColor color)
		{
			double h = color.FHue / 360.0;
			h -= Math.Floor(h);
			double r, g, b;
			TExcelColor.HslToRgb(h, Clamp(color.FSat), Clamp(color.FLum), out r, out g, out b);
			return TUIColor.FromArgb(ToByte(r), ToByte(g), ToByte(b));
		}

		private static double Clamp(double v)
		{
			return v < 0 ? 0 : v > 1 ? 1 : v;
		}

		private static int ToByte(double v)
		{
			return (int)Math.Round(Clamp(v) * 255.0);
		}

		/// <summary>Two colors are equal when their hue, saturation and luminance are.</summary>
		public bool Equals(THSLColor other)
		{
			return FHue == other.FHue && FSat == other.FSat && FLum == other.FLum;
		}

		/// <summary>Two colors are equal when their hue, saturation and luminance are.</summary>
		public override bool Equals(object obj)
		{
			return obj is THSLColor && Equals((THSLColor)obj);
		}

		/// <summary>Hash code of the color.</summary>
		public override int GetHashCode()
		{
			return HashCode.Combine(FHue, FSat, FLum);
		}
	}
}
