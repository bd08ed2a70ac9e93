namespace FlexCel.Core
{
	public partial class TShapeLine
	{
		#region Line style
		/// <summary>
		/// Creates the outline of a shape with the given line.
		/// </summary>
		/// <param name="hasLine">Whether the shape has an outline.</param>
		/// <param name="lineStyle">How the line is drawn; null to take everything from the theme and the defaults.</param>
		public TShapeLine(bool hasLine, TLineStyle lineStyle)
			: this(hasLine)
		{
			LineStyle = lineStyle;
		}

		/// <summary>
		/// Creates the outline of a shape that refers to a line style of the theme.
		/// </summary>
		/// <param name="hasLine">Whether the shape has an outline.</param>
		/// <param name="lineStyle">How the line is drawn; what it leaves unset comes from the theme.</param>
		/// <param name="themeColor">Color the line style of the theme is drawn with, or null.</param>
		/// <param name="themeStyle">Line style of the theme used.</param>
		public TShapeLine(bool hasLine, TLineStyle lineStyle, TDrawingColor? themeColor, TFormattingType themeStyle)
			: this(hasLine, lineStyle)
		{
			ThemeColor = themeColor;
			ThemeStyle = themeStyle;
		}

		/// <summary>How the line is drawn, or null when nothing is set on the shape.</summary>
		public TLineStyle LineStyle { get; set; }

		/// <summary>Line style of the theme the shape refers to.</summary>
		public TFormattingType ThemeStyle { get; set; }

		/// <summary>Color the line style of the theme is drawn with, or null.</summary>
		public TDrawingColor? ThemeColor { get; set; }

		/// <summary>
		/// Fill of the line: no fill when the shape has no outline; else the fill of the line style, or a solid fill of
		/// the theme color when the line style leaves it unset. Null when neither is set.
		/// </summary>
		public TFillStyle GetLineFill(IFlexCelPalette xls)
		{
			if (!HasLine) return new TNoFill();
			if (LineStyle != null && LineStyle.Fill != null) return LineStyle.Fill;
			if (ThemeColor.HasValue) return new TSolidFill(ThemeColor.Value);
			return null;
		}

		/// <summary>Width of the line in EMUs, or defaultWidth when the line style does not set it.</summary>
		public int GetWidth(IFlexCelPalette xls, int defaultWidth)
		{
			if (LineStyle != null && LineStyle.Width.HasValue) return LineStyle.Width.Value;
			return defaultWidth;
		}

		/// <summary>Shape of the ends of the line; flat when not set.</summary>
		public TLineCap GetCap(IFlexCelPalette xls)
		{
			if (LineStyle != null && LineStyle.LineCap.HasValue) return LineStyle.LineCap.Value;
			return TLineCap.Flat;
		}

		/// <summary>Shape of the joins of the line; round when not set.</summary>
		public TLineJoin GetJoin(IFlexCelPalette xls)
		{
			if (LineStyle != null && LineStyle.Join.HasValue) return LineStyle.Join.Value;
			return TLineJoin.Round;
		}

		/// <summary>Dash pattern of the line; solid when not set.</summary>
		public TLineDashing GetDashing(IFlexCelPalette xls)
		{
			if (LineStyle != null && LineStyle.Dashing.HasValue) return LineStyle.Dashing.Value;
			return TLineDashing.Solid;
		}

		/// <summary>Arrow at the start of the line, or null when there is none.</summary>
		public TLineArrow? GetHeadArrow(IFlexCelPalette xls)
		{
			return LineStyle == null ? null : LineStyle.HeadArrow;
		}

		/// <summary>Arrow at the end of the line, or null when there is none.</summary>
		public TLineArrow? GetTailArrow(IFlexCelPalette xls)
		{
			return LineStyle == null ? null : LineStyle.TailArrow;
		}
		#endregion

		#region Chart style defaults
		/// <summary>
		/// The line of a chart element: the explicit line style, with what it leaves unset taken from the
		/// chart style's default for the element (formatting, theme color and tint, and the width in steps of
		/// 9525 EMU, that is 0.75 pt; a width of 0 means the style draws no line). Null when there is no
		/// explicit line and the style has none either, or when automatic lines are not allowed and there is no
		/// explicit line.
		/// </summary>
		/// <param name="xls">Workbook whose theme gives the colors.</param>
		/// <param name="styleDefault">Default line of the element under the chart style.</param>
		/// <param name="lineStyle">Explicit line style of the element, or null.</param>
		/// <param name="allowAutomatic">When false, no line is made from the defaults alone.</param>
		/// <param name="colorInherited">True when the color of the line comes from the style default.</param>
		internal static TLineStyle WrapException(ExcelFile xls, Reflection styleDefault, TLineStyle lineStyle, bool allowAutomatic, out bool colorInherited)
		{
			colorInherited = false;
			if (lineStyle == null && !allowAutomatic) return null;

			bool hasDefault = styleDefault.Polygon != TFormattingType.None && styleDefault.Polygon != TFormattingType.Automatic && styleDefault.Polygon != TFormattingType.Hidden;
			if (!hasDefault) return lineStyle;

			TFillStyle fill = lineStyle == null ? null : lineStyle.Fill;
			if (fill == null)
			{
				if (styleDefault.ClrNamespace == 0) fill = new TNoFill();
				else if (styleDefault.ReadAsString != TThemeColor.None)
				{
					fill = new TSolidFill(TDrawingColor.FromColor(TExcelColor.FromTheme(styleDefault.ReadAsString, styleDefault.SasKeySetting), xls));
					colorInherited = true;
				}
			}

			int? width = lineStyle == null ? null : lineStyle.Width;
			if (!width.HasValue && styleDefault.ClrNamespace > 0) width = styleDefault.ClrNamespace * 9525;

			if (lineStyle == null) return new TLineStyle(fill, width);
			return new TLineStyle(fill, width, lineStyle.PenAlignment, lineStyle.LineCap, lineStyle.CompoundLineType, lineStyle.Dashing, lineStyle.Join, lineStyle.MiterLim, lineStyle.HeadArrow, lineStyle.TailArrow);
		}
		#endregion
	}
}
