/*
 * Chooses the brush that paints a cell background from its Excel pattern style. TestDistinctS maps
 * None to null, Solid to a solid foreground brush, and each gray or line pattern to a hatch brush
 * built from the foreground and background colors. Gradient goes to GetGradientBrush, and any
 * other value gets a solid background brush. GetGradientBrush builds a linear or rectangular
 * gradient brush over Coords. GetColorBlend supplies the multi-stop blend when the gradient has
 * stops.
 */
using FlexCel.Core;


#pragma warning disable 1591 // Missing XML Comment
namespace FlexCel.Render
{
	internal static class DoublePoint
	{
		internal static TUIBrush TestDistinctS(TFlxPatternStyle Pattern, TUIColor FgColor, TUIColor BgColor, TExcelGradient Gradient, TUIRectangle Coords, IFlexCelPalette Palette)
		{
			switch(Pattern)
			{
				case TFlxPatternStyle.None: return null;
				case TFlxPatternStyle.Solid: return TUISolidBrush.Create(FgColor);
				case TFlxPatternStyle.Gray50: return TUIHatchBrush.Create(TUIHatchStyle.Percent50, FgColor, BgColor);
				case TFlxPatternStyle.Gray75: return TUIHatchBrush.Create(TUIHatchStyle.Percent75, FgColor, BgColor);
				case TFlxPatternStyle.Gray25: return TUIHatchBrush.Create(TUIHatchStyle.Percent25, FgColor, BgColor);
				case TFlxPatternStyle.Horizontal: return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, FgColor, BgColor);
				case TFlxPatternStyle.Vertical: return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, FgColor, BgColor);
				case TFlxPatternStyle.Down: return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, FgColor, BgColor);
				case TFlxPatternStyle.Up: return TUIHatchBrush.Create(TUIHatchStyle.DarkUpwardDiagonal, FgColor, BgColor);
				case TFlxPatternStyle.Checker: return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, FgColor, BgColor);
				// SemiGray75 maps to Percent70, whose tile draws the same shapes as Percent75.
				case TFlxPatternStyle.SemiGray75: return TUIHatchBrush.Create(TUIHatchStyle.Percent70, FgColor, BgColor);
				case TFlxPatternStyle.LightHorizontal: return TUIHatchBrush.Create(TUIHatchStyle.LightHorizontal, FgColor, BgColor);
				case TFlxPatternStyle.LightVertical: return TUIHatchBrush.Create(TUIHatchStyle.LightVertical, FgColor, BgColor);
				case TFlxPatternStyle.LightDown: return TUIHatchBrush.Create(TUIHatchStyle.LightDownwardDiagonal, FgColor, BgColor);
				case TFlxPatternStyle.LightUp: return TUIHatchBrush.Create(TUIHatchStyle.LightUpwardDiagonal, FgColor, BgColor);
				case TFlxPatternStyle.Grid: return TUIHatchBrush.Create(TUIHatchStyle.SmallGrid, FgColor, BgColor);
				case TFlxPatternStyle.CrissCross: return TUIHatchBrush.Create(TUIHatchStyle.Percent60, FgColor, BgColor);
				case TFlxPatternStyle.Gray16: return TUIHatchBrush.Create(TUIHatchStyle.Percent10, FgColor, BgColor);
				case TFlxPatternStyle.Gray8: return TUIHatchBrush.Create(TUIHatchStyle.Percent05, FgColor, BgColor);
				case TFlxPatternStyle.Gradient: return GetGradientBrush(FgColor, BgColor, Gradient, Coords, Palette);
				// Any other value paints a plain background color.
				default: return TUISolidBrush.Create(BgColor);
			}

		}

		/// <summary>
		/// Falls back to a solid foreground brush when there is no gradient, or when its type is
		/// neither linear nor rectangular.
		/// </summary>
		private static TUIBrush GetGradientBrush(TUIColor FgColor, TUIColor BgColor, TExcelGradient Gradient, TUIRectangle Coords, IFlexCelPalette Palette)
		{
			if (Gradient == null) return TUISolidBrush.Create(FgColor);
			TUIColor FirstColor = FgColor;
			TUIColor LastColor = BgColor;
			// When stops exist, the first and last stop colors, resolved through Palette, replace
			// FgColor and BgColor as the gradient's end colors.
			if (Gradient.Stops != null && Gradient.Stops.Length > 0)
			{
				TExcelColor First = Gradient.Stops[0].Color;
				FirstColor = First.ToColor(Palette);
				LastColor = Gradient.Stops[Gradient.Stops.Length - 1].Color.ToColor(Palette);
			}
			switch (Gradient.GradientType)
			{
				case TGradientType.Linear:
					TExcelLinearGradient LinearGradient = Gradient as TExcelLinearGradient;
					// The brush spans Coords at the gradient's rotation angle. The blend replaces
					// its two-color interpolation only when stops exist.
					TUILinearGradientBrush lbBrush = TUILinearGradientBrush.Create(Coords, FirstColor, LastColor, LinearGradient.RotationAngle, true);
					TUIColorBlend Inter1 = GetColorBlend(FirstColor, LastColor, Palette, LinearGradient, false);
					if (Inter1 != null) lbBrush.InterpolationColors = Inter1;
					return lbBrush;
				case TGradientType.Rectangular:
					TExcelRectangularGradient RectGradient = Gradient as TExcelRectangularGradient;

					TUIPathGradientBrush pgBrush = TUIPathGradientBrush.SplitAndTrim(Coords);
					// Left and Top are fractions of the cell rectangle: Coords Left 10, Width 100
					// and RectGradient.Left 0.5 put the center at x = 60.
					pgBrush.CenterPoint = new TPointF(Coords.Left + RectGradient.Left * Coords.Width, Coords.Top + RectGradient.Top * Coords.Height);
					pgBrush.CenterColor = FirstColor;
					pgBrush.SurroundColor = LastColor;
					// Passed with Invert true; CenterColor above is the first stop's color.
					TUIColorBlend Inter2 = GetColorBlend(FirstColor, LastColor, Palette, RectGradient, true);
					if (Inter2 != null) pgBrush.InterpolationColors = Inter2;

					return pgBrush;
				default: return TUISolidBrush.Create(FgColor);
			}


		}

		/// <summary>
		/// Returns null when the gradient has no stops, which leaves the caller's brush as created.
		/// Otherwise it copies each stop's position and palette-resolved color in order, calls
		/// EnsureMinimumAndMaximum with the end colors and, for Invert, calls InvertColorBlend.
		/// </summary>
		private static TUIColorBlend GetColorBlend(TUIColor FirstColor, TUIColor LastColor, IFlexCelPalette Palette, TExcelGradient Gradient, bool Invert)
		{
			TUIColorBlend Inter = null;
			if (Gradient.Stops != null && Gradient.Stops.Length > 0)
			{
				Inter = new TUIColorBlend(Gradient.Stops.Length);
				for (int i = 0; i < Gradient.Stops.Length; i++)
				{
					Inter[i] = new TUIGradientStop(Gradient.Stops[i].Position, Gradient.Stops[i].Color.ToColor(Palette));
				}
				Inter.EnsureMinimumAndMaximum(FirstColor, LastColor);
				if (Invert) Inter.InvertColorBlend();
			}
			return Inter;

		}


	}
}
