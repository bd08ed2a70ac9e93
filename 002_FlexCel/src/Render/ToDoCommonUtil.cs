/*
 * Turns a cell fill pattern into a brush. None gives null. Solid and the hatch patterns map to
 * fixed brushes built from the foreground and background colors. Gradient builds a linear or a
 * rectangular gradient brush, and any pattern without a case falls back to a solid brush in the
 * background color. Gradient end colors come from the first and last stops resolved through the
 * palette, and the full list of stops becomes a color blend when there is one.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    static class ToDoCommonUtil
    {
        #region Brushes
        internal static TUIBrush WeakSeparator(TFlxPatternStyle apattern, TUIColor afgcolor, TUIColor abgcolor, TExcelGradient agradient, TUIRectangle brushRect, IFlexCelPalette palette, bool memorydc)
        {
            switch (apattern)
            {
                case TFlxPatternStyle.None: return null;
                case TFlxPatternStyle.Solid: return TUISolidBrush.Create(afgcolor);
                case TFlxPatternStyle.Gray50: return TUIHatchBrush.Create(TUIHatchStyle.Percent50, afgcolor, abgcolor);
                case TFlxPatternStyle.Gray75: return TUIHatchBrush.Create(TUIHatchStyle.Percent70, afgcolor, abgcolor);
                case TFlxPatternStyle.Gray25: return TUIHatchBrush.Create(TUIHatchStyle.Percent25, afgcolor, abgcolor);
                case TFlxPatternStyle.Horizontal: return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, afgcolor, abgcolor);
                case TFlxPatternStyle.Vertical: return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, afgcolor, abgcolor);
                case TFlxPatternStyle.Down: return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, afgcolor, abgcolor);
                case TFlxPatternStyle.Up: return TUIHatchBrush.Create(TUIHatchStyle.DarkUpwardDiagonal, afgcolor, abgcolor);
                case TFlxPatternStyle.Checker: return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, afgcolor, abgcolor);
                case TFlxPatternStyle.SemiGray75: return TUIHatchBrush.Create(TUIHatchStyle.Trellis, afgcolor, abgcolor);
                case TFlxPatternStyle.LightHorizontal: return TUIHatchBrush.Create(TUIHatchStyle.LightHorizontal, afgcolor, abgcolor);
                case TFlxPatternStyle.LightVertical: return TUIHatchBrush.Create(TUIHatchStyle.LightVertical, afgcolor, abgcolor);
                case TFlxPatternStyle.LightDown: return TUIHatchBrush.Create(TUIHatchStyle.LightDownwardDiagonal, afgcolor, abgcolor);
                case TFlxPatternStyle.LightUp: return TUIHatchBrush.Create(TUIHatchStyle.LightUpwardDiagonal, afgcolor, abgcolor);
                case TFlxPatternStyle.Grid: return TUIHatchBrush.Create(TUIHatchStyle.SmallGrid, afgcolor, abgcolor);
                case TFlxPatternStyle.CrissCross: return TUIHatchBrush.Create(TUIHatchStyle.Percent30, afgcolor, abgcolor);
                case TFlxPatternStyle.Gray16: return TUIHatchBrush.Create(TUIHatchStyle.Percent20, afgcolor, abgcolor);
                case TFlxPatternStyle.Gray8: return TUIHatchBrush.Create(TUIHatchStyle.Percent10, afgcolor, abgcolor);
                case TFlxPatternStyle.Gradient: 
                    return Create(afgcolor, abgcolor, agradient, brushRect, palette, memorydc);
                default:
                    // The fallback uses the background color, while Solid uses the foreground
                    // color.
                    return TUISolidBrush.Create(abgcolor);
            }
        }

        private static TUIBrush Create(TUIColor afgcolor, TUIColor abgcolor, TExcelGradient agradient, TUIRectangle brushRect, IFlexCelPalette palette, bool memorydc )
        {
            // On a memory device context every gradient becomes plain white, whatever its colors.
            if (memorydc) return TUISolidBrush.Create(Colors.White);
            if (agradient == null) return TUISolidBrush.Create(afgcolor);

            TUIColor startColor = afgcolor;
            TUIColor endColor = abgcolor;

            // Without stops, the pattern's foreground and background colors stay as the gradient's
            // end colors.
            if (agradient.Stops != null && agradient.Stops.Length > 0)
            {
                startColor = agradient.Stops[0].Color.ToColor(palette);
                endColor = agradient.Stops[agradient.Stops.Length - 1].Color.ToColor(palette);
            }

            switch (agradient.GradientType)
            {
                case TGradientType.Linear:
                    // The cast relies on GradientType matching the concrete gradient class; a
                    // mismatch throws InvalidCastException.
                    TExcelLinearGradient linear = (TExcelLinearGradient)agradient;
                    TUILinearGradientBrush linearBrush = TUILinearGradientBrush.Create(brushRect, startColor, endColor, linear.RotationAngle, true);
                    TUIColorBlend colorBlend = CreateColorBlend(startColor, endColor, palette, linear, false);
                    if (colorBlend != null) linearBrush.InterpolationColors = colorBlend;

                    return linearBrush;

                case TGradientType.Rectangular:
                    TExcelRectangularGradient rect = (TExcelRectangularGradient)agradient;
                    // rect.Left and rect.Top are fractions of the brush rectangle; a rectangle at
                    // Left 100 with Width 50 and rect.Left 0.5 puts the center at x 125.
                    TPointF center = new TPointF(brushRect.Left + rect.Left * brushRect.Width, brushRect.Top + rect.Top * brushRect.Height);

                    TUIPathGradientBrush pathBrush = TUIPathGradientBrush.PrintByteArray(true, brushRect, center);
                    pathBrush.CenterColor = startColor;
                    pathBrush.SurroundColor = endColor;

                    // The path brush passes invert true, so its blend is inverted after it is
                    // built.
                    TUIColorBlend colorBlend2 = CreateColorBlend(startColor, endColor, palette, rect, true);
                    if (colorBlend2 != null) pathBrush.InterpolationColors = colorBlend2;

                    return pathBrush;

                default:
                    return TUISolidBrush.Create(afgcolor);
            }
        }

        private static TUIColorBlend CreateColorBlend(TUIColor startColor, TUIColor endColor, IFlexCelPalette palette, TExcelGradient gradient, bool invert)
        {
            TUIColorBlend colorBlend = null;
            // With no stops this returns null, and callers then keep the brush's plain two-color
            // blend.
            if (gradient.Stops != null && gradient.Stops.Length > 0)
            {
                colorBlend = new TUIColorBlend(gradient.Stops.Length);
                for (int i = 0; i < gradient.Stops.Length; i++)
                    colorBlend[i] = new TUIGradientStop(gradient.Stops[i].Position, gradient.Stops[i].Color.ToColor(palette));
                
                // Called only after every stop has been copied in, with the first and last stop
                // colors.
                colorBlend.EnsureMinimumAndMaximum(startColor, endColor);

                if (invert) colorBlend.InvertColorBlend();
            }
            
            return colorBlend;
        }
        #endregion
    }
}
