/*
 * Turns a cell fill description into a brush. No pattern gives null, while solid and unlisted
 * patterns give a solid brush. Hatch patterns map to a hatch style that uses both colors, and
 * gradients go to CreateGradientBrush. For gradients, the first and last stops replace the given
 * colors, and when stops exist CreateColorBlend turns all of them into interpolation colors on the
 * linear or rectangular brush.
 */
using FlexCel.Core;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

namespace FlexCel.Render
{
	internal static class DailyCalendar
	{
        internal static TUIBrush PreLoad(TFlxPatternStyle pattern, TUIColor fgColor, TUIColor bgColor, TExcelGradient gradient, TUIRectangle darwBounds, IFlexCelPalette palette)
        {
            // Callers get null here and must handle having no brush.
            if (pattern == TFlxPatternStyle.None) return null;
            TUIHatchStyle hsHatchStyle;
            switch (pattern)
            {
                // Solid uses the foreground color and ignores the background.
                case TFlxPatternStyle.Solid: return TUISolidBrush.Create(fgColor);
                case TFlxPatternStyle.Gray50: hsHatchStyle = TUIHatchStyle.Percent50; break;
                case TFlxPatternStyle.Gray75: hsHatchStyle = TUIHatchStyle.Percent70; break;
                case TFlxPatternStyle.Gray25: hsHatchStyle = TUIHatchStyle.Percent25; break;
                case TFlxPatternStyle.Horizontal: hsHatchStyle = TUIHatchStyle.DarkHorizontal; break;
                case TFlxPatternStyle.Vertical: hsHatchStyle = TUIHatchStyle.DarkVertical; break;
                case TFlxPatternStyle.Down: hsHatchStyle = TUIHatchStyle.DarkDownwardDiagonal; break;
                case TFlxPatternStyle.Up: hsHatchStyle = TUIHatchStyle.DarkUpwardDiagonal; break;
                case TFlxPatternStyle.Checker: hsHatchStyle = TUIHatchStyle.SmallCheckerBoard; break;
                case TFlxPatternStyle.SemiGray75: hsHatchStyle = TUIHatchStyle.Trellis; break;
                case TFlxPatternStyle.LightHorizontal: hsHatchStyle = TUIHatchStyle.LightHorizontal; break;
                case TFlxPatternStyle.LightVertical: hsHatchStyle = TUIHatchStyle.LightVertical; break;
                case TFlxPatternStyle.LightDown: hsHatchStyle = TUIHatchStyle.LightDownwardDiagonal; break;
                case TFlxPatternStyle.LightUp: hsHatchStyle = TUIHatchStyle.LightUpwardDiagonal; break;
                case TFlxPatternStyle.Grid: hsHatchStyle = TUIHatchStyle.SmallGrid; break;
                case TFlxPatternStyle.CrissCross: hsHatchStyle = TUIHatchStyle.Percent30; break;
                case TFlxPatternStyle.Gray16: hsHatchStyle = TUIHatchStyle.Percent20; break;
                case TFlxPatternStyle.Gray8: hsHatchStyle = TUIHatchStyle.Percent10; break;
                case TFlxPatternStyle.Gradient: return CreateGradientBrush(fgColor, bgColor, gradient, darwBounds, palette);
                // Any pattern not listed falls back to a plain background-color brush.
                default:
                    return TUISolidBrush.Create(bgColor);
            }
            // Only hatch cases reach here, each passing both colors.
            return TUIHatchBrush.Create(hsHatchStyle, fgColor, bgColor);
        }

        private static TUIBrush CreateGradientBrush(TUIColor fgColor, TUIColor bgColor, TExcelGradient gradient, TUIRectangle darwBounds, IFlexCelPalette palette)
        {
            // With no gradient data the fill falls back to solid foreground.
            if (gradient == null) return TUISolidBrush.Create(fgColor);
            TUIColor color1 = fgColor;
            TUIColor color2 = bgColor;
			// A null or empty stop list keeps fgColor and bgColor as the end colors.
			if (gradient.Stops != null && gradient.Stops.Length > 0)
            {
				color1 = gradient.Stops[0].Color.ToColor(palette);
				color2 = gradient.Stops[gradient.Stops.Length - 1].Color.ToColor(palette);
            }

            switch (gradient.GradientType)
            {
                case TGradientType.Linear:
                    TExcelLinearGradient elg = gradient as TExcelLinearGradient;
                    TUILinearGradientBrush lgbBrush = TUILinearGradientBrush.Create(darwBounds, color1, color2, elg.RotationAngle, true);
					TUIColorBlend blend = CreateColorBlend(color1, color2, palette, elg, false);
                    if (blend != null) {lgbBrush.InterpolationColors = blend;}
					return lgbBrush;

                case TGradientType.Rectangular:
                    TExcelRectangularGradient ereg = gradient as TExcelRectangularGradient;
                    // ereg.Left and ereg.Top are fractions of the bounds: bounds left 10, width
                    // 100 and Left 0.5 put the center at x 60.
                    TPointF pCenterPoint = new TPointF(darwBounds.Left + ereg.Left * darwBounds.Width, darwBounds.Top + ereg.Top * darwBounds.Height);
                    TUIPathGradientBrush pgbBrush = TUIPathGradientBrush.TypeListEquals(true, darwBounds, pCenterPoint);

                    // The first stop's color sits at the center and the last stop's color at the
                    // edge.
                    pgbBrush.CenterColor = color1;
                    pgbBrush.SurroundColor = color2;
					// Invert is true only for this brush, whose center holds the first stop.
					TUIColorBlend pgb = CreateColorBlend(color1, color2, palette, ereg, true);
                    if (pgb != null) { pgbBrush.InterpolationColors = pgb; }
                    return pgbBrush;

                // Other gradient types fall back to a solid foreground brush.
                default:
					return TUISolidBrush.Create(fgColor);
            }
        }

		private static TUIColorBlend CreateColorBlend(TUIColor color1, TUIColor color2, IFlexCelPalette palette, TExcelGradient eg, bool Invert)
		{
			TUIColorBlend Result = null;
			// Without stops this returns null, and callers keep the brush's plain two-color ramp.
			if (eg.Stops != null && eg.Stops.Length > 0)
			{
				Result = new TUIColorBlend(eg.Stops.Length);
				for (int i = 0; i < eg.Stops.Length; i++)
				{
					// Each stop keeps its own position, and its color is resolved through the
					// palette.
					Result[i] = new TUIGradientStop(eg.Stops[i].Position, eg.Stops[i].Color.ToColor(palette));
				}
                Result.EnsureMinimumAndMaximum(color1, color2);

                if (Invert) Result.InvertColorBlend();
            }
			return Result;
		}
            
	}
}
