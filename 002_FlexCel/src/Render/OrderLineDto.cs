/*
 * Turns a cell's fill pattern into a brush. A missing pattern gives no brush, a solid pattern
 * gives a solid brush, hatched patterns give a hatch brush built from two colors, and a gradient
 * pattern goes through GradientBrush. GradientBrush picks the end colors from the gradient's stops
 * and builds a linear or path brush. It then asks GetColorBlend for an interpolation blend holding
 * every stop. Stop colors are resolved through the given palette, so the palette must be able to
 * resolve every stop color.
 */
using FlexCel.Core;
using System.IO;

using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;

namespace FlexCel.Render
{
	/// <summary>
	/// Creates the brushes used to fill cells with patterns and gradients.
	/// </summary>
	internal static class OrderLineDto
	{

		/// <summary>
		/// Each hatch case passes color and then defaultColor to the hatch brush. Any pattern value
		/// not listed falls back to a solid brush of defaultColor, not of color. The rect and
		/// palette arguments are used only for gradients.
		/// </summary>
		internal static TUIBrush ReadNonFlushed(TFlxPatternStyle pattern, TUIColor color, TUIColor defaultColor, 
			TExcelGradient gradient, TUIRectangle rect, IFlexCelPalette palette
			)
		{
			switch(pattern)
			{
				case TFlxPatternStyle.None: 
					// Callers must accept a null brush here; the PDF fill methods in RedVal return
					// without drawing when the brush is null.
					return null;
				case TFlxPatternStyle.Solid:
					return TUISolidBrush.Create(color);
				case TFlxPatternStyle.Gray50:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent50, color, defaultColor);
				case TFlxPatternStyle.Gray75:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent75, color, defaultColor);
				case TFlxPatternStyle.Gray25:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent25, color, defaultColor);
				case TFlxPatternStyle.Horizontal:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, color, defaultColor);
				case TFlxPatternStyle.Vertical:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, color, defaultColor);
				case TFlxPatternStyle.Down:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, color, defaultColor);
				case TFlxPatternStyle.Up:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkUpwardDiagonal, color, defaultColor);
				case TFlxPatternStyle.Checker:
					return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, color, defaultColor);
				case TFlxPatternStyle.SemiGray75:
					// From here on the hatch names do not all match the pattern names: SemiGray75
					// maps to Percent70, CrissCross to Percent60, Gray16 to Percent10 and Gray8 to
					// Percent05.
					return TUIHatchBrush.Create(TUIHatchStyle.Percent70, color, defaultColor);
				case TFlxPatternStyle.LightHorizontal:
					return TUIHatchBrush.Create(TUIHatchStyle.LightHorizontal, color, defaultColor);
				case TFlxPatternStyle.LightVertical:
					return TUIHatchBrush.Create(TUIHatchStyle.LightVertical, color, defaultColor);
				case TFlxPatternStyle.LightDown:
					return TUIHatchBrush.Create(TUIHatchStyle.LightDownwardDiagonal, color, defaultColor);
				case TFlxPatternStyle.LightUp:
					return TUIHatchBrush.Create(TUIHatchStyle.LightUpwardDiagonal, color, defaultColor);
				case TFlxPatternStyle.Grid:
					return TUIHatchBrush.Create(TUIHatchStyle.SmallGrid, color, defaultColor);
				case TFlxPatternStyle.CrissCross:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent60, color, defaultColor);
				case TFlxPatternStyle.Gray16:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent10, color, defaultColor);
				case TFlxPatternStyle.Gray8:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent05, color, defaultColor);
				case TFlxPatternStyle.Gradient:
					return GradientBrush(color, defaultColor, gradient, rect, palette);
				default:
					return TUISolidBrush.Create(defaultColor);
			}
		}

		/// <summary>
		/// A null gradient degrades to a solid brush of color. Without stops, the brush runs from
		/// color to defaultColor. With stops, the first and last stop colors replace them: stops
		/// red at 0, white at 0.5 and blue at 1 give a red-to-blue brush.
		/// </summary>
		private static TUIBrush GradientBrush(TUIColor color, TUIColor defaultColor, TExcelGradient gradient, TUIRectangle rect, IFlexCelPalette palette)
		{
			if (gradient == null)
			{
				return TUISolidBrush.Create(color);
			}

			TUIColor scolor = color;
			TUIColor ecolor = defaultColor;

			if (gradient.Stops != null && gradient.Stops.Length > 0)
			{
				scolor = gradient.Stops[0].Color.ToColor(palette);
				ecolor = gradient.Stops[gradient.Stops.Length - 1].Color.ToColor(palette);
			}

			// Any gradient type other than Linear or Rectangular falls to the default case and
			// yields a solid brush of color.
			switch (gradient.GradientType)
			{
				case TGradientType.Linear:
					// The cast depends on GradientType matching the object's real class; a
					// mismatch throws InvalidCastException.
					TExcelLinearGradient lg = (TExcelLinearGradient)gradient;
					TUILinearGradientBrush lgb = TUILinearGradientBrush.Create(rect, scolor, ecolor, lg.RotationAngle, true);
					{
						TUIColorBlend blend = GetColorBlend(scolor, ecolor, palette, lg, false);
						if (blend != null)
						{
							lgb.InterpolationColors = blend;
						}
						return lgb;
					}
				case TGradientType.Rectangular:
					TExcelRectangularGradient rg = (TExcelRectangularGradient)gradient;
					TUIPathGradientBrush pgb = TUIPathGradientBrush.Issue328(rect);
					{
						// The gradient's Left and Top are fractions of the cell rectangle. For a
						// rect at (10,20) of size 100x50 with Left 0.5 and Top 0.5, the center is
						// (60,45).
						pgb.CenterPoint = new TPointF(rect.Left + rg.Left * rect.Width, rect.Top + rg.Top * rect.Height);

						//Center and surround are inverted. that is why we do this
						pgb.CenterColor = scolor;
						pgb.SurroundColor = ecolor;
						// Passing true makes GetColorBlend invert the blend, matching the swapped
						// center and surround colors set above.
						TUIColorBlend blend = GetColorBlend(scolor, ecolor, palette, rg, true);
						if (blend != null)
						{
							pgb.InterpolationColors = blend;
						}
						return pgb;
					}

				default:
					return TUISolidBrush.Create(color);
			}
		}

		/// <summary>
		/// Returns null when there are no stops, so the caller keeps the brush's plain two-color
		/// gradient. Otherwise it builds one blend entry per stop, holding the stop's position and
		/// its palette-resolved color. It then calls EnsureMinimumAndMaximum with the start and end
		/// colors, and only after that applies the optional inversion.
		/// </summary>
		private static TUIColorBlend GetColorBlend(TUIColor scolor, TUIColor ecolor, IFlexCelPalette palette, TExcelGradient gradient, bool invert)
		{
			TUIColorBlend ret = null;
			if (gradient.Stops != null && gradient.Stops.Length > 0)
			{
				ret = new TUIColorBlend(gradient.Stops.Length);

				for (int i = 0; i < gradient.Stops.Length; i++)
				{
					ret[i] = new TUIGradientStop(gradient.Stops[i].Position, gradient.Stops[i].Color.ToColor(palette));
				}

				ret.EnsureMinimumAndMaximum(scolor, ecolor);
				if (invert) ret.InvertColorBlend();
			}

			return ret;
		}

	}

}
