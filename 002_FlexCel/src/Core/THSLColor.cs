using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A color given by hue, saturation and luminance, each from 0 to 1. The renderers use it to make a color
	/// lighter or darker while keeping its tone.
	/// </summary>
	public struct THSLColor
	{
		#region Variables
		private readonly double FHue;
		private readonly double FSat;
		private readonly double FLum;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a color from its hue, saturation and luminance. Values out of 0..1 are clamped.
		/// </summary>
		public THSLColor(double aHue, double aSat, double aLum)
		{
			FHue = Clamp(aHue);
			FSat = Clamp(aSat);
			FLum = Clamp(aLum);
		}

		private static double Clamp(double value)
		{
			return value < 0 ? 0 : value > 1 ? 1 : value;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Hue, from 0 (red) through 1/3 (green) and 2/3 (blue) to 1.
		/// </summary>
		public double Hue { get { return FHue; } }

		/// <summary>
		/// Saturation, from 0 (gray) to 1 (pure color).
		/// </summary>
		public double Sat { get { return FSat; } }

		/// <summary>
		/// Luminance, from 0 (black) to 1 (white).
		/// </summary>
		public double Lum { get { return FLum; } }
		#endregion

		#region Conversions
		/// <summary>
		/// The hue, saturation and luminance of a color. Its alpha is not kept.
		/// </summary>
		public static explicit operator THSLColor(TUIColor color)
		{
			double h, s, l;
			TExcelColor.RgbToHsl(color.R / 255.0, color.G / 255.0, color.B / 255.0, out h, out s, out l);
			return new THSLColor(h, s, l);
		}

		/// <summary>
		/// The opaque color of a hue, saturation and luminance.
		/// </summary>
		public static implicit operator TUIColor(THSLColor color)
		{
			double r, g, b;
			TExcelColor.HslToRgb(color.FHue, color.FSat, color.FLum, out r, out g, out b);
			return TUIColor.FromArgb(TExcelColor.ToByte(r), TExcelColor.ToByte(g), TExcelColor.ToByte(b));
		}
		#endregion
	}
}
