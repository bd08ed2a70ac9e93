/*
 * Holds one set of drawing settings for PDF output: foreground and background colors, fill, hatch
 * style, line width, dash style and pattern, line cap, line join and miter limit. Every value is
 * fixed in the constructor.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class TGraphicState
    {
        internal readonly TUIColor ForeColor;
        internal readonly ScopeFixture Fill;
        internal readonly TUIHatchStyle HatchStyle;
        internal readonly TUIColor BackColor;
        internal readonly double Width;
        internal readonly TUIDashStyle DashStyle;
        internal readonly TLineCap LineCap;
        internal readonly TLineJoin LineJoin;
        internal readonly double MiterLimit;
        internal double[] DashPattern;

        internal TGraphicState(TUIColor aForeColor, ScopeFixture aFill, TUIHatchStyle aHatchStyle, TUIColor aBackColor, double aWidth,
            TUIDashStyle aDashStyle, TLineCap aLineCap, TLineJoin aLineJoin, double aMiterLimit, double[] aDashPattern)
        {
            ForeColor = aForeColor;
            HatchStyle = aHatchStyle;
            BackColor = aBackColor;
            Width = aWidth;
            Fill = aFill;
            DashStyle = aDashStyle;
            LineCap = aLineCap;
            LineJoin = aLineJoin;
            MiterLimit = aMiterLimit;
            // The pattern is cloned so that later changes to the caller's array do not alter this
            // state. A null aDashPattern throws here.
            DashPattern = (double[])aDashPattern.Clone();
        }
    }
}
