/*
 * Turns an Excel cell fill description into a UI brush for painting a cell rectangle. CreateText
 * maps each pattern style to a solid, hatch or gradient brush. Gradients go to CreateGradient,
 * which builds a linear or path brush. Through CreateColorBlend, it copies the gradient stops into
 * a color blend whose colors are resolved against the palette.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	///<summary>
	/// Helper class for creating brushes from cell fill patterns and gradients.
	/// </summary>
	static class Genders
	{

        internal static TUIBrush CreateText(TFlxPatternStyle PatternStyle, TUIColor ForeColor, TUIColor BackColor, TExcelGradient Gradient, TUIRectangle Rect, IFlexCelPalette Pal)
        {
            // Solid fills paint with ForeColor only, while hatch styles pass ForeColor and
            // BackColor to the hatch brush.
            switch (PatternStyle)
            {
                case TFlxPatternStyle.None:
                    // No fill returns null, so callers must handle a missing brush.
                    return null;
                case TFlxPatternStyle.Solid:
                    return TUISolidBrush.Create(ForeColor);
                case TFlxPatternStyle.Gray50:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent50, ForeColor, BackColor);
                case TFlxPatternStyle.Gray75:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent70, ForeColor, BackColor);
                case TFlxPatternStyle.Gray25:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent25, ForeColor, BackColor);
                case TFlxPatternStyle.Horizontal:
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, ForeColor, BackColor);
                case TFlxPatternStyle.Vertical:
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, ForeColor, BackColor);
                case TFlxPatternStyle.Down:
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, ForeColor, BackColor);
                case TFlxPatternStyle.Up:
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkUpwardDiagonal, ForeColor, BackColor);
                case TFlxPatternStyle.Checker:
                    return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, ForeColor, BackColor);
                case TFlxPatternStyle.SemiGray75:
                    return TUIHatchBrush.Create(TUIHatchStyle.Trellis, ForeColor, BackColor);
                case TFlxPatternStyle.LightHorizontal:
                    return TUIHatchBrush.Create(TUIHatchStyle.LightHorizontal, ForeColor, BackColor);
                case TFlxPatternStyle.LightVertical:
                    return TUIHatchBrush.Create(TUIHatchStyle.LightVertical, ForeColor, BackColor);
                case TFlxPatternStyle.LightDown:
                    return TUIHatchBrush.Create(TUIHatchStyle.LightDownwardDiagonal, ForeColor, BackColor);
                case TFlxPatternStyle.LightUp:
                    return TUIHatchBrush.Create(TUIHatchStyle.LightUpwardDiagonal, ForeColor, BackColor);
                case TFlxPatternStyle.Grid:
                    return TUIHatchBrush.Create(TUIHatchStyle.SmallGrid, ForeColor, BackColor);
                case TFlxPatternStyle.CrissCross:
                    // CrissCross and the gray percentages below are all drawn with percentage
                    // hatch styles.
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent30, ForeColor, BackColor);
                case TFlxPatternStyle.Gray16:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent20, ForeColor, BackColor);
                case TFlxPatternStyle.Gray8:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent10, ForeColor, BackColor);
                case TFlxPatternStyle.Gradient:
                    return CreateGradient(ForeColor, BackColor, Gradient, Rect, Pal);
                // Any other style value falls back to a solid BackColor fill.
                default:
                    return TUISolidBrush.Create(BackColor);
            }
        }

        static private TUIBrush CreateGradient(TUIColor DefaultColor, TUIColor DefaultColor2, TExcelGradient Gradient, TUIRectangle Rect, IFlexCelPalette Pal)
        {
            // Without gradient data, the fill becomes a solid brush of the first default color.
            if (Gradient == null) return TUISolidBrush.Create(DefaultColor);

            TUIColor FirstColor = DefaultColor;
            TUIColor LastColor = DefaultColor2;
            // When stops exist, the first and last stop colors, resolved through the palette,
            // replace the two default colors as the gradient end points.
            if (Gradient.Stops != null && Gradient.Stops.Length > 0)
            {
                FirstColor = Gradient.Stops[0].Color.ToColor(Pal);
                LastColor = Gradient.Stops[Gradient.Stops.Length - 1].Color.ToColor(Pal);
            }

            switch (Gradient.GradientType)
            {
                case TGradientType.Linear:
                    {
                        TExcelLinearGradient lg = Gradient as TExcelLinearGradient;
                       
                        // The angle comes from the gradient's RotationAngle. The stop blend, when
                        // present, is assigned as the brush's interpolation colors.
                        var uiLg =  TUILinearGradientBrush.Create(Rect, FirstColor, LastColor, lg.RotationAngle, true);
                        TUIColorBlend ColorBlend = CreateColorBlend(FirstColor, LastColor, Pal, lg, false);
                        if (ColorBlend != null)
                            uiLg.InterpolationColors= ColorBlend;


                        return uiLg;
                    }
                case TGradientType.Rectangular:
                    {
                        TExcelRectangularGradient rg = Gradient as TExcelRectangularGradient;
                        // Left and Top are fractions of the rectangle: with Rect.Left 10, Width
                        // 100 and rg.Left 0.5, the center X is 10 + 0.5 * 100 = 60.
                        TPointF CenterPoint = new TPointF(Rect.Left + rg.Left * Rect.Width, Rect.Top + rg.Top * Rect.Height);

                        TUIPathGradientBrush uiPg = TUIPathGradientBrush.AddObject(true, Rect, CenterPoint);
                        // The first stop color sits at the center point and the last one at the
                        // border.
                        uiPg.CenterColor = FirstColor;
                        uiPg.SurroundColor = LastColor;

                        // Only this path brush builds its blend with Invert set, so the stop order
                        // is flipped by InvertColorBlend.
                        TUIColorBlend ColorBlend = CreateColorBlend(FirstColor, LastColor, Pal, rg, true);
                        if(ColorBlend!=null)
                            uiPg.InterpolationColors= ColorBlend;


                        return uiPg;
                    }
                default:
                    {
                        // Unknown gradient types paint as a solid first default color.
                        return TUISolidBrush.Create(DefaultColor);
                    }
            }
        }

        private static TUIColorBlend CreateColorBlend(TUIColor FirstColor, TUIColor LastColor, IFlexCelPalette Pal, TExcelGradient gradient, bool Invert)
        {
            // Stays null when the gradient has no stops, which tells callers to leave the brush's
            // interpolation colors unset.
            TUIColorBlend ColorBlend = null;
            if (gradient.Stops != null && gradient.Stops.Length > 0)
            {
                ColorBlend = new TUIColorBlend(gradient.Stops.Length);
                for (int i = 0; i < gradient.Stops.Length; i++)
                {
                    // Each stop keeps its own position, and its color is resolved through the
                    // palette.
                    ColorBlend[i] = new TUIGradientStop(gradient.Stops[i].Position, gradient.Stops[i].Color.ToColor(Pal));
                }
                // Here the end colors are always the first and last stop colors, because
                // CreateGradient derived them from the same non-empty stop list.
                ColorBlend.EnsureMinimumAndMaximum(FirstColor, LastColor);
                if (Invert)
                {
                    ColorBlend.InvertColorBlend();
                }
            }
            return ColorBlend;
        }
    }
}
