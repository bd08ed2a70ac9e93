/*
 * Turns an Excel cell fill pattern and its two colors into a UI brush for painting the cell
 * background. TestNotEquals gives each hatch pattern a hatch style and returns a solid brush for a
 * solid fill or null when there is no fill. Gradient fills go to CreateGradientBrush, which takes
 * its begin and end colors from the gradient stops and builds a linear or rectangular path brush.
 * CreateColorBlend then turns every stop into an interpolation blend for that brush. Patterns not
 * in the switch fall back to a solid brush in the back color.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	static class BsonMinKey
	{
		/// <summary>
		/// Returns null for None, so callers must check before filling. Hatch brushes draw
		/// foreColor lines over backColor. gradient, bounds and palette are read only for the
		/// Gradient case.
		/// </summary>
		internal static TUIBrush TestNotEquals(TFlxPatternStyle pattern, TUIColor foreColor, TUIColor backColor, TExcelGradient gradient, TUIRectangle bounds, IFlexCelPalette palette)
		{
			switch (pattern)
			{
				case TFlxPatternStyle.None:
					return null;

				case TFlxPatternStyle.Solid:
					return TUISolidBrush.Create(foreColor);

				case TFlxPatternStyle.Gray50:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent50, foreColor, backColor);
		
				case TFlxPatternStyle.Gray75:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent75, foreColor, backColor);

				case TFlxPatternStyle.Gray25:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent25, foreColor, backColor);

				case TFlxPatternStyle.Horizontal:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, foreColor, backColor);

				case TFlxPatternStyle.Vertical:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, foreColor, backColor);

				case TFlxPatternStyle.Down:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, foreColor, backColor);

				case TFlxPatternStyle.Up:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkUpwardDiagonal, foreColor, backColor);

				case TFlxPatternStyle.Checker:
					return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, foreColor, backColor);

				case TFlxPatternStyle.SemiGray75:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent70, foreColor, backColor); 

				case TFlxPatternStyle.LightHorizontal:
					return TUIHatchBrush.Create(TUIHatchStyle.LightHorizontal, foreColor, backColor);

				case TFlxPatternStyle.LightVertical:
					return TUIHatchBrush.Create(TUIHatchStyle.LightVertical, foreColor, backColor);

				case TFlxPatternStyle.LightDown:
					return TUIHatchBrush.Create(TUIHatchStyle.LightDownwardDiagonal, foreColor, backColor);

				case TFlxPatternStyle.LightUp:
					return TUIHatchBrush.Create(TUIHatchStyle.LightUpwardDiagonal, foreColor, backColor);

				case TFlxPatternStyle.Grid:
					return TUIHatchBrush.Create(TUIHatchStyle.SmallGrid, foreColor, backColor);

				case TFlxPatternStyle.CrissCross:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent60, foreColor, backColor); 

				case TFlxPatternStyle.Gray16:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent10, foreColor, backColor);

				case TFlxPatternStyle.Gray8:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent05, foreColor, backColor);

				case TFlxPatternStyle.Gradient:
					return CreateGradientBrush(foreColor, backColor, gradient, bounds, palette);

				// Any pattern not listed here paints a plain fill in backColor, not in foreColor
				// as Solid does.
				default:
					return TUISolidBrush.Create(backColor);
			}
		}
		
		private static TUIBrush CreateGradientBrush(TUIColor color1, TUIColor color2, TExcelGradient gradient, TUIRectangle bounds, IFlexCelPalette palette)
		{
			// Without gradient data the fill falls back to solid color1, which is the fore color.
			if (gradient == null) return TUISolidBrush.Create(color1);

			TUIColor colorBegin = color1;
			TUIColor colorEnd = color2;

			// When stops exist, the first and last stop colors replace both cell colors. With
			// stops red at 0 and blue at 1, the brush runs red to blue whatever foreColor and
			// backColor are. Stop colors are resolved through the palette.
			if (gradient.Stops != null && gradient.Stops.Length != 0)
			{
				colorBegin = gradient.Stops[0].Color.ToColor(palette);
				colorEnd = gradient.Stops[gradient.Stops.Length - 1].Color.ToColor(palette);
			}

			switch (gradient.GradientType)
			{
				case TGradientType.Linear:
					TExcelLinearGradient lg = gradient as TExcelLinearGradient;
					TUILinearGradientBrush linearBrush = TUILinearGradientBrush.Create(bounds, colorBegin, colorEnd, lg.RotationAngle, true);
					TUIColorBlend interpolationLinear = CreateColorBlend(colorBegin, colorEnd, palette, lg, false);

					if (interpolationLinear != null)
						linearBrush.InterpolationColors = interpolationLinear;

					return linearBrush;

				case TGradientType.Rectangular:
					TExcelRectangularGradient rg = gradient as TExcelRectangularGradient;
					TUIPathGradientBrush rectBrush = TUIPathGradientBrush.TestIdMember(bounds);
					// Left and Top are fractions of the bounds. With bounds starting at x=10, 100
					// wide, and Left 0.5, the center X is 10 + 0.5 × 100 = 60.
					rectBrush.CenterPoint = new TPointF(bounds.Left + rg.Left * bounds.Width, bounds.Top + rg.Top * bounds.Height);

					// The center gets the first stop color and the outer edge gets the last.
					rectBrush.CenterColor = colorBegin;
					rectBrush.SurroundColor = colorEnd;

					// The blend is inverted here and not in the linear case, so its order fits a
					// brush whose center holds the first stop.
					TUIColorBlend interpolationPath = CreateColorBlend(colorBegin, colorEnd, palette, rg, true);

					if (interpolationPath != null)
						rectBrush.InterpolationColors = interpolationPath;

					return rectBrush;
			}

			// Gradient types other than linear and rectangular get a solid fill in color1.
			return TUISolidBrush.Create(color1);
		}

		/// <summary>
		/// Returns null when there are no stops, and the brush then keeps its plain two-color
		/// gradient. Otherwise there is one entry per stop, at that stop's position.
		/// EnsureMinimumAndMaximum runs after all entries are filled and receives the first and
		/// last stop colors. Inversion is the last step.
		/// </summary>
		private static TUIColorBlend CreateColorBlend(TUIColor colorBegin, TUIColor colorEnd, IFlexCelPalette palette, TExcelGradient gradient, bool invert)
		{
			TUIColorBlend Result = null;

			if (gradient.Stops != null && gradient.Stops.Length != 0)
			{
				Result = new TUIColorBlend(gradient.Stops.Length);
				for (int i = 0; i < gradient.Stops.Length; i++)
					Result[i] = new TUIGradientStop(gradient.Stops[i].Position, gradient.Stops[i].Color.ToColor(palette));
				Result.EnsureMinimumAndMaximum(colorBegin, colorEnd);
				if (invert)
					Result.InvertColorBlend();
			}
			return Result;
		}
	}
}
