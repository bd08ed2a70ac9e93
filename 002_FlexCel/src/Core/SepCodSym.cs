/*
 * Caches a resolved color and checks that it still matches a given color and palette by version,
 * stored color, theme color and ARGB.
 */
namespace FlexCel.Core
{
	struct SepCodSym
	{
		internal TExcelColor ProjectContent;
		internal int Scope;
		internal TDrawingColor InvertCase;
		internal int UsingAliases;
		internal int MergedMap;

		internal bool GetCacheList(TExcelColor nb, IFlexCelPalette pal)
		{
			if (this.MergedMap != pal.GetColorPaletteVersion()) return false;
			// Indexes below 1 gain 8, so 0 becomes 8; only 1 to 56 pass.
			int inb = (this.UsingAliases < 1) ? this.UsingAliases + 8 : this.UsingAliases;
			if (inb <= 0 || inb > 56) return false;

			if (this.ProjectContent != nb) return false;

			TUIColor nc = pal.GetColorPalette(inb);

			if (nb.ColorType == TColorType.Theme && pal.GetColorTheme(nb.Theme) != this.InvertCase) return false;
			return (nc.ToArgb() == this.Scope);
		}
	}
}
