/*
 * Turns a cell fill (pattern, foreground and background colours, optional gradient) into a brush
 * for the cell rectangle. Plain patterns map directly to solid or hatch brushes. The gradient
 * pattern goes through GetGradientBrush, which builds a linear or path brush. When the gradient
 * has stops, GetGradientBrush attaches a colour blend from GetColorBlend, with the palette
 * resolving stop colours.
 */
using FlexCel.Core;
using System.IO;

namespace FlexCel.Render
{
    internal static class GoogleConsumer
    {
        #region Brushes
        /// <summary>
        /// Returns null for TFlxPatternStyle.None, so callers must handle a missing brush.
        /// </summary>
        internal static TUIBrush TryGetFilePath(TFlxPatternStyle Pattern, TUIColor FgColor, TUIColor BgColor, TExcelGradient Gradient, TUIRectangle CellRect, IFlexCelPalette Palette, bool IgnoreGradient)
        {
            switch (Pattern)
            {
                case TFlxPatternStyle.None:
                    return null;

                case TFlxPatternStyle.Solid:
                    return TUISolidBrush.Create(FgColor);

                case TFlxPatternStyle.Gray50:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent50, FgColor, BgColor);

                case TFlxPatternStyle.Gray75:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent70, FgColor, BgColor);

                case TFlxPatternStyle.Gray25:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent25, FgColor, BgColor);

                case TFlxPatternStyle.Horizontal:
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, FgColor, BgColor);

                case TFlxPatternStyle.Vertical:
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, FgColor, BgColor);

                case TFlxPatternStyle.Down:
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, FgColor, BgColor);

                case TFlxPatternStyle.Up:
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkUpwardDiagonal, FgColor, BgColor);

                case TFlxPatternStyle.Checker:
                    return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, FgColor, BgColor);

                case TFlxPatternStyle.SemiGray75:
                    return TUIHatchBrush.Create (TUIHatchStyle.Trellis, FgColor, BgColor);

                case TFlxPatternStyle.LightHorizontal:
                    return TUIHatchBrush.Create(TUIHatchStyle.LightHorizontal, FgColor, BgColor);

                case TFlxPatternStyle.LightVertical:
                    return TUIHatchBrush.Create(TUIHatchStyle.LightVertical, FgColor, BgColor);

                case TFlxPatternStyle.LightDown:
                    return TUIHatchBrush.Create(TUIHatchStyle.LightDownwardDiagonal, FgColor, BgColor);

                case TFlxPatternStyle.LightUp:
                    return TUIHatchBrush.Create(TUIHatchStyle.LightUpwardDiagonal, FgColor, BgColor);

                case TFlxPatternStyle.Grid:
                    return TUIHatchBrush.Create(TUIHatchStyle.SmallGrid, FgColor, BgColor);

                case TFlxPatternStyle.CrissCross:
                    // CrissCross maps to a percentage hatch, not a cross-hatch style.
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent30, FgColor, BgColor);

                case TFlxPatternStyle.Gray16:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent20, FgColor, BgColor);

                case TFlxPatternStyle.Gray8:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent10, FgColor, BgColor);

                case TFlxPatternStyle.Gradient:
                    return GetGradientBrush(FgColor, BgColor, Gradient, CellRect, Palette, IgnoreGradient);

                // Any pattern not listed fills solid with BgColor, not FgColor.
                default:
                    return TUISolidBrush.Create(BgColor);
            }
        }

        private static TUIBrush GetGradientBrush(TUIColor FgColor, TUIColor BgColor, TExcelGradient Gradient, TUIRectangle CellRect, IFlexCelPalette Palette, bool IgnoreGradient)
        {
            // With IgnoreGradient set, the result is plain white whatever the colours or gradient.
            if (IgnoreGradient) return TUISolidBrush.Create(Colors.White);
            // Without gradient data, the brush falls back to solid FgColor.
            if (Gradient == null) return TUISolidBrush.Create(FgColor);

            TUIColor StartColor = FgColor;
            TUIColor EndColor = BgColor;
            // When stops exist, the first and last stop replace FgColor and BgColor as endpoints.
            // For example, stops red at 0, green at 0.5 and blue at 1 give start red and end blue,
            // with green supplied only through the blend.
            if (Gradient.Stops != null && Gradient.Stops.Length > 0)
            {
                StartColor = Gradient.Stops[0].Color.ToColor(Palette);
                EndColor = Gradient.Stops[Gradient.Stops.Length - 1].Color.ToColor(Palette);
            }

            switch (Gradient.GradientType)
            {
                case TGradientType.Linear:
                    // The cast relies on GradientType matching the concrete class; a mismatch
                    // throws InvalidCastException.
                    TExcelLinearGradient LG = (TExcelLinearGradient)Gradient;

                    TUILinearGradientBrush RetVal = TUILinearGradientBrush.Create(CellRect, StartColor, EndColor, LG.RotationAngle, true);
                
                    TUIColorBlend CB = GetColorBlend(StartColor, EndColor, Palette, LG, false);
                    // With no stops, the brush keeps its plain two-colour ramp.
                    if (CB != null) RetVal.InterpolationColors = CB;
                    return RetVal;

                case TGradientType.Rectangular:
                    TExcelRectangularGradient RG = (TExcelRectangularGradient)Gradient;

                    // RG.Left and RG.Top are fractions of the cell size. For example, a cell at
                    // (100,50) sized 40x20 with Left 0.5 and Top 0.25 gives a centre of (120,55).
                    TPointF Pt = new TPointF(CellRect.Left + RG.Left * CellRect.Width, CellRect.Top + RG.Top * CellRect.Height);
                    TUIPathGradientBrush RetVal2 = TUIPathGradientBrush.AddTask(true, CellRect, Pt);
                    // The centre takes the start colour and the outline takes the end colour.
                    RetVal2.CenterColor = StartColor;
                    RetVal2.SurroundColor = EndColor;

                    // Only the path brush passes Invert as true; the linear brush passes false.
                    TUIColorBlend CB2 = GetColorBlend(StartColor, EndColor, Palette, RG, true);
                    if (CB2 != null) RetVal2.InterpolationColors = CB2;
                    return RetVal2;

                default:
                    return TUISolidBrush.Create(FgColor);
            }
        }

        /// <summary>
        /// Returns null when there are no stops. Otherwise it returns one blend entry per stop, in
        /// stop order, using each stop's own position.
        /// </summary>
        private static TUIColorBlend GetColorBlend(TUIColor StartColor, TUIColor EndColor, IFlexCelPalette Palette, TExcelGradient Gradient, bool Invert)
        {
            TUIColorBlend Retval = null;
            if (Gradient.Stops != null && Gradient.Stops.Length > 0)
            {
                Retval = new TUIColorBlend(Gradient.Stops.Length);
                for (int i = 0; i < Gradient.Stops.Length; i++)
                {
                    Retval[i] = new TUIGradientStop(Gradient.Stops[i].Position, Gradient.Stops[i].Color.ToColor(Palette));
                }
                // Receives the same endpoint colours that GetGradientBrush derived from the first
                // and last stop.
                Retval.EnsureMinimumAndMaximum(StartColor, EndColor);

                if (Invert) Retval.InvertColorBlend();
            }
            return Retval;
        }
        #endregion

    }
}
