/*
 * Builds dash patterns as alternating on and off lengths scaled by line width, optionally moving
 * length from dashes to gaps for non-flat caps. ReadUntil returns the same pattern as floats, and
 * styles without a case yield null.
 */
using System;

namespace FlexCel.Core
{
	static internal class ArraySeq_uint
	{
		public static double[] WithFullName(TUIDashStyle dashStyle, double lineWidth, TLineCap lineCap, bool adjustForCap)
		{
			// Widths below 1, including zero or negative ones, count as 1, so each pattern unit is
			// at least one unit long.
			double mult = Math.Max(1,  lineWidth);
			// For non-flat caps with adjustment on, each dash shrinks by mult and each gap grows
			// by mult, so the period stays the same; e.g. Dash at width 2 gives {6, 8} instead of
			// {8, 6}.
			double offset = !adjustForCap || lineCap == TLineCap.Flat ? 0 : -mult;

			switch (dashStyle)
			{
				case TUIDashStyle.Dot:
					// With cap adjustment on, the dot's on-length becomes zero and its gap becomes
					// 2*mult.
					return new double[] { mult + offset, mult - offset };

				case TUIDashStyle.SmallDash:
					return new double[] { mult * 3 + offset, mult * 1 - offset };

				case TUIDashStyle.Dash:
					return new double[] { mult * 4 + offset, mult * 3 - offset };

				case TUIDashStyle.DashDot:
					return new double[] { mult * 4 + offset, mult * 3 - offset, mult * 1 + offset, mult * 3 - offset };

				case TUIDashStyle.LongDash:
					return new double[] { mult * 8 + offset, mult * 3 - offset };

				case TUIDashStyle.LongDashDot:
					return new double[] { mult * 8 + offset, mult * 3 - offset, mult * 1 + offset, mult * 3 - offset };

				case TUIDashStyle.LongDashDotDot:
					return new double[] { mult * 8 + offset, mult * 3 - offset, mult * 1 + offset, mult * 3 - offset, mult * 1 + offset, mult * 3 - offset };

				// Styles without a case return null, and ReadUntil passes that null through
				// unchanged.
				default:
					return null;
			}
		}

		internal static float[] ReadUntil(TUIDashStyle dashStyle, double lineWidth, TLineCap lineCap, bool adjustForCap)
		{
			return ToFloatArray(WithFullName(dashStyle, lineWidth, lineCap, adjustForCap));
		}

		static private float[] ToFloatArray(double[] values)
		{
			if (values == null)
			{
				return null;
			}

			float[] result = new float[values.Length];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = (float)values[i];
			}

			return result;
		}
	}
}
