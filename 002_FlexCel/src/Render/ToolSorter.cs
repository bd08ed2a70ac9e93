using FlexCel.Core;
using FlexCel.Render;
#if(MONOANDROID || COREDROID)
using Color = FlexCel.Core.TUIColor;
#endif

namespace FlexCel.Render
{
    /// <summary>
    /// Drawing tools.
    /// </summary>
    internal static class ToolSorter
    {
        internal static TUIBrush GetDateTime(TFlxPatternStyle Pattern, TUIColor FgColor, TUIColor BgColor, TExcelGradient Gradient, TUIRectangle CellRect, IFlexCelPalette Palette)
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
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent75, FgColor, BgColor);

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
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent70, FgColor, BgColor);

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
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent60, FgColor, BgColor);

                case TFlxPatternStyle.Gray16:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent10, FgColor, BgColor);

                case TFlxPatternStyle.Gray8:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent05, FgColor, BgColor);

                case TFlxPatternStyle.Gradient:
                    return CreateGradientBrush(FgColor, BgColor, Gradient, CellRect, Palette);

                default:
                    return TUISolidBrush.Create(BgColor);
            }
        }

        static TUIBrush CreateGradientBrush(TUIColor FgColor, TUIColor BgColor, TExcelGradient Gradient, TUIRectangle CellRect, IFlexCelPalette Palette)
        {
            if (Gradient == null) return TUISolidBrush.Create(FgColor);

            TUIColor startColor = FgColor;
            TUIColor endColor = BgColor;
            if (Gradient.Stops != null && Gradient.Stops.Length > 0)
            {
                startColor = Gradient.Stops[0].Color.ToColor(Palette);
                endColor = Gradient.Stops[Gradient.Stops.Length - 1].Color.ToColor(Palette);
            }

            switch (Gradient.GradientType)
            {
                case TGradientType.Linear:
                    TExcelLinearGradient lg = Gradient as TExcelLinearGradient;
                    TUILinearGradientBrush linearBrushDef = TUILinearGradientBrush.Create(CellRect, startColor, endColor, lg.RotationAngle, true);
                    TUIColorBlend cb = GetColorBlend(startColor, endColor, Palette, lg, false);
                    if (cb != null) linearBrushDef.InterpolationColors = cb;

                    return linearBrushDef;

                case TGradientType.Rectangular:
                    TExcelRectangularGradient rg = Gradient as TExcelRectangularGradient;
                    TUIPathGradientBrush pathBrush = TUIPathGradientBrush.AsToggleValue(CellRect);
                    pathBrush.CenterPoint = new TPointF(CellRect.Left + (rg.Left * CellRect.Width), CellRect.Top + (rg.Top * CellRect.Height));
                    pathBrush.CenterColor = startColor;
                    pathBrush.SurroundColor = endColor;
                    TUIColorBlend cb2 = GetColorBlend(startColor, endColor, Palette, rg, true);
                    if (cb2 != null) pathBrush.InterpolationColors = cb2;

                    return pathBrush;

                default:
                    return TUISolidBrush.Create(FgColor);
            }
        }

        static TUIColorBlend GetColorBlend(TUIColor StartColor, TUIColor EndColor, IFlexCelPalette Palette, TExcelGradient Gradient, bool Invert)
        {
            TUIColorBlend Result = null;
            if (Gradient.Stops != null && Gradient.Stops.Length > 0)
            {
                Result = new TUIColorBlend(Gradient.Stops.Length);
                for (int i = 0; i < Gradient.Stops.Length; i++)
                {
                    Result[i] = new TUIGradientStop(Gradient.Stops[i].Position, Gradient.Stops[i].Color.ToColor(Palette));
                }
                Result.EnsureMinimumAndMaximum(StartColor, EndColor);

                if (Invert) Result.InvertColorBlend();
            }
            return Result;
        }
    }
}
