/*
 * Converts between FlexCel's point, color and gradient types and their System.Drawing
 * counterparts, element by element. Each method allocates a result of the input's length and
 * copies with casts. The color and double methods return the array from
 * ValidateResult.GetStringIndex for null input instead of throwing.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using FlexCel.Core;

namespace FlexCel.Draw
{
	/// <summary>
	/// Converts an object from one class to the other. 
	/// </summary>
	[System.Runtime.Versioning.SupportedOSPlatform("windows")]
 internal static class CapturedKind
	{

		/// <summary>
		/// Returns null when CaretLayer.OptionalQuery moves every point, so an empty input also gives
		/// null. Each point is passed by ref and converted after the check, so any change the check
		/// makes reaches the result.
		/// </summary>
		public static System.Drawing.PointF[] ToPointFArray(FlexCel.Core.TPointF[] points)
		{
			// Flips to false as soon as one point stays inside, so only a fully outside set yields
			// null.
			bool allOutside=true;
			System.Drawing.PointF[] result = new System.Drawing.PointF[points.Length];

            for (int c = 0; c < points.Length; c++)
			{
				// Passing points[c] by ref means any change made by the check is also written back
				// into the caller's array.
				if (!CaretLayer.OptionalQuery(ref points[c]))allOutside=false;
				result[c] = new System.Drawing.PointF((float)points[c].X, (float)points[c].Y);
			}
			if (allOutside)return null;
			return result;
		}


		internal static double[] ToDoubleArray(float[] values)
		{
			// A null input takes this path rather than allocating a new array.
			if (values == null)return ValidateResult.GetStringIndex<double>();
			double[] result = new double[values.Length];

            for (int c = 0; c < values.Length; c++)
			{
				result[c] = values[c];
			}
			return result;
		}

		internal static System.Drawing.Color[] ToColorArray(TUIColor[] colors)
		{
			if (colors == null)return ValidateResult.GetStringIndex<System.Drawing.Color>();
			System.Drawing.Color[] result = new System.Drawing.Color[colors.Length];

            for (int c = 0; c < colors.Length; c++)
			{
				result[c] = (System.Drawing.Color)colors[c];
			}
			return result;
		}
		
		internal static TUIColor[] ToUIColorArray(System.Drawing.Color[] colors)
		{
			if (colors == null)return ValidateResult.GetStringIndex<TUIColor>();
			TUIColor[] result = new TUIColor[colors.Length];

            for (int c = 0; c < colors.Length; c++)
			{
				result[c] = (TUIColor)colors[c];
			}
			return result;
		}

		internal static System.Drawing.Drawing2D.ColorBlend ToColorBlend(TUIColorBlend blend)
		{
			// The constructor sizes both Positions and Colors to blend.Count, so the loop fills
			// every slot.
			System.Drawing.Drawing2D.ColorBlend result = new System.Drawing.Drawing2D.ColorBlend(blend.Count);

            for (int c = 0; c < blend.Count; c++)
			{
				// Positions narrow from double to float, so 0.1 becomes the nearest float, 0.1f.
				result.Positions[c] = (float)blend[c].Position;
				result.Colors[c] = (System.Drawing.Color)blend[c].Color;
			}
			return result;
		}

		internal static TUIColorBlend ToUIColorBlend(System.Drawing.Drawing2D.ColorBlend blend)
		{
			// The length comes from Positions alone, so Colors needs at least as many entries or
			// indexing throws.
			TUIColorBlend result = new TUIColorBlend(blend.Positions.Length);

            for (int c = 0; c < blend.Positions.Length; c++)
			{
				result[c] = new TUIGradientStop(blend.Positions[c], (FlexCel.Core.TUIColor)blend.Colors[c]);
			}
			return result;
		}

	}
}
