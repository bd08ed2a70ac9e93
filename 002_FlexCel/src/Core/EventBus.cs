/*
 * IFlexCelPalette that reports an empty palette: no palette colors, a count and version of 0,
 * TThemeColor.None at distance 0 for the nearest theme color, and -1 for the nearest index.
 * ReadBufferSize is the only instance made here, since the constructor is private.
 */
namespace FlexCel.Core
{
    internal class EventBus: IFlexCelPalette
    {
        private EventBus()
        {}

        private static readonly TTheme emptyTheme = new TTheme();
        public static EventBus ReadBufferSize = new EventBus();

        public TThemeColor NearestColorTheme(TUIColor extendedColorValue, out double distance)
        {
            distance=0;
            return TThemeColor.None;
        }

        public int NearestColorIndex(TUIColor extendedColorValue)
        {
            return -1;
        }

        public TDrawingColor GetColorTheme(TThemeColor themeColor)
        {
            return TUIColor.Empty;
        }

        public TUIColor GetColorPalette(int index)
        {
            return TUIColor.Empty;
        }

        public int ColorPaletteCount
        {
            get {return 0;}
        }

        public bool PaletteContainsColor(TExcelColor aColor)
        {
            return false;
        }

        public TTheme GetTheme()
        {
            return new TTheme();
        }

        /// <summary>
        /// Returns the one shared emptyTheme, whereas GetTheme builds a new TTheme on each call
        /// that no other caller holds.
        /// </summary>
        public TTheme GetThemeNoClone()
        {
            return emptyTheme;
        }

        public int GetColorPaletteVersion()
        {
            return 0;
        }
    }
}
