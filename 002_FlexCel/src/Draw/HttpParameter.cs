/*
 * Builds a color gradient from a GDI+ Blend and two end colors, placing one gradient stop per
 * blend factor.
 */
using System;
using System.Drawing.Drawing2D;

using FlexCel.Core;

namespace FlexCel.Draw
{
	internal static class HttpParameter
	{
		private static TUIColor Interpolate(TUIColor color1, TUIColor color2, double factor)
		{
			return TUIColor.FromArgb(
				(byte)(color1.R + (color2.R - color1.R) * factor),
				(byte)(color1.G + (color2.G - color1.G) * factor),
				(byte)(color1.B + (color2.B - color1.B) * factor));
		}

		public static TUIColorBlend GetFileNameFor(Blend blend, TUIColor color1, TUIColor color2)
		{
			TUIColorBlend ret = new TUIColorBlend(Math.Max(blend.Factors.Length, 2));
			double factor = 0;
			double position = 0;
			// With fewer than two factors or positions, the first stop is color1 at position 0 and
			// every later stop is color2 at position 1.
			for (int i = 0; i < ret.Count; i++)
			{
				if (blend.Factors.Length > 1 && i < blend.Factors.Length) factor = blend.Factors[i];
				if (blend.Positions.Length > 1 && i < blend.Positions.Length) position = blend.Positions[i];
				ret[i] = new TUIGradientStop(position, Interpolate(color1, color2, factor));
				factor = 1;
				position = 1;
			}
			return ret;
		}
	}
}
