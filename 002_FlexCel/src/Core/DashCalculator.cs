using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Dash patterns of the line styles, as the lengths of the dashes and gaps of a line of a given width. They
	/// are the same patterns the GDI+ pens draw, for the outputs that draw dashes themselves (SVG and others).
	/// </summary>
	internal static class DashCalculator
	{
		/// <summary>
		/// Dashes and gaps of a style, in multiples of the line width. Null for a solid line.
		/// </summary>
		private static double[] BasePattern(TUIDashStyle dashStyle)
		{
			switch (dashStyle)
			{
				case TUIDashStyle.Dash: return new double[] { 3, 1 };
				case TUIDashStyle.Dot: return new double[] { 1, 1 };
				case TUIDashStyle.DashDot: return new double[] { 3, 1, 1, 1 };
				case TUIDashStyle.DashDotDot: return new double[] { 3, 1, 1, 1, 1, 1 };
				case TUIDashStyle.SmallDash: return new double[] { 2, 2 };
				case TUIDashStyle.LongDash: return new double[] { 8, 3 };
				case TUIDashStyle.LongDashDot: return new double[] { 8, 3, 1, 3 };
				case TUIDashStyle.LongDashDotDot: return new double[] { 8, 3, 1, 3, 1, 3 };
			}
			return null;
		}

		/// <summary>
		/// Lengths of the dashes and gaps (dash first) of a line, in the units of its width. Null for a solid
		/// line.
		/// </summary>
		/// <param name="dashStyle">Style of the line.</param>
		/// <param name="width">Width of the line. Widths under 1 draw the pattern of a line of width 1.</param>
		/// <param name="lineCap">Ends of the dashes.</param>
		/// <param name="adjustForCaps">If true and the caps are round or square, which stick out half the width
		/// at each end of a dash, each dash is shortened and each gap lengthened by the width, so the line looks
		/// as with flat caps.</param>
		public static double[] GetDashStyle(TUIDashStyle dashStyle, double width, TLineCap lineCap, bool adjustForCaps)
		{
			double[] Result = BasePattern(dashStyle);
			if (Result == null) return null;
			double w = width < 1 ? 1 : width;
			bool Adjust = adjustForCaps && lineCap != TLineCap.Flat;
			for (int i = 0; i < Result.Length; i++)
			{
				Result[i] *= w;
				if (Adjust)
				{
					// Even positions are dashes, odd ones gaps. A dash can't go under 0: a dot becomes the cap alone.
					if (i % 2 == 0) Result[i] = Math.Max(0, Result[i] - w);
					else Result[i] += w;
				}
			}
			return Result;
		}

		/// <summary>
		/// <see cref="GetDashStyle"/> in single precision.
		/// </summary>
		public static float[] GetDashStyleFloat(TUIDashStyle dashStyle, double width, TLineCap lineCap, bool adjustForCaps)
		{
			double[] Pattern = GetDashStyle(dashStyle, width, lineCap, adjustForCaps);
			if (Pattern == null) return null;
			float[] Result = new float[Pattern.Length];
			for (int i = 0; i < Pattern.Length; i++) Result[i] = (float)Pattern[i];
			return Result;
		}
	}
}
