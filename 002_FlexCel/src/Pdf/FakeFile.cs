/*
 * Bundles the settings for stroking or filling a shape into one object: color, round function,
 * hatch style and color, line width, dash style and pattern, line caps, joins and miter limit.
 */
using FlexCel.Core;

namespace FlexCel.Pdf;

internal class FakeFile
{
    internal readonly TUIColor Color;
    internal readonly RoundFunction Function;
    internal readonly TUIHatchStyle HatchStyle;
    internal readonly TUIColor HatchColor;
    internal readonly double Width;
    internal readonly TUIDashStyle DashStyle;
    internal readonly TLineCap LineCap;
    internal readonly TLineJoin LineJoin;
    internal readonly double MiterLimit;
    /// <summary>
    /// Unlike the other fields this one is not readonly, so the array reference can be replaced
    /// after construction.
    /// </summary>
    internal double[] DashPattern;

    internal FakeFile(TUIColor aColor,
        RoundFunction aFunction,
        TUIHatchStyle aHatchStyle,
        TUIColor aHatchColor,
        double aWidth,
        TUIDashStyle aDashStyle,
        TLineCap aLineCap,
        TLineJoin aLineJoin,
        double aMiterLimit,
        double[] aDashPattern)
    {
        Color = aColor;
        HatchStyle = aHatchStyle;
        HatchColor = aHatchColor;
        Width = aWidth;
        Function = aFunction;
        DashStyle = aDashStyle;
        LineCap = aLineCap;
        LineJoin = aLineJoin;
        MiterLimit = aMiterLimit;
        // The array is cloned, so later changes to the caller's array don't reach this object;
        // aDashPattern must not be null.
        DashPattern = (double[])aDashPattern.Clone();
    }
}
