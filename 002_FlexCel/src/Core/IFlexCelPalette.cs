namespace FlexCel.Core
{
	/// <summary>
	/// Colors of a workbook: its palette and its theme. Colors given by index or theme are turned into real
	/// colors through it.
	/// </summary>
	public interface IFlexCelPalette
	{
		/// <summary>
		/// The theme color closest to a color; distance gets how far it is.
		/// </summary>
		TThemeColor NearestColorTheme(TUIColor color, out double distance);

		/// <summary>
		/// Index (1-based) of the palette color closest to a color.
		/// </summary>
		int NearestColorIndex(TUIColor color);

		/// <summary>
		/// A color of the theme.
		/// </summary>
		TDrawingColor GetColorTheme(TThemeColor themeColor);

		/// <summary>
		/// A color of the palette (1-based).
		/// </summary>
		TUIColor GetColorPalette(int index);

		/// <summary>
		/// Number of colors in the palette.
		/// </summary>
		int ColorPaletteCount { get; }

		/// <summary>
		/// True if the color is exactly one of the palette.
		/// </summary>
		bool PaletteContainsColor(TExcelColor color);

		/// <summary>
		/// A copy of the theme.
		/// </summary>
		TTheme GetTheme();

		/// <summary>
		/// The theme itself, not a copy: it must not be changed.
		/// </summary>
		TTheme GetThemeNoClone();

		/// <summary>
		/// A number that changes each time the palette or the theme changes.
		/// </summary>
		int GetColorPaletteVersion();
	}
}
