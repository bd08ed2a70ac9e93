/*
 * Turns an Excel cell fill, given as a pattern style, foreground and background colors and an
 * optional gradient, into a rendering brush. EndExecute picks a solid, hatch or gradient brush by
 * pattern; gradient fills go through ResetCache, which builds a linear or path gradient brush over
 * the given bounds, and TestTwoCs turns the gradient's stops into that brush's color blend using
 * the palette.
 */
using System.IO;
using System.Drawing;
using FlexCel.Core;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.Render
{
	/// <summary>
	/// This is an static class that has a few functions to convert between fills in Excel, and Brushes in .net
	/// </summary>
	internal static class MemberLookup
	{

		internal static TUIBrush EndExecute(TFlxPatternStyle rpr, TUIColor front, TUIColor back, TExcelGradient gradient, TUIRectangle bounds, IFlexCelPalette palette)
		{
			switch (rpr)
			{
				// No fill gives a null brush, so callers must handle null before painting.
				case TFlxPatternStyle.None:
					return null;
				case TFlxPatternStyle.Solid:
					return TUISolidBrush.Create(front);
				// Hatch brushes draw the front color over the back one; several patterns use a
				// hatch of a different name, such as SemiGray75 to Percent70, Gray16 to Percent10
				// and Gray8 to Percent05.
				case TFlxPatternStyle.Gray50:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent50, front, back);
				case TFlxPatternStyle.Gray75:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent75, front, back);
				case TFlxPatternStyle.Gray25:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent25, front, back);
				case TFlxPatternStyle.Horizontal:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, front, back);
				case TFlxPatternStyle.Vertical:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, front, back);
				case TFlxPatternStyle.Down:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, front, back);
				case TFlxPatternStyle.Up:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkUpwardDiagonal, front, back);
				case TFlxPatternStyle.Checker:
					return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, front, back);
				case TFlxPatternStyle.SemiGray75:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent70, front, back);
				case TFlxPatternStyle.LightHorizontal:
					return TUIHatchBrush.Create(TUIHatchStyle.LightHorizontal, front, back);
				case TFlxPatternStyle.LightVertical:
					return TUIHatchBrush.Create(TUIHatchStyle.LightVertical, front, back);
				case TFlxPatternStyle.LightDown:
					return TUIHatchBrush.Create(TUIHatchStyle.LightDownwardDiagonal, front, back);
				case TFlxPatternStyle.LightUp:
					return TUIHatchBrush.Create(TUIHatchStyle.LightUpwardDiagonal, front, back);
				case TFlxPatternStyle.Grid:
					return TUIHatchBrush.Create(TUIHatchStyle.SmallGrid, front, back);
				case TFlxPatternStyle.CrissCross:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent60, front, back);
				case TFlxPatternStyle.Gray16:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent10, front, back);
				case TFlxPatternStyle.Gray8:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent05, front, back);
				case TFlxPatternStyle.Gradient:
					return ResetCache(front, back, gradient, bounds, palette);
				// Any pattern not listed falls back to a solid brush in the background color, not
				// the foreground.
				default:
					return TUISolidBrush.Create(back);
			}

		}

		private static TUIBrush ResetCache(TUIColor front, TUIColor back, TExcelGradient gradient, TUIRectangle bounds, IFlexCelPalette palette)
		{
			// Without gradient data the fill is solid front color. When stops exist, the first and
			// last stop colors replace front and back as the gradient's ends.
			if (gradient == null) return TUISolidBrush.Create(front);
			TUIColor start = front;
			TUIColor finish = back;
			if (gradient.Stops != null && gradient.Stops.Length > 0)
			{
				TExcelColor c0 = gradient.Stops[0].Color;
				start = c0.ToColor(palette);
				finish = gradient.Stops[gradient.Stops.Length - 1].Color.ToColor(palette);
			}

			switch (gradient.GradientType)
			{
				case TGradientType.Linear:
					TExcelLinearGradient linear = gradient as TExcelLinearGradient;
					TUILinearGradientBrush lgb = TUILinearGradientBrush.Create(bounds, start, finish, linear.RotationAngle, true);
					TUIColorBlend linColor = TestTwoCs(start, finish, palette, linear, false);
					if (linColor != null) lgb.InterpolationColors = linColor;
					return lgb;
				case TGradientType.Rectangular:
					TExcelRectangularGradient rect = gradient as TExcelRectangularGradient;
					TUIPathGradientBrush pgb = TUIPathGradientBrush.ProcessLogin(bounds);
					// Left and Top of the rectangular gradient are fractions of the bounds: with
					// bounds Left 10, Width 200 and rect.Left 0.5, the center X is 10 + 0.5 * 200
					// = 110.
					pgb.CenterPoint = new TPointF(bounds.Left + rect.Left * bounds.Width, bounds.Top + rect.Top * bounds.Height);

					pgb.CenterColor = start;
					pgb.SurroundColor = finish;
					// The path brush gets its blend inverted, while the linear brush keeps stop
					// order.
					TUIColorBlend rectColor = TestTwoCs(start, finish, palette, rect, true);
					if (rectColor != null) pgb.InterpolationColors = rectColor;

					return pgb;
				default:
					return TUISolidBrush.Create(front);
			}
		}

		/// <summary>
		/// Returns null when the gradient has no stops, leaving the brush with only its two end
		/// colors; otherwise each stop becomes one blend entry with its position and its color
		/// resolved through the palette.
		/// </summary>
		private static TUIColorBlend TestTwoCs(TUIColor start, TUIColor finish, IFlexCelPalette palette, TExcelGradient linear, bool alsoinvert)
		{
			TUIColorBlend tc = null;
			if (linear.Stops != null && linear.Stops.Length > 0)
			{
				tc = new TUIColorBlend(linear.Stops.Length);
				for (int i = 0; i < linear.Stops.Length; i++)
				{
					tc[i] = new TUIGradientStop(linear.Stops[i].Position, linear.Stops[i].Color.ToColor(palette));
				}
				tc.EnsureMinimumAndMaximum(start, finish);
				if (alsoinvert) tc.InvertColorBlend();
			}
			return tc;
		}
	}
}
