/*
 * Keeps a remembered palette lookup and checks whether it still matches, by comparing the palette
 * version, the color, any theme color and the palette ARGB value.
 */
using System;


namespace FlexCel.Core
{
	internal struct ReadWrite
    {
        internal int ChildNode;
        internal int OriginalMethod;
		internal TDrawingColor PluginType;
		internal TExcelColor PublicKeyWrite;
		internal int BottomFlag;

		internal bool PathIsRoot(TExcelColor Color, IFlexCelPalette Palette)
		{
			if (ChildNode != Palette.GetColorPaletteVersion()) return false;	//Version changed
			// Indexes below 1 are shifted by 8, so 0 becomes 8 and -7 becomes 1. The result must
			// then lie in 1..56.
			int ColorIndex = OriginalMethod < 1 ? OriginalMethod + 8 : OriginalMethod;
			if (ColorIndex <= 0 || ColorIndex > 56) return false;
			if (PublicKeyWrite != Color) return false;

			TUIColor PaletteColor = Palette.GetColorPalette(ColorIndex);
			if (Color.ColorType == TColorType.Theme)
			{
				if (Palette.GetColorTheme(Color.Theme) != PluginType) return false;
			}

			return PaletteColor.ToArgb() == BottomFlag;
		}
	}

}
