/*
 * Turns an Excel fill pattern into a new brush. None gives null, Solid uses DrawColor, and hatch
 * patterns draw DrawColor over BkgColor. Gradient builds a linear or path gradient from the stops
 * of the gradient definition. Any pattern not listed falls back to a solid BkgColor brush.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal static class PowFixture
	{

        internal static TUIBrush RemoveAllLinks(TFlxPatternStyle XlsPattern, TUIColor DrawColor, TUIColor BkgColor, TExcelGradient myGradient, TUIRectangle bounds, IFlexCelPalette palette)
		{
			// Some hatch styles stand in for the nearest available one, e.g. SemiGray75 maps to
			// Percent70, CrissCross to Percent60, Gray16 to Percent10 and Gray8 to Percent05.
			switch (XlsPattern)
			{
				case TFlxPatternStyle.None:
					return null;
				
				case TFlxPatternStyle.Solid:
                    return TUISolidBrush.Create(DrawColor);
				
				case TFlxPatternStyle.Gray50:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent50, DrawColor, BkgColor);

				case TFlxPatternStyle.Gray75:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent75, DrawColor, BkgColor);
				
				case TFlxPatternStyle.Gray25:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent25, DrawColor, BkgColor);

				case TFlxPatternStyle.Horizontal:
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, DrawColor, BkgColor);

				case TFlxPatternStyle.Vertical:
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, DrawColor, BkgColor);

				case TFlxPatternStyle.Down:
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, DrawColor, BkgColor);

				case TFlxPatternStyle.Up:
                    return TUIHatchBrush.Create(TUIHatchStyle.DarkUpwardDiagonal, DrawColor, BkgColor);

				case TFlxPatternStyle.Checker:
                    return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, DrawColor, BkgColor);

				case TFlxPatternStyle.SemiGray75:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent70, DrawColor, BkgColor);

				case TFlxPatternStyle.LightHorizontal:
                    return TUIHatchBrush.Create(TUIHatchStyle.LightHorizontal, DrawColor, BkgColor);
				
				case TFlxPatternStyle.LightVertical:
                    return TUIHatchBrush.Create(TUIHatchStyle.LightVertical, DrawColor, BkgColor);

				case TFlxPatternStyle.LightDown:
                    return TUIHatchBrush.Create(TUIHatchStyle.LightDownwardDiagonal, DrawColor, BkgColor);

				case TFlxPatternStyle.LightUp:
                    return TUIHatchBrush.Create(TUIHatchStyle.LightUpwardDiagonal, DrawColor, BkgColor);

				case TFlxPatternStyle.Grid:
                    return TUIHatchBrush.Create(TUIHatchStyle.SmallGrid, DrawColor, BkgColor);

				case TFlxPatternStyle.CrissCross:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent60, DrawColor, BkgColor);

				case TFlxPatternStyle.Gray16:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent10, DrawColor, BkgColor);

                case TFlxPatternStyle.Gray8:
                    return TUIHatchBrush.Create(TUIHatchStyle.Percent05, DrawColor, BkgColor);

                case TFlxPatternStyle.Gradient:
                    return CreateGradientBrush(DrawColor, BkgColor, myGradient, bounds, palette);
			
				default:
                    return TUISolidBrush.Create(BkgColor);
            }
        }

        private static TUIBrush CreateGradientBrush(TUIColor c1, TUIColor c2, TExcelGradient myGradient, TUIRectangle r, IFlexCelPalette palette)
		{
			// With no gradient definition the fill falls back to a solid brush in the draw color.
			if (myGradient == null) return TUISolidBrush.Create(c1);

			// Saved before the stops overwrite c1, so an unknown gradient type uses the caller's
			// draw color rather than the first stop's color.
			TUIColor solidColor = c1;
			// When stops exist, the end colors come from the first and last stop through the
			// palette. For example, red at 0 and blue at 1 give c1 red and c2 blue.
			if (myGradient.Stops != null && myGradient.Stops.Length > 0)
			{
				c1 = myGradient.Stops[0].Color.ToColor(palette); 
				c2 = myGradient.Stops[myGradient.Stops.Length - 1].Color.ToColor(palette);
			}

			switch (myGradient.GradientType)
			{
				case TGradientType.Linear:
					// Linear is expected to come with a TExcelLinearGradient, because lg is used
					// without a null check; the same holds for rg below.
					TExcelLinearGradient lg = myGradient as TExcelLinearGradient;

                    TUILinearGradientBrush brush = TUILinearGradientBrush.Create(r, c1, c2, lg.RotationAngle, true);
                    TUIColorBlend blend = GenerateValue(c1, c2, palette, lg, false);
					if (blend != null) brush.InterpolationColors = blend; 
					return brush;

				case TGradientType.Rectangular:
					TExcelRectangularGradient rg = myGradient as TExcelRectangularGradient;

                    TUIPathGradientBrush pathBrush = TUIPathGradientBrush.CreateObject(r);
					// Left and Top are fractions of the rectangle. For a rectangle at (10, 20) of
					// size 100×50 with both set to 0.5, the center is (60, 45).
					pathBrush.CenterPoint = new TPointF(r.Left + rg.Left* r.Width, r.Top + rg.Top*r.Height);
					pathBrush.CenterColor = c1;
					pathBrush.SurroundColor = c2;

                    // invert is true only here, so the path brush gets the stop blend reversed
                    // compared with the linear brush.
                    TUIColorBlend blend2 = GenerateValue(c1, c2, palette, rg, true);
					if (blend2 != null) pathBrush.InterpolationColors = blend2; 

					return pathBrush;

                default:
                    return TUISolidBrush.Create(solidColor);
            }
        }

        private static TUIColorBlend GenerateValue(TUIColor c1, TUIColor c2, IFlexCelPalette palette, TExcelGradient myGradient, bool invert)
        {
            // Returns null when there are no stops, and the brush then keeps its plain two-color
            // gradient. Otherwise there is one blend entry per stop, with its position and palette
            // color. EnsureMinimumAndMaximum is given the end colors c1 and c2, and the blend is
            // reversed when invert is set.
            TUIColorBlend blend = null;
			if (myGradient.Stops != null && myGradient.Stops.Length > 0)
			{
				blend = new TUIColorBlend(myGradient.Stops.Length);
				for (int i = 0; i < myGradient.Stops.Length; i++)
				{
					blend[i] = new TUIGradientStop(myGradient.Stops[i].Position, myGradient.Stops[i].Color.ToColor(palette));
				}
				blend.EnsureMinimumAndMaximum(c1, c2);

				if (invert) blend.InvertColorBlend();
			}
			return blend;
		}
	}
}
