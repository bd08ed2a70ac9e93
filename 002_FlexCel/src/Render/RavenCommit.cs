/*
 * Turns a fill description into a brush. The pattern style picks no brush, a solid foreground
 * brush, a hatch brush drawing foreground over background, or a gradient brush, and unlisted
 * styles fall back to a solid background brush. Gradients are linear or rectangular. They take
 * their end colors from the first and last stop when stops exist and carry every stop as a color
 * blend; otherwise they blend between the foreground and background colors.
 */
using FlexCel.Core;


namespace FlexCel.Render
{
	internal static class RavenCommit
	{
		internal static TUIBrush IsAllUpperCase(TFlxPatternStyle pattern, TUIColor fgColor, TUIColor bgColor, TExcelGradient gradient, TUIRectangle coords, IFlexCelPalette palette)
		{
			switch (pattern)
			{
				case TFlxPatternStyle.None:
					// A null brush means no fill, so callers must expect null here.
					return null;
				case TFlxPatternStyle.Solid:
					return TUISolidBrush.Create(fgColor);
				case TFlxPatternStyle.Gray50:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent50, fgColor, bgColor);
				case TFlxPatternStyle.Gray75:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent75, fgColor, bgColor);
				case TFlxPatternStyle.Gray25:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent25, fgColor, bgColor);
				case TFlxPatternStyle.Horizontal:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, fgColor, bgColor);
				case TFlxPatternStyle.Vertical:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, fgColor, bgColor);
				case TFlxPatternStyle.Down:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, fgColor, bgColor);
				case TFlxPatternStyle.Up:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkUpwardDiagonal, fgColor, bgColor);
				case TFlxPatternStyle.Checker:
					return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, fgColor, bgColor);
				case TFlxPatternStyle.SemiGray75:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent70, fgColor, bgColor);
				case TFlxPatternStyle.LightHorizontal:
					return TUIHatchBrush.Create(TUIHatchStyle.LightHorizontal, fgColor, bgColor);
				case TFlxPatternStyle.LightVertical:
					return TUIHatchBrush.Create(TUIHatchStyle.LightVertical, fgColor, bgColor);
				case TFlxPatternStyle.LightDown:
					return TUIHatchBrush.Create(TUIHatchStyle.LightDownwardDiagonal, fgColor, bgColor);
				case TFlxPatternStyle.LightUp:
					return TUIHatchBrush.Create(TUIHatchStyle.LightUpwardDiagonal, fgColor, bgColor);
				case TFlxPatternStyle.Grid:
					return TUIHatchBrush.Create(TUIHatchStyle.SmallGrid, fgColor, bgColor);
				case TFlxPatternStyle.CrissCross:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent60, fgColor, bgColor);
				case TFlxPatternStyle.Gray16:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent10, fgColor, bgColor);
				case TFlxPatternStyle.Gray8:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent05, fgColor, bgColor);
					
					
				case TFlxPatternStyle.Gradient:
					// Foreground and background colors are passed along as the gradient's default
					// ends when it has no stops.
					return GetBrushFromGradient(fgColor, bgColor, gradient, coords, palette);
			
				default:
					// A pattern missing from the cases above is drawn as a solid background, not
					// left empty.
					return TUISolidBrush.Create(bgColor);
			}
		}

		private static TUIBrush GetBrushFromGradient(TUIColor fgColor, TUIColor bgColor, TExcelGradient gradient, TUIRectangle coords, IFlexCelPalette palette)
		{
			if (gradient == null) 
			{
				// A Gradient pattern without gradient data paints plain foreground.
				return TUISolidBrush.Create(fgColor);
			}
			TUIColor color1 = fgColor;
			TUIColor color2 = bgColor;

			// With stops the ends are the first and last stop; with three stops red, white, blue
			// the brush runs red to blue and the blend restores white.
			if (gradient.Stops != null && gradient.Stops.Length > 0)
			{
				color1 = gradient.Stops[0].Color.ToColor(palette);
				color2 = gradient.Stops[gradient.Stops.Length - 1].Color.ToColor(palette);
			}

			switch (gradient.GradientType)
			{
				case TGradientType.Linear:
				{
					TExcelLinearGradient grad = gradient as TExcelLinearGradient;
					TUILinearGradientBrush lgb = TUILinearGradientBrush.Create(coords, color1, color2, grad.RotationAngle, true);
					TUIColorBlend cb = GetColorBlend(color1, color2, palette, grad, false);
					if (cb != null) 
						lgb.InterpolationColors = cb;
					return lgb;
				}
				case TGradientType.Rectangular:
				{	
					TExcelRectangularGradient rectGrad = gradient as TExcelRectangularGradient;

					TUIPathGradientBrush pb = TUIPathGradientBrush.NormalIf3(coords);
					// The center is a fraction of the rectangle: Left 10, Width 100 and
					// rectGrad.Left 0.5 give x = 10 + 0.5*100 = 60.
					pb.CenterPoint = new TPointF(coords.Left + rectGrad.Left * coords.Width, coords.Top + rectGrad.Top * coords.Height);
					pb.CenterColor = color1;
					pb.SurroundColor = color2;

					// The rectangular case asks for the blend inverted, while the linear case
					// keeps stop order.
					TUIColorBlend cb = GetColorBlend(color1, color2, palette, rectGrad, true);
					if (cb != null) 
						pb.InterpolationColors = cb;
					
					return pb;
				}
				// Any other gradient type draws solid foreground.
				default:
					return TUISolidBrush.Create(fgColor);
			}
		}

		private static TUIColorBlend GetColorBlend(TUIColor color1, TUIColor color2, IFlexCelPalette palette, TExcelGradient gradient, bool invert)
		{
			// Stays null when there are no stops, and both callers then keep the brush's plain
			// two-color gradient.
			TUIColorBlend cb = null;
			if (gradient.Stops != null && gradient.Stops.Length > 0)
			{
				cb = new TUIColorBlend(gradient.Stops.Length);
				for (int i = 0; i < gradient.Stops.Length; i ++)
				{
					// Each stop keeps its own position, and its color is resolved against the
					// palette.
					cb[i] = new TUIGradientStop(gradient.Stops[i].Position, gradient.Stops[i].Color.ToColor(palette));
				}
				// Receives the two end colors picked above.
				cb.EnsureMinimumAndMaximum(color1, color2);
				if (invert) cb.InvertColorBlend();
			}
			return cb;
		}


	}
}
