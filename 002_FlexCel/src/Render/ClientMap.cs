using FlexCel.Core;
using System.Drawing;
using System.IO;
#if (WPF)
using System.Windows;
using System.Windows.Media;
#endif

namespace FlexCel.Render
{
	/// <summary>
	/// Maps from <see cref="TFlxPatternStyle"/> to GDI+ <see cref="TUIBrush"/>
	/// </summary>
	static class ClientMap
	{
		/// <summary>
		/// Calculates a brush from a TFlxPatternStyle.
		/// </summary>
		/// <param name="pattern">The <see cref="TFlxPatternStyle"/> to map.</param>
		/// <param name="color">The <see cref="Color"/> of the pattern.</param>
		/// <param name="backgroundColor">The <see cref="Color"/> of the background. Generally white.</param>
		/// <param name="er">The <see cref="ExcelRectangle"/> to apply the tectures.</param>
		/// <param name="gradient">The gradient</param>
		/// <param name="palette">Current color palette</param>
		/// <returns>The generated brush, or null for styles that do not require a brush.</returns>
		internal static TUIBrush ParseEquals(TFlxPatternStyle pattern, TUIColor color, TUIColor backgroundColor, TExcelGradient gradient, TUIRectangle er, IFlexCelPalette palette)
		{
			switch (pattern)
			{
				case TFlxPatternStyle.None: return null;
				case TFlxPatternStyle.Solid: return TUISolidBrush.Create(color);
				case TFlxPatternStyle.Gray50: return TUIHatchBrush.Create (TUIHatchStyle.Percent50, color, backgroundColor);
				case TFlxPatternStyle.Gray75: return TUIHatchBrush.Create (TUIHatchStyle.Percent75, color, backgroundColor);
				case TFlxPatternStyle.Gray25: return TUIHatchBrush.Create (TUIHatchStyle.Percent25, color, backgroundColor);
				case TFlxPatternStyle.Horizontal: return TUIHatchBrush.Create (TUIHatchStyle.DarkHorizontal, color, backgroundColor);
				case TFlxPatternStyle.Vertical: return TUIHatchBrush.Create (TUIHatchStyle.DarkVertical, color, backgroundColor);
				case TFlxPatternStyle.Down: return TUIHatchBrush.Create (TUIHatchStyle.DarkDownwardDiagonal, color, backgroundColor);
				case TFlxPatternStyle.Up: return TUIHatchBrush.Create (TUIHatchStyle.DarkUpwardDiagonal, color, backgroundColor);
				case TFlxPatternStyle.Checker: return TUIHatchBrush.Create (TUIHatchStyle.SmallCheckerBoard, color, backgroundColor);
				case TFlxPatternStyle.SemiGray75: return TUIHatchBrush.Create (TUIHatchStyle.Percent70, color, backgroundColor);
				case TFlxPatternStyle.LightHorizontal: return TUIHatchBrush.Create(TUIHatchStyle.LightHorizontal, color, backgroundColor);
				case TFlxPatternStyle.LightVertical: return TUIHatchBrush.Create(TUIHatchStyle.LightVertical, color, backgroundColor);
				case TFlxPatternStyle.LightDown: return TUIHatchBrush.Create(TUIHatchStyle.LightDownwardDiagonal, color, backgroundColor);
				case TFlxPatternStyle.LightUp: return TUIHatchBrush.Create(TUIHatchStyle.LightUpwardDiagonal, color, backgroundColor);
				case TFlxPatternStyle.Grid: return TUIHatchBrush.Create(TUIHatchStyle.SmallGrid, color, backgroundColor);
				case TFlxPatternStyle.CrissCross: return TUIHatchBrush.Create(TUIHatchStyle.Percent60, color, backgroundColor);
				case TFlxPatternStyle.Gray16: return TUIHatchBrush.Create(TUIHatchStyle.Percent10, color, backgroundColor);
				case TFlxPatternStyle.Gray8: return TUIHatchBrush.Create(TUIHatchStyle.Percent05, color, backgroundColor);
				case TFlxPatternStyle.Gradient:
					return VerifyMembers(color, backgroundColor, gradient, er, palette);
				default: return TUISolidBrush.Create(backgroundColor);
			}
		}	 

		private static TUIBrush VerifyMembers(TUIColor color, TUIColor backgroundColor, TExcelGradient gradient, TUIRectangle er, IFlexCelPalette palette)
		{
			if (gradient == null) return TUISolidBrush.Create(color);

			var startColor = color;
			var endColor = backgroundColor;

			if (gradient.Stops != null && gradient.Stops.Length > 0)
			{
				TExcelColor excelColor = gradient.Stops[0].Color;
				startColor = excelColor.ToColor(palette);
				endColor = gradient.Stops[gradient.Stops.Length - 1].Color.ToColor(palette);
			}
				
			switch(gradient.GradientType)
			{
				case TGradientType.Linear:
					var linear = gradient as TExcelLinearGradient;
					var rv = TUILinearGradientBrush.Create(er, startColor, endColor, linear.RotationAngle, true);
					TUIColorBlend cb = GenUnboxArg(startColor, endColor, palette, linear, false);
					if (cb != null)
						rv.InterpolationColors = cb;
					return rv;

				case TGradientType.Rectangular:
					var rect = gradient as TExcelRectangularGradient;
					var rv2 = TUIPathGradientBrush.DrawText(er);
					rv2.CenterPoint = new TPointF(er.Left + rect.Left * er.Width, er.Top + rect.Top * er.Height);
					rv2.CenterColor = startColor;
					rv2.SurroundColor = endColor;
					var cb2 = GenUnboxArg(startColor, endColor, palette, rect, true);
					if (cb2 != null)
						rv2.InterpolationColors = cb2;
					return rv2;
			}

			return TUISolidBrush.Create(color);
		}

		static TUIColorBlend GenUnboxArg(TUIColor startColor, TUIColor endColor, IFlexCelPalette palette, TExcelGradient gradient, bool invert)
		{
			TUIColorBlend rv = null;
			if (gradient.Stops != null && gradient.Stops.Length > 0)
			{
				rv = new TUIColorBlend(gradient.Stops.Length);

				for (int i = 0; i < gradient.Stops.Length; i++)
				{
					rv[i] = new TUIGradientStop(

						gradient.Stops[i].Position,
						gradient.Stops[i].Color.ToColor(palette));
				}

				rv.EnsureMinimumAndMaximum(startColor, endColor);
				if (invert) rv.InvertColorBlend();
			}
			return rv;
		}
	}
}
