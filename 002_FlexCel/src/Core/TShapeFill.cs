using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The fill of a shape: whether it has one and which.
	/// </summary>
	public class TShapeFill : ICloneable
	{
		/// <summary>
		/// Creates the fill of a shape.
		/// </summary>
		public TShapeFill(bool hasFill, TFillStyle fillStyle)
		{
			HasFill = hasFill;
			FillStyle = fillStyle;
		}

		/// <summary>
		/// Creates the fill of a shape that refers to a fill style of the theme.
		/// </summary>
		/// <param name="fillStyle">The fill set on the shape, or null to take it from the theme.</param>
		/// <param name="hasFill">True when the shape is filled.</param>
		/// <param name="themeStyle">Fill style of the theme the shape refers to.</param>
		/// <param name="themeColor">Color the fill style of the theme is drawn with, or null.</param>
		/// <param name="useBackgroundStyles">True when the style refers to the background fill styles of the theme
		/// (a style reference index above 1000) instead of its fill styles.</param>
		public TShapeFill(TFillStyle fillStyle, bool hasFill, TFormattingType themeStyle, TDrawingColor? themeColor, bool useBackgroundStyles = false)
			: this(hasFill, fillStyle)
		{
			ThemeStyle = themeStyle;
			ThemeColor = themeColor;
			UseBackgroundStyles = useBackgroundStyles;
		}

		/// <summary>True when the shape is filled.</summary>
		public bool HasFill { get; set; }

		/// <summary>The fill, or null for the default one.</summary>
		public TFillStyle FillStyle { get; set; }

		/// <summary>Fill style of the theme the shape refers to.</summary>
		public TFormattingType ThemeStyle { get; set; }

		/// <summary>Color the fill style of the theme is drawn with, or null.</summary>
		public TDrawingColor? ThemeColor { get; set; }

		/// <summary>True when <see cref="ThemeStyle"/> indexes the background fill styles of the theme.</summary>
		public bool UseBackgroundStyles { get; set; }

		/// <summary>
		/// The fill used: none when the shape isn't filled, else <see cref="FillStyle"/>, or a solid fill of
		/// <see cref="ThemeColor"/> when the shape sets no fill of its own.
		/// </summary>
		public TFillStyle GetFill(IFlexCelPalette palette)
		{
			if (!HasFill) return new TNoFill();
			if (FillStyle == null && ThemeColor.HasValue) return new TSolidFill(ThemeColor.Value);
			return FillStyle;
		}

		/// <summary>
		/// Returns a copy of this fill.
		/// </summary>
		public TShapeFill Clone()
		{
			return new TShapeFill(FillStyle == null ? null : (TFillStyle)FillStyle.Clone(), HasFill, ThemeStyle, ThemeColor, UseBackgroundStyles);
		}

		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// The fill of a chart element: the explicit fill when there is one, else a solid fill of the chart
		/// style's default theme color and tint for the element. Null when there is no explicit fill and the
		/// style gives the element no fill (automatic: the caller picks, for example, the series color).
		/// </summary>
		/// <param name="xls">Workbook whose theme gives the colors.</param>
		/// <param name="styleDefault">Default fill of the element under the chart style.</param>
		/// <param name="fillStyle">Explicit fill of the element, or null.</param>
		/// <param name="colorInherited">True when the fill comes from the style default.</param>
		internal static TFillStyle TestPopLast(ExcelFile xls, Reflection styleDefault, TFillStyle fillStyle, out bool colorInherited)
		{
			colorInherited = false;
			if (fillStyle != null) return fillStyle;
			if (styleDefault.Polygon == TFormattingType.None || styleDefault.Polygon == TFormattingType.Automatic || styleDefault.Polygon == TFormattingType.Hidden) return null;
			if (styleDefault.ReadAsString == TThemeColor.None) return null;

			colorInherited = true;
			return new TSolidFill(TDrawingColor.FromColor(TExcelColor.FromTheme(styleDefault.ReadAsString, styleDefault.SasKeySetting), xls));
		}
	}
}
