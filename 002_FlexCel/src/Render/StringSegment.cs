/*
 * Turns a cell fill description into a brush. AppRelative maps each pattern style to a solid,
 * hatched or gradient brush. Gradient fills go through CreateGradientBrush, which picks linear or
 * rectangular (path) brushes. GetColorBlend then converts the gradient's stops into an
 * interpolation blend for either kind.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
 internal static class StringSegment
 {
 #region Brushes
     internal static TUIBrush AppRelative(TFlxPatternStyle pattern, TUIColor backColor, TUIColor foreColor, TExcelGradient gradient, TUIRectangle rect, IFlexCelPalette palette)
     {
         switch (pattern)
         {
             case TFlxPatternStyle.None:
                 // No fill yields a null brush, so callers must handle null.
                 return null;

             case TFlxPatternStyle.Solid:
                 // Solid fills use only backColor, and hatched cases pass backColor before
                 // foreColor.
                 return TUISolidBrush.Create(backColor);

             case TFlxPatternStyle.Gray50:
                 return TUIHatchBrush.Create(TUIHatchStyle.Percent50, backColor, foreColor);

             case TFlxPatternStyle.Gray75:
                 return TUIHatchBrush.Create(TUIHatchStyle.Percent75, backColor, foreColor);

             case TFlxPatternStyle.Gray25:
                 return TUIHatchBrush.Create(TUIHatchStyle.Percent25, backColor, foreColor);

             case TFlxPatternStyle.Horizontal:
                 return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, backColor, foreColor);

             case TFlxPatternStyle.Vertical:
                 return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, backColor, foreColor);

             case TFlxPatternStyle.Down:
                 return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, backColor, foreColor);

             case TFlxPatternStyle.Up:
                 return TUIHatchBrush.Create(TUIHatchStyle.DarkUpwardDiagonal, backColor, foreColor);

             case TFlxPatternStyle.Checker:
                 return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, backColor, foreColor);

             case TFlxPatternStyle.SemiGray75:
                 return TUIHatchBrush.Create(TUIHatchStyle.Percent70, backColor, foreColor);

             case TFlxPatternStyle.LightHorizontal:
                 return TUIHatchBrush.Create(TUIHatchStyle.LightHorizontal, backColor, foreColor);

             case TFlxPatternStyle.LightVertical:
                 return TUIHatchBrush.Create(TUIHatchStyle.LightVertical, backColor, foreColor);

             case TFlxPatternStyle.LightDown:
                 return TUIHatchBrush.Create(TUIHatchStyle.LightDownwardDiagonal, backColor, foreColor);

             case TFlxPatternStyle.LightUp:
                 return TUIHatchBrush.Create(TUIHatchStyle.LightUpwardDiagonal, backColor, foreColor);

             case TFlxPatternStyle.Grid:
                 return TUIHatchBrush.Create(TUIHatchStyle.SmallGrid, backColor, foreColor);

             case TFlxPatternStyle.CrissCross:
                 return TUIHatchBrush.Create(TUIHatchStyle.Percent60, backColor, foreColor);

             case TFlxPatternStyle.Gray16:
                 return TUIHatchBrush.Create(TUIHatchStyle.Percent10, backColor, foreColor);

             case TFlxPatternStyle.Gray8:
                 return TUIHatchBrush.Create(TUIHatchStyle.Percent05, backColor, foreColor);

             case TFlxPatternStyle.Gradient:
                 return CreateGradientBrush(backColor, foreColor, gradient, rect, palette);

             default:
                 // Any pattern not listed falls back to a solid brush in foreColor.
                 return TUISolidBrush.Create(foreColor);
         }
     }

     private static TUIBrush CreateGradientBrush(TUIColor colorBack, TUIColor colorFore, TExcelGradient grd, TUIRectangle rectf, IFlexCelPalette palette)
     {
         if (grd == null)
         {
             // A gradient pattern with no gradient data degrades to a solid background.
             return TUISolidBrush.Create(colorBack);
         }

         TUIColor color1 = colorBack;
         TUIColor color2 = colorFore;

         // When stops exist, the first and last stop colors replace the passed colors as the
         // brush's end colors.
         if (grd.Stops != null && grd.Stops.Length > 0)
         {
             color1 = grd.Stops[0].Color.ToColor(palette);
             color2 = grd.Stops[grd.Stops.Length - 1].Color.ToColor(palette);

         }


         switch (grd.GradientType)
         {
             case TGradientType.Linear:
                 TExcelLinearGradient lingrd = grd as TExcelLinearGradient;
                 // The brush spans rectf, and the gradient's RotationAngle sets its direction.
                 TUILinearGradientBrush llgrd = TUILinearGradientBrush.Create(rectf, color1, color2, lingrd.RotationAngle, true);
                 TUIColorBlend cb = GetColorBlend(color1, color2, palette, lingrd, false);
                 // Without stops the blend is null and the brush keeps its plain two-color ramp.
                 if (cb != null) llgrd.InterpolationColors = cb;
                 return llgrd;

             case TGradientType.Rectangular:
                 TExcelRectangularGradient reg = grd as TExcelRectangularGradient;
                 TUIPathGradientBrush pgrd = TUIPathGradientBrush.GetBytesLength(rectf);

                 // Left and Top are fractions of the rectangle. With rectf.Left = 10, Width = 100
                 // and reg.Left = 0.5, the center x is 10 + 0.5 * 100 = 60.
                 pgrd.CenterPoint = new TPointF(rectf.Left + reg.Left * rectf.Width, rectf.Top + reg.Top * rectf.Height);
                 pgrd.CenterColor = color1;
                 pgrd.SurroundColor = color2;

                 // Only the path brush asks for reversal, so its stop list is inverted before use.
                 // The linear brush keeps stop order.
                 TUIColorBlend cb2 = GetColorBlend(color1, color2, palette, reg, true);
                 if (cb2 != null) pgrd.InterpolationColors = cb2;

                 return pgrd;

             default:
                 return TUISolidBrush.Create(colorBack);
         }
     }

     static private TUIColorBlend GetColorBlend(TUIColor color1, TUIColor color2, IFlexCelPalette palette, TExcelGradient grd, bool reverse)
     {
         TUIColorBlend cb = null;

         if (grd.Stops != null && grd.Stops.Length > 0)
         {
             // The blend has one entry per stop, with each position copied as is and each color
             // resolved through the palette.
             cb = new TUIColorBlend(grd.Stops.Length);

             for (int i = 0; i < grd.Stops.Length; i++)
             {
                 cb[i] = new TUIGradientStop(grd.Stops[i].Position, grd.Stops[i].Color.ToColor(palette));
             }

             // Here color1 and color2 are the first and last stop colors, since
             // CreateGradientBrush read them from the same Stops array.
             cb.EnsureMinimumAndMaximum(color1, color2);
             if (reverse) cb.InvertColorBlend();
         }

         // Stays null when the gradient has no stops.
         return cb;

     }


     #endregion
 }
}
