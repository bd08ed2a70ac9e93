/*
 * Turns cell fill descriptions into brushes. GetNextHi maps each pattern style to no brush, a
 * solid brush, a hatch brush or, for Gradient, a gradient brush built by GetGradientBrush.
 * GetColorBlend converts the gradient's stops into a color blend for that brush. JArray holds the
 * size factor and the vertical offset divisor for subscript and superscript text.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	#region Pattern

	internal static class LeafQuad
	{
		internal static TUIBrush GetNextHi(TFlxPatternStyle pattern, TUIColor backColor, TUIColor patternColor, TExcelGradient gradient, TUIRectangle bounds, IFlexCelPalette palette)
		{
			// Hatch styles are mapped as written, not by matching names: for example, CrissCross
			// uses Percent60 and Gray16 uses Percent10.
			switch (pattern)
			{
				case TFlxPatternStyle.None:
					return null;
				case TFlxPatternStyle.Solid:
					return TUISolidBrush.Create(backColor);
				case TFlxPatternStyle.Gray50:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent50, backColor, patternColor);
				case TFlxPatternStyle.Gray75:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent75, backColor, patternColor);
				case TFlxPatternStyle.Gray25:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent25, backColor, patternColor);
				case TFlxPatternStyle.Horizontal:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkHorizontal, backColor, patternColor);
				case TFlxPatternStyle.Vertical:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkVertical, backColor, patternColor);
				case TFlxPatternStyle.Down:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkDownwardDiagonal, backColor, patternColor);
				case TFlxPatternStyle.Up:
					return TUIHatchBrush.Create(TUIHatchStyle.DarkUpwardDiagonal, backColor, patternColor);
				case TFlxPatternStyle.Checker:
					return TUIHatchBrush.Create(TUIHatchStyle.SmallCheckerBoard, backColor, patternColor);
				case TFlxPatternStyle.SemiGray75:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent70, backColor, patternColor);
				case TFlxPatternStyle.LightHorizontal:
					return TUIHatchBrush.Create(TUIHatchStyle.LightHorizontal, backColor, patternColor);
				case TFlxPatternStyle.LightVertical:
					return TUIHatchBrush.Create(TUIHatchStyle.LightVertical, backColor, patternColor);
				case TFlxPatternStyle.LightDown:
					return TUIHatchBrush.Create(TUIHatchStyle.LightDownwardDiagonal, backColor, patternColor);
				case TFlxPatternStyle.LightUp:
					return TUIHatchBrush.Create(TUIHatchStyle.LightUpwardDiagonal, backColor, patternColor);
				case TFlxPatternStyle.Grid:
					return TUIHatchBrush.Create(TUIHatchStyle.SmallGrid, backColor, patternColor);
				case TFlxPatternStyle.CrissCross:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent60, backColor, patternColor);
				case TFlxPatternStyle.Gray16:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent10, backColor, patternColor);
				case TFlxPatternStyle.Gray8:
					return TUIHatchBrush.Create(TUIHatchStyle.Percent05, backColor, patternColor);
				case TFlxPatternStyle.Gradient:
					return GetGradientBrush(backColor, patternColor, gradient, bounds, palette);
				default:
					// Any style without its own case gets a solid brush in the pattern color, not
					// the back color.
					return TUISolidBrush.Create(patternColor);
			}
		}

		private static TUIBrush GetGradientBrush(TUIColor backColor, TUIColor patternColor, TExcelGradient gradient, TUIRectangle bounds, IFlexCelPalette palette)
		{
			// Without gradient data the fill falls back to a solid back color.
			if (gradient == null) return TUISolidBrush.Create(backColor);

			TUIColor startColor = backColor;
			TUIColor endColor = patternColor;

			// When stops exist, the first and last stop colors replace backColor and patternColor
			// as the two end colors.
			if (gradient.Stops != null && gradient.Stops.Length > 0)
			{
				startColor = gradient.Stops[0].Color.ToColor(palette);
				endColor = gradient.Stops[gradient.Stops.Length - 1].Color.ToColor(palette);
			}

			TGradientType gradientType = gradient.GradientType;

			switch (gradientType)
			{
				case TGradientType.Linear:
				{
					TExcelLinearGradient lg = gradient as TExcelLinearGradient;
					var br = TUILinearGradientBrush.Create(bounds, startColor, endColor, lg.RotationAngle, true);
					TUIColorBlend cb = GetColorBlend(startColor, endColor, palette, lg, false);
					// cb is null when there are no stops, and the brush then keeps its plain
					// two-color blend.
					if (cb != null) br.InterpolationColors = cb;
					return br;
				}
				case TGradientType.Rectangular:
				{
					TExcelRectangularGradient rg = gradient as TExcelRectangularGradient;
					var br = TUIPathGradientBrush.GetXrdElements(bounds);
					// Left and Top are fractions of the bounds. With a bounds left of 10, a width
					// of 100 and rg.Left of 0.5, the center X is 10 + 0.5*100 = 60.
					br.CenterPoint = new TPointF(bounds.Left + rg.Left * bounds.Width, bounds.Top + rg.Top * bounds.Height);

					br.CenterColor = startColor;
					br.SurroundColor = endColor;

					// Only the rectangular case asks for the blend to be inverted.
					TUIColorBlend cb = GetColorBlend(startColor, endColor, palette, rg, true);
					if (cb != null) br.InterpolationColors = cb;
					return br;
				}
				default:
					return TUISolidBrush.Create(backColor);
			}
		}

		private static TUIColorBlend GetColorBlend(TUIColor main, TUIColor alt, IFlexCelPalette pal, TExcelGradient sourceGradient, bool invert)
		{
			TUIColorBlend cb = null;
			if (sourceGradient.Stops != null && sourceGradient.Stops.Length > 0)
			{
				// Creates one blend entry per stop, each holding the stop's position and its color
				// resolved through the palette.
				cb = new TUIColorBlend(sourceGradient.Stops.Length);

				for (int i = 0; i < sourceGradient.Stops.Length; i++)
				{
					cb[i] = new TUIGradientStop(sourceGradient.Stops[i].Position, sourceGradient.Stops[i].Color.ToColor(pal));
				}

				cb.EnsureMinimumAndMaximum(main, alt);
				if (invert) cb.InvertColorBlend();
			}
			return cb;
		}
	}

	#endregion

	#region Font

	/// <summary>
	/// Built from font style flags. If both Subscript and Superscript are set, the Subscript branch
	/// wins because it is tested first.
	/// </summary>
	internal struct JArray
	{
		/// <summary>
		/// Size factor: 2/3 for subscript or superscript, 1 otherwise.
		/// </summary>
		internal double Immediatev1;
		/// <summary>
		/// Divisor of the font height used by SplitAfter; 0 means no offset.
		/// </summary>
		internal double AssemblyLinked;

		internal JArray(TFlxFontStyles fontStyles)
		{
			if ((fontStyles & TFlxFontStyles.Subscript) == TFlxFontStyles.Subscript)
			{
				Immediatev1 = 2.0 / 3.0;
				AssemblyLinked = 8;
			}
			else if ((fontStyles & TFlxFontStyles.Superscript) == TFlxFontStyles.Superscript)
			{
				Immediatev1 = 2.0 / 3.0;
				AssemblyLinked = -1.5;
			}
			else
			{
				Immediatev1 = 1;
				AssemblyLinked = 0;
			}
		}

		internal double SplitAfter(GroupBy measurer, TUIFont font)
		{
			if (AssemblyLinked != 0)
			{
				// Example: a font 12 units high gives 12/8 = 1.5 for subscript and 12/-1.5 = -8
				// for superscript. The measurer is called with a null realm.
				return measurer.TestCtor(UrlStatus.Loaded, font, null).Height / AssemblyLinked;
			}
			return 0;
		}
	}
	#endregion
}
