/*
 * Caches how a TExcelColor resolved against a palette. ColorCompare tells whether the cached ARGB
 * still holds for a given color and palette.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.Core
{
    internal struct TheConstructor
    {
		internal TExcelColor bdColor;

		internal int argb;
		internal TDrawingColor ResolvedColor;

		internal int themeNumber;
		internal int paletteVersion;

		/// <summary>
		/// Shifts themeNumber below 1 by 8, so 0 becomes 8 and -7 becomes 1. An index outside 1..56
		/// fails. The palette version, the color, the theme resolution and the palette ARGB must
		/// all still match.
		/// </summary>
		internal bool ColorCompare(TExcelColor color, IFlexCelPalette paletteProvider)
		{
			if (this.paletteVersion != paletteProvider.GetColorPaletteVersion() ) return false;
			int colorIndex = themeNumber < 1 ? themeNumber + 8 : themeNumber;
			if (colorIndex < 1 || colorIndex > 56) return false;

			if (this.bdColor != color) return false;

			TUIColor pColor = paletteProvider.GetColorPalette(colorIndex);
			if (color.ColorType == TColorType.Theme && paletteProvider.GetColorTheme(color.Theme) != this.ResolvedColor) return false;
			return pColor.ToArgb() == argb;
		}
    }
}
