using System;

namespace FlexCel.Core
{
    /// <summary>
    /// A font with its character widths cached.
    /// </summary>
    public struct TCachedFontWidth
    {
        /// <summary>
        /// Cached width of the font.
        /// </summary>
        public double FontWidth;
        /// <summary>
        /// Cached scaled width of the font.
        /// </summary>
        public double FontWidthScaled;
        /// <summary>
        /// Cached width of the space character.
        /// </summary>
        public double SpaceWidth;
        /// <summary>
        /// Name of the font the widths are cached for.
        /// </summary>
        public string FontName;
        /// <summary>
        /// Size of the font the widths are cached for. This is measured in 20ths of a point.
        /// </summary>
        public int FontSize;
        /// <summary>
        /// Style of the font the widths are cached for.
        /// </summary>
        public TFlxFontStyles FontStyle;
        /// <summary>
        /// Screen scaling the widths are cached for.
        /// </summary>
        public int ScreenScaling;

        /// <summary>
        /// Creates a new TCachedFontWidth.
        /// </summary>
        public TCachedFontWidth(double aFontWidth, double aFontWidthScaled, double aSpaceWidth, TFlxFont Fx, int aScreenScaling)
        {
            this.FontWidth = aFontWidth;
            this.FontWidthScaled = aFontWidthScaled;
            this.SpaceWidth = aSpaceWidth;
            this.FontName = Fx.Name;
            // Stored in 20ths of a point as given, not converted to points, so it can be compared
            // directly against Size20.
            this.FontSize = Fx.Size20;
            this.FontStyle = Fx.Style;
            this.ScreenScaling = aScreenScaling;
        }

        internal bool IListAdd(TFlxFont Fx, int aScreenScaling)
        {
            // The name is compared ignoring case, but size, style and screen scaling must match
            // exactly, so the same font at another scaling needs its own record.
            return String.Equals(Fx.Name, FontName, StringComparison.OrdinalIgnoreCase)
                && Fx.Size20 == FontSize && Fx.Style == FontStyle && aScreenScaling == ScreenScaling;
        }
    }
}
