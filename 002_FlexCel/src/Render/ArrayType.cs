/*
 * Turns an Excel cell fill pattern into a brush for painting a cell's background. GetLineNumber
 * switches on the pattern: None gives no brush, Solid uses the foreground color, and most other
 * patterns become hatch brushes drawn in the foreground color over the background color. Gradient
 * fills go to CreateGradientBrush, which picks the two end colors and builds a linear or path
 * brush. TryDefaultFor turns every gradient stop into a color blend for that brush.
 */
using System.Drawing.Imaging;
using FlexCel.Core;
using System.Drawing;

namespace FlexCel.Render
{
	internal static class ArrayType
	{
		internal static TUIBrush GetLineNumber(TFlxPatternStyle Pattern, TUIColor FgColor, TUIColor BgColor, TExcelGradient Gradient, TUIRectangle CellRect, IFlexCelPalette Palette)
		{
			switch (Pattern)
			{
				// A null brush means there is nothing to fill for this cell.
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

				// This style and the next few map to hatch percentages rather than to same-named
				// hatches.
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

				// Patterns not listed above fill with the background color, not the foreground.
				default:
					return TUISolidBrush.Create(BgColor);
			}

		}


		private static TUIBrush CreateGradientBrush(TUIColor Color1, TUIColor Color2, TExcelGradient Gradient, TUIRectangle CellRect, IFlexCelPalette Palette)
		{
			// A gradient pattern with no gradient data falls back to a solid foreground fill.
			if (Gradient == null) return TUISolidBrush.Create(Color1);

			TUIColor cc1 = Color1;
			TUIColor cc2 = Color2;

			// When stops exist, the first and last stop colors replace the passed colors as the
			// ends. For example, stops red at 0, white at 0.5 and blue at 1 give red and blue
			// ends, and the middle white enters only through the blend.
			if (Gradient.Stops != null && Gradient.Stops.Length > 0)
			{
				TExcelColor ec = Gradient.Stops[0].Color;
				cc1 = ec.ToColor(Palette);
				cc2 = Gradient.Stops[Gradient.Stops.Length - 1].Color.ToColor(Palette);
			}

			switch (Gradient.GradientType) //different methods in Excel are not available in GDI+
			{
				case TGradientType.Linear:
					TExcelLinearGradient linear = (Gradient as TExcelLinearGradient);
					TUILinearGradientBrush ret = TUILinearGradientBrush.Create(CellRect, cc1, cc2, linear.RotationAngle, true);
					TUIColorBlend def = TryDefaultFor(cc1, cc2, Palette, linear, false);
					if (def != null) ret.InterpolationColors = def;
					return ret;

				case TGradientType.Rectangular:
					TExcelRectangularGradient rectangular = (Gradient as TExcelRectangularGradient);
					TUIPathGradientBrush path = TUIPathGradientBrush.JobAdded(CellRect);
					// Left and Top are fractions of the cell size. A rect at (100,20) sized 80×40,
					// with Left and Top both 0.5, puts the center at (140,40).
					path.CenterPoint = new TPointF(CellRect.Left + rectangular.Left * CellRect.Width, CellRect.Top + rectangular.Top * CellRect.Height);
					path.CenterColor = cc1;
					path.SurroundColor = cc2;
					// The blend is inverted for the path brush, whose center takes cc1, the first
					// stop color.
					TUIColorBlend def2 = TryDefaultFor(cc1, cc2, Palette, rectangular, true);
					if (def2 != null) path.InterpolationColors = def2;
					return path;

				default:
					// Any other gradient type is drawn as a solid Color1 fill.
					return TUISolidBrush.Create(Color1);
			}
		}

		private static TUIColorBlend TryDefaultFor(TUIColor cc1, TUIColor cc2, IFlexCelPalette Palette, TExcelGradient g, bool Invert)
		{
			// Stays null when there are no stops, so the caller keeps the brush's plain two-color
			// gradient.
			TUIColorBlend ret = null;
			if (g.Stops != null && g.Stops.Length > 0)
			{
				ret = new TUIColorBlend(g.Stops.Length);
				for (int i = 0; i < g.Stops.Length; i++)
				{
					// Builds one blend entry per stop, in stop order, keeping each stop's
					// position.
					ret[i] = new TUIGradientStop(g.Stops[i].Position, g.Stops[i].Color.ToColor(Palette));
				}
				// Receives the end colors chosen by the caller, which come from the first and last
				// stops whenever stops exist.
				ret.EnsureMinimumAndMaximum(cc1, cc2);

				if (Invert) ret.InvertColorBlend();

			}
			return ret;
		}
	}
}
