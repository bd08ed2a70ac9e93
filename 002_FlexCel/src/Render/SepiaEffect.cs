/*
 * Turns a cell fill pattern, with its foreground and background colors, into a brush. Solid and
 * hatch patterns map directly to solid or hatch brushes. Gradients become a linear or path brush
 * over the cell rectangle, with their color stops translated through the palette.
 */
using System.Drawing.Drawing2D;

using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Report;

namespace FlexCel.Render
{
	/// <summary>
	/// Contains methods to convert a <see cref="FlexCel.Core.TFlxPatternStyle"></see> into
	///  a <see cref="FlexCel.Core.TUIBrush"></see>
	/// </summary>
	internal static class SepiaEffect
	{
#region Brushes
		internal static TUIBrush  ClearData(TFlxPatternStyle Pattern, TUIColor FgColor, TUIColor BgColor, TExcelGradient Gradient, TUIRectangle CellRect, IFlexCelPalette Palette)
		{
			switch (Pattern)
			{
				// No pattern means no fill, so callers get null instead of a brush.
				case  TFlxPatternStyle.None:
					return null;
				// A solid fill uses the foreground color only.
				case TFlxPatternStyle.Solid:
					return  TUISolidBrush.Create(FgColor);

				case TFlxPatternStyle.Gray50:
					return  TUIHatchBrush.Create( TUIHatchStyle.Percent50,  FgColor,  BgColor);

				case TFlxPatternStyle.Gray75:
					return  TUIHatchBrush.Create( TUIHatchStyle.Percent75,  FgColor,  BgColor);

				case TFlxPatternStyle.Gray25:
					return  TUIHatchBrush.Create( TUIHatchStyle.Percent25,  FgColor,  BgColor);

				case TFlxPatternStyle.Horizontal:
					return  TUIHatchBrush.Create( TUIHatchStyle.DarkHorizontal,  FgColor,  BgColor);

				case TFlxPatternStyle.Vertical:
					return  TUIHatchBrush.Create( TUIHatchStyle.DarkVertical,  FgColor,  BgColor);

				case TFlxPatternStyle.Down:
					return  TUIHatchBrush.Create( TUIHatchStyle.DarkDownwardDiagonal,  FgColor,  BgColor);

				case TFlxPatternStyle.Up:
					return  TUIHatchBrush.Create( TUIHatchStyle.DarkUpwardDiagonal,  FgColor,  BgColor);

				case TFlxPatternStyle.Checker:
					return  TUIHatchBrush.Create( TUIHatchStyle.SmallCheckerBoard,  FgColor,  BgColor);

				// Several patterns map to hatch styles with a different name, such as SemiGray75
				// to Percent70, CrissCross to Percent60 and Gray8 to Percent05; these pairings
				// form a fixed table.
				case TFlxPatternStyle.SemiGray75:
					return  TUIHatchBrush.Create( TUIHatchStyle.Percent70,  FgColor,  BgColor);

				case TFlxPatternStyle.LightHorizontal:
					return  TUIHatchBrush.Create( TUIHatchStyle.LightHorizontal,  FgColor,  BgColor);

				case TFlxPatternStyle.LightVertical:
					return  TUIHatchBrush.Create( TUIHatchStyle.LightVertical,  FgColor,  BgColor);

				case TFlxPatternStyle.LightDown:
					return  TUIHatchBrush.Create( TUIHatchStyle.LightDownwardDiagonal,  FgColor,  BgColor);

				case TFlxPatternStyle.LightUp:
					return  TUIHatchBrush.Create( TUIHatchStyle.LightUpwardDiagonal,  FgColor,  BgColor);

				case TFlxPatternStyle.Grid:
					return  TUIHatchBrush.Create( TUIHatchStyle.SmallGrid,  FgColor,  BgColor);

				case TFlxPatternStyle.CrissCross:
					return  TUIHatchBrush.Create( TUIHatchStyle.Percent60,  FgColor,  BgColor);

				case TFlxPatternStyle.Gray16:
					return  TUIHatchBrush.Create( TUIHatchStyle.Percent10,  FgColor,  BgColor);

				case TFlxPatternStyle.Gray8:
					return  TUIHatchBrush.Create( TUIHatchStyle.Percent05,  FgColor,  BgColor);

				case TFlxPatternStyle.Gradient:
				return  GetGradientBrush(FgColor,  BgColor,  Gradient, CellRect, Palette);

				// Any pattern not listed falls back to a solid background brush.
				default:
					return TUISolidBrush.Create(BgColor);
			}

		}

		private static  TUIBrush GetGradientBrush(TUIColor FgColor, TUIColor BgColor, TExcelGradient Gradient, TUIRectangle CellRect, IFlexCelPalette Palette)
		{
			// Without gradient data, a gradient fill is drawn as solid foreground.
			if (Gradient == null) return TUISolidBrush.Create(FgColor);

			TUIColor FirstColor = FgColor; //if the gradient has less than 2 stops, we just leave the colors unchanged.
			TUIColor SecondColor = BgColor;

			// The first and last stops replace the foreground and background colors; with no
			// stops, the passed colors stay.
			if (Gradient.Stops != null && Gradient.Stops.Length > 0)
			{
				FirstColor = Gradient.Stops[0].Color.ToColor(Palette);
				SecondColor  = Gradient.Stops[Gradient.Stops.Length - 1].Color.ToColor(Palette);
			}

			switch (Gradient.GradientType)
			{
				case  TGradientType.Linear:
					TExcelLinearGradient elg = Gradient as TExcelLinearGradient;
					// The linear brush spans the cell at the gradient's rotation angle, and the
					// stop blend, when there is one, replaces its two-color ramp.
					TUILinearGradientBrush lgb = TUILinearGradientBrush.Create(CellRect, FirstColor, SecondColor, elg.RotationAngle, true);
					TUIColorBlend lgcb = CreateColorBlend(FirstColor, SecondColor, Palette, elg, false);
					if (lgcb != null) lgb.InterpolationColors = lgcb;
					return lgb;

				case  TGradientType.Rectangular:
					TExcelRectangularGradient erg = Gradient as TExcelRectangularGradient;
					TUIPathGradientBrush pgb = TUIPathGradientBrush.ConvertFrom(CellRect);
					// Left and Top are fractions of the cell: with Left 0.5, Top 0.5 and a cell at
					// (100, 20) sized 40 by 10, the center is (120, 25).
					pgb.CenterPoint = new TPointF(CellRect.Left + erg.Left * CellRect.Width, CellRect.Top + erg.Top * CellRect.Height);
					pgb.CenterColor = FirstColor;
					pgb.SurroundColor = SecondColor;
					TUIColorBlend pgcb = CreateColorBlend(FirstColor, SecondColor, Palette, erg, true);
					if (pgcb != null) pgb.InterpolationColors = pgcb;
					return pgb;

				default:
					return TUISolidBrush.Create(FgColor);
			}

		}

		/// <summary>
		/// Returns null when there are no stops, which leaves the brush's own two-color ramp in
		/// place; otherwise each stop keeps its position and gets its color through the palette.
		/// </summary>
		private static  TUIColorBlend CreateColorBlend(TUIColor FirstColor, TUIColor SecondColor, IFlexCelPalette Palette, TExcelGradient Gradient, bool Invert)
		{
			TUIColorBlend gcb = null;
			if (Gradient.Stops != null && Gradient.Stops.Length > 0)
			{
				gcb = new TUIColorBlend(Gradient.Stops.Length);
				for (int i = 0; i < Gradient.Stops.Length; i++)
				{
					gcb[i] = new TUIGradientStop(Gradient.Stops[i].Position, Gradient.Stops[i].Color.ToColor(Palette));
				}

				gcb.EnsureMinimumAndMaximum(FirstColor, SecondColor);
				// Invert is true only for the rectangular path brush, whose center takes the first
				// color, so the stop order is reversed there.
				if (Invert) gcb.InvertColorBlend();
			}

			return gcb;
		}

#endregion

	}
}
