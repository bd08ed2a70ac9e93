/*
 * Gives a palette with no colors and no theme, plus a check that a stored color still resolves the
 * same way in a given palette. ArgbFunction answers every lookup with an empty, None, -1, zero or
 * false value and is used through its one shared instance, CheckIdRequest. ContinueKind stores a
 * color with the palette version, index, theme result and ARGB value seen for it. AddFault returns
 * true only when the palette and color still match all of those.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace FlexCel.Core
{
    internal class ArgbFunction: IFlexCelPalette
    {
        private ArgbFunction()
        {
        }

        /// <summary>
        /// GetThemeNoClone returns this one shared theme, while GetTheme builds a new theme on
        /// every call.
        /// </summary>
        private static readonly TTheme EmptyTheme = new TTheme();

        public TThemeColor NearestColorTheme(TUIColor Color, out double Distance)
        {
            Distance = 0.0;
            return TThemeColor.None;
        }

        public int NearestColorIndex(TUIColor Color)
        {
            return -1;
        }

        public TDrawingColor GetColorTheme(TThemeColor ThemeColor)
        {
            return (TDrawingColor)TUIColor.Empty;
        }

        public TUIColor GetColorPalette(int Index)
        {
            return TUIColor.Empty;
        }

        public TTheme GetTheme()
        {
            return new TTheme();
        }

        public TTheme GetThemeNoClone()
        {
            return EmptyTheme;
        }

        public int ColorPaletteCount
        {
            get { return 0; }
        }

        public bool PaletteContainsColor(TExcelColor Color)
        {
            return false;
        }

        public int GetColorPaletteVersion()
        {
            return 0;
        }

        public static ArgbFunction CheckIdRequest = new ArgbFunction();
    }

    internal struct ContinueKind
    {
        internal TExcelColor IsRaisingEvent;
        internal int CheckpointBuf;
        internal TDrawingColor File3;
        internal int BannerStyle;
        internal int EnumeratorType;

        internal bool AddFault(TExcelColor Color, IFlexCelPalette Palette)
        {
            if (EnumeratorType != Palette.GetColorPaletteVersion()) return false; //ColorPalette has Changed

            // Example: BannerStyle 0 becomes 8 and -3 becomes 5, while 60 stays 60 and is then
            // rejected by the range check below.
            int Index = BannerStyle < 1 ? BannerStyle + 8 : BannerStyle;
            if (Index <= 0 || Index > 56) return false; //index has changed
            if (IsRaisingEvent != Color) return false;

            TUIColor CurIndex = Palette.GetColorPalette(Index);
            // Only theme colors have their theme resolution compared; other color types skip
            // straight to the ARGB comparison.
            if (Color.ColorType == TColorType.Theme && Palette.GetColorTheme(Color.Theme) != File3) return false;
            return CurIndex.ToArgb() == CheckpointBuf;
        }
    }
}
