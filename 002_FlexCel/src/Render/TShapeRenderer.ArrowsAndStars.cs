/*
 * Draws arrow, chevron, star and burst shapes onto Canvas as filled, outlined polygons, and
 * returns the rectangle each shape offers for its text. BundleUrl and BuildAssembly write the
 * seven vertices of one horizontal or vertical arrow into a caller's array at a start index and a
 * stride of +1 or -1, so double and four-way arrows are made by chaining calls whose end vertices
 * land on the same index. Each instance method reads adjust values from
 * ShapeProperties.ShapeOptions, where 21600 spans the full width or height of Coords. It builds
 * the vertices, passes some of them through OnViewCreate, and draws with the brush from
 * IsConvertible and the pen from Unmap2. Finally it derives the text rectangle, which some methods
 * pass through SelectCalendar.
 */
using System;
using FlexCel.Core;

#nullable disable
namespace FlexCel.Render;
internal partial class TShapeRenderer : TBaseObjectRenderer
{
    /// <summary>
    /// Writes seven vertices of a horizontal arrow into points, at startPos and stepping by
    /// coordMult: the back of the shaft top, the shaft top at the head base, the head top, the tip
    /// at mid-height, the head bottom, the shaft bottom at the head base, and the shaft bottom
    /// back. x is the head base's distance from the back edge, and y is the shaft's inset from the
    /// top and bottom.
    /// </summary>
    internal static void BundleUrl(ref TPointF[] points, int startPos, int coordMult, TUIRectangle r, double x, double y, bool flip)
    {
        double x1 = flip ? r.Right : r.Left;
        double x2 = flip ? r.Left : r.Right;
        double y1 = r.Top;
        double yn = r.Bottom;
        // When flipped, the back edge is r.Right and the tip is r.Left, so x is negated to measure
        // leftward from the back edge.
        if (flip) x = -x;

        // A caller walking backwards can start at points.Length, so the first vertex is skipped.
        // That vertex matches the first vertex of the arrow already stored from index 0, which
        // closes the polygon.
        if (startPos < points.Length)
            points[startPos] = new TPointF(x1, y1 + y);

        points[startPos + coordMult] = new TPointF(x1 + x, y1 + y);
        points[startPos + 2 * coordMult] = new TPointF(x1 + x, y1);
        points[startPos + 3 * coordMult] = new TPointF(x2, y1 + r.Height / 2);
        points[startPos + 4 * coordMult] = new TPointF(x1 + x, yn);
        points[startPos + 5 * coordMult] = new TPointF(x1 + x, yn - y);
        points[startPos + 6 * coordMult] = new TPointF(x1, yn - y);

    }

    /// <summary>
    /// The adjust2Value option sets the shaft inset from each side, and adjustValue sets where the
    /// head meets the shaft. Example with a 216×216 box and method false: adjust=54 and
    /// adjust2=162, so the head is 54 high. The text emInflate is 54*54/108=27, and the text
    /// rectangle is (Left+54, Top, 108, 189).
    /// </summary>
    internal TUIRectangle ToValue(bool method)
    {
        long defAdjustValue = method ? 5400 : 16200;
        double adjust = (double)ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) *
            Coords.Width / 21600;
        double adjust2 = (double)ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defAdjustValue) *
            Coords.Height / 21600;
        double yOffset = 0;
        if (method)
        {
            yOffset = 1;
            // When the arrow points up, the head depth is measured from the top, so adjust2 is
            // turned into the shaft length. yOffset then moves the text rectangle below the head.
            adjust2 = Coords.Height - adjust2;
        }

        TPointF[] points = new TPointF[7];
        // The arrow points up when method or FlipV is set, but not both.
        BuildAssembly(ref points, 0, 1, Coords, adjust, adjust2, method ^ ShapeProperties.FlipV);

        // The brush and pen are disposed once the polygon is drawn.
        using (TUIBrush? b = IsConvertible())
        using (TUIPen? p = Unmap2())
            Canvas.DrawAndFillPolygon(p, b, points, Clipping);

        double emInflate = 0;
        double xTextInflate = Coords.Height - adjust2;
        // emInflate lets the text run into the head by the width the head gains over the shaft. It
        // uses the ratio of shaft inset to half the width, and it stays 0 for a zero-width box.
        if (Coords.Width > 0) emInflate = adjust * xTextInflate / (Coords.Width / 2);

        TUIRectangle r = new TUIRectangle(Coords.Left + adjust, Coords.Top + yOffset * (xTextInflate - emInflate),
            Coords.Width - adjust * 2, adjust2 + emInflate);
        SelectCalendar(ref r, Coords, ShapeProperties);
        return r;
    }

    /// <summary>
    /// The vertical counterpart of BundleUrl. It writes seven vertices with the shaft inset x from
    /// each side, and y as the shaft's length from the back edge, which is y1. The tip sits at the
    /// horizontal centre of the far edge yn. The vertices run from the left shaft top, round the
    /// head, to the right shaft top.
    /// </summary>
    internal static void BuildAssembly(ref TPointF[] points, int startPos, int coordMult, TUIRectangle r, double x, double y, bool flip)
    {
        double x1 = r.Left;
        double x2 = r.Right;
        double y1 = flip ? r.Bottom : r.Top;
        double yn = flip ? r.Top : r.Bottom;
        if (flip) y = -y;

        // This skip works the same way as in BundleUrl. A call with startPos equal to the array
        // length omits the vertex that is shared with the start of the polygon.
        if (startPos < points.Length)
            points[startPos] = new TPointF(x1 + x, y1);

        points[startPos + coordMult] = new TPointF(x1 + x, y1 + y);
        points[startPos + 2 * coordMult] = new TPointF(x1, y1 + y);
        points[startPos + 3 * coordMult] = new TPointF(x1 + r.Width / 2, yn);
        points[startPos + 4 * coordMult] = new TPointF(x2, y1 + y);
        points[startPos + 5 * coordMult] = new TPointF(x2 - x, y1 + y);
        points[startPos + 6 * coordMult] = new TPointF(x2 - x, y1);
    }

    /// <summary>
    /// Draws a left-right double arrow as two BundleUrl arrows that share their back edge at the
    /// horizontal centre. x becomes the shaft length inside each half, and yOfs keeps the head
    /// depth.
    /// </summary>
    internal TUIRectangle TryGetUser()
    {
        long defValue = 5400;
        double x = (double)ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defValue) *
            Coords.Width / 21600;
        double y = (double)ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) *
             Coords.Height / 21600;

        double yOfs = x;
        // Example with a width of 216 and the default of 5400: the head depth is 54, and the shaft
        // length from the centre is 108-54=54.
        x = Coords.Width / 2 - x;

        TPointF[] points = new TPointF[12];
        TUIRectangle r = new TUIRectangle(Coords.X + Coords.Width / 2, Coords.Y, Coords.Width / 2, Coords.Height);
        BundleUrl(ref points, 0, 1, r, x, y, false);

        r.X = Coords.X;
        // Walking back from index 12 skips the shared first vertex. The flipped arrow's last
        // vertex, which is (centre, Bottom-y), lands on index 6 with the same value the right
        // arrow stored there, so the 12 vertices form one closed outline.
        BundleUrl(ref points, 12, -1, r, x, y, true);

        using (TUIBrush? b = IsConvertible())
        using (TUIPen? p = Unmap2())
            Canvas.DrawAndFillPolygon(p, b, points, Clipping);

        double emInflate = 0;
        // For 216×216 with defaults, emInflate=54*54/108=27, which gives the text rectangle
        // (Left+27, Top+54, 162, 108).
        if (Coords.Height > 0) emInflate = y * yOfs / (Coords.Height / 2);

        return new TUIRectangle(Coords.Left + (yOfs - emInflate), Coords.Top + y,
            2 * x + 2 * emInflate, Coords.Height - y * 2);
    }

    /// <summary>
    /// Draws an up-down double arrow as two BuildAssembly arrows that share their back edge at the
    /// vertical centre, the mirror of TryGetUser. y becomes the shaft length inside each half, and
    /// xOfs keeps the head depth.
    /// </summary>
    internal TUIRectangle ReplaceMode1()
    {
        long defValue = 5400;
        double x = (double)ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defValue) *
            Coords.Width / 21600;
        double y = (double)ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) *
            Coords.Height / 21600;

        double xOfs = y;
        y = Coords.Height / 2 - y;

        TPointF[] points = new TPointF[12];

        TUIRectangle r = new TUIRectangle(Coords.X, Coords.Y + Coords.Height / 2, Coords.Width, Coords.Height / 2);
        BuildAssembly(ref points, 0, 1, r, x, y, false);

        r.Y = Coords.Y;
        // The upper half is drawn pointing up and written backwards from index 12. It meets the
        // lower arrow at index 6 and skips the duplicate start vertex.
        BuildAssembly(ref points, 12, -1, r, x, y, true);

        using (TUIBrush? b = IsConvertible())
        using (TUIPen? p = Unmap2())
            Canvas.DrawAndFillPolygon(p, b, points, Clipping);

        double emInflate = 0;
        if (Coords.Width > 0) emInflate = x * xOfs / (Coords.Width / 2);

        return new TUIRectangle(Coords.Left + x, Coords.Top + (xOfs - emInflate),
            Coords.Width - x * 2, 2 * y + 2 * emInflate);
    }

    /// <summary>
    /// Draws a four-way arrow. The adjust value scales the head's half-width (adjX1, adjY1), the
    /// adjust2 value scales the shaft's half-width (adjX2, adjY2), and the adjust3 value scales the
    /// head depth (adjX3, adjY3). Example on 216×216 with defaults: these are 64.8, 86.4 and 43.2.
    /// </summary>
    internal TUIRectangle ConnectSslTo()
    {
        long adj = ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, 6480);
        double adjX1 = (double)adj * Coords.Width / 21600;
        double adjY1 = (double)adj * Coords.Height / 21600;

        adj = ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 8640);
        double adjX2 = (double)adj * Coords.Width / 21600;
        double adjY2 = (double)adj * Coords.Height / 21600;

        adj = ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjust3Value, 4320);
        double adjY3 = (double)adj * Coords.Height / 21600;
        double adjX3 = (double)adj * Coords.Width / 21600;

        double xn2 = Coords.Width - 2 * adjX2;
        double yn2 = Coords.Height - 2 * adjY2;

        // x2n3 - yn2/2 simplifies to adjY2 - adjY3, which is the shaft length from the central
        // square to each head base.
        double x2n3 = Coords.Height / 2 - adjY3;
        double y2n3 = Coords.Width / 2 - adjX3;

        TPointF[] points = new TPointF[24];
        TUIRectangle r = TUIRectangle.FromLTRB(Coords.X + adjX1, Coords.Y, Coords.Right - adjX1,
            (Coords.Top + Coords.Bottom - yn2) / 2);
        // The up arrow fills indices 0..6. Its rectangle runs from Top to Top+adjY2 and lies
        // between the head's sides. Its shaft edges land at Left+adjX2 and Right-adjX2.
        BuildAssembly(ref points, 0, 1, r, adjX2 - adjX1, x2n3 - yn2 / 2, true);

        TUIRectangle r1 = TUIRectangle.FromLTRB((Coords.Left + Coords.Right + xn2) / 2, Coords.Y + adjY1,
            Coords.Right, Coords.Bottom - adjY1);
        // The right arrow fills indices 6..12 and overwrites index 6 with its own first vertex.
        // Its rectangle starts at Right-adjX2.
        BundleUrl(ref points, 6, 1, r1, y2n3 - xn2 / 2, adjY2 - adjY1, false);

        // The same rectangle is moved down by Height-adjY2 for the down arrow. That arrow is
        // written in reverse from index 18 to 12, so it ends on the right arrow's last index.
        r.Y += (Coords.Height + yn2) / 2;
        BuildAssembly(ref points, 18, -1, r, adjX2 - adjX1, x2n3 - yn2 / 2, false);

        r1.X -= (Coords.Width + xn2) / 2;
        // The left arrow's rectangle starts at Left. Walking back from 24 skips its first vertex
        // and fills indices 23..18.
        BundleUrl(ref points, 24, -1, r1, y2n3 - xn2 / 2, adjY2 - adjY1, true);

        using (TUIBrush? b = IsConvertible())
        using (TUIPen? p = Unmap2())
            Canvas.DrawAndFillPolygon(p, b, points, Clipping);

        double emInflate = 0;
        if (Coords.Height > 0) emInflate = (adjX1 - adjX1) * adjX3 / (Coords.Height / 2);

        return new TUIRectangle(Coords.Left + (adjX3 - emInflate), Coords.Top + adjY2,
            2 * y2n3 + 2 * emInflate, Coords.Height - adjY2 * 2);
    }

    /// <summary>
    /// Draws a right arrow with a notch cut into its back, using 8 vertices. Index 7 is the notch
    /// point, which joins index 6 back to index 0.
    /// </summary>
    internal TUIRectangle WriteUserEvent()
    {
        long defAdjustValue = 16200;
        double adjust = (double)ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defAdjustValue) *
            Coords.Width / 21600;
        double adjust2 = (double)ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) *
            Coords.Height / 21600;

        TPointF[] points = new TPointF[8];
        BundleUrl(ref points, 0, 1, Coords, adjust, adjust2, ShapeProperties.FlipH);

        double y = Coords.Width - adjust;
        double x2 = ShapeProperties.FlipH ? Coords.Right : Coords.Left;
        // The notch depth makes the notch follow the head's slope. Example on 216×216 with
        // defaults: adjust=162 and adjust2=54, so ny=(216-108)*54/216=27. A zero height gives no
        // notch.
        double ny = (Coords.Height - 2 * adjust2) * y;
        if (Coords.Height > 0) ny /= Coords.Height;
        else ny = 0;

        double flippedNy = ShapeProperties.FlipH ? -ny : ny;

        // The notch point sits on the back edge at mid-height, moved inward by ny. Under FlipH the
        // back edge is Coords.Right, so the offset is negated.
        points[7] = new TPointF(x2 + flippedNy, (Coords.Top + Coords.Bottom) / 2);

        using (TUIBrush? b = IsConvertible())
        using (TUIPen? p = Unmap2())
            Canvas.DrawAndFillPolygon(p, b, points, Clipping);

        double emInflate = 0;
        if (Coords.Height > 0) emInflate = adjust2 * y / (Coords.Height / 2);

        // With the example above, emInflate=27, which gives the text rectangle (Left+27, Top+54,
        // 162, 108).
        TUIRectangle r = new TUIRectangle(Coords.Left + ny, Coords.Top + adjust2,
            adjust + emInflate - ny, Coords.Height - adjust2 * 2);
        SelectCalendar(ref r, Coords, ShapeProperties);
        return r;
    }

    /// <summary>
    /// Draws a right arrow that starts 5/32 of the width in from the left, plus two filled and
    /// outlined bars in the gap before it.
    /// </summary>
    internal TUIRectangle TypeToString()
    {
        long defAdjustValue = 16200;
        double adjust = (double)ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defAdjustValue) *
             Coords.Width / 21600;
        double adjust2 = (double)ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjust2Value, 5400) *
             Coords.Height / 21600;

        TPointF[] points = new TPointF[7];

        double aoff = Coords.Width * 5 / 32d;
        TUIRectangle r = new TUIRectangle(Coords.Left + aoff, Coords.Top, Coords.Width - aoff, Coords.Height);
        // Passing adjust - aoff keeps the head base at Coords.Left+adjust even though the arrow's
        // rectangle starts at aoff.
        BundleUrl(ref points, 0, 1, r, adjust - aoff, adjust2, false);

        // The first bar is W/32 wide at the left edge. The second bar is W/16 wide and starts at
        // W/16, and both bars span the shaft's height.
        TUIRectangle r1 = new(Coords.Left, Coords.Top + adjust2, Coords.Width / 32d, Coords.Height - 2 * adjust2);
        TUIRectangle r2 = new(Coords.Left + Coords.Width / 16, Coords.Top + adjust2, Coords.Width / 16, Coords.Height - 2 * adjust2);

        OnViewCreate(ref points, Coords, ShapeProperties);
        SelectCalendar(ref r1, Coords, ShapeProperties);
        SelectCalendar(ref r2, Coords, ShapeProperties);

        using (TUIBrush? b = IsConvertible())
        using (TUIPen? p = Unmap2())
        {
            // The polygon is drawn before the bars, and the same brush and pen are used for all
            // three.
            Canvas.DrawAndFillPolygon(p, b, points, Clipping);
            Canvas.FillRectangle(b, r1);
            Canvas.DrawRectangle(p, r1.Left, r1.Top, r1.Width, r1.Height);

            Canvas.FillRectangle(b, r2);
            Canvas.DrawRectangle(p, r2.Left, r2.Top, r2.Width, r2.Height);
        }

        double emInflate = 0;
        if (Coords.Height > 0)
        {
            double xInflate = Coords.Width - adjust;
            emInflate = adjust2 * xInflate / (Coords.Height / 2);
        }

        TUIRectangle r3 = new TUIRectangle(Coords.Left + aoff, Coords.Top + adjust2,
             adjust + emInflate - aoff, Coords.Height - adjust2 * 2);
        SelectCalendar(ref r3, Coords, ShapeProperties);
        return r3;
    }

    /// <summary>
    /// Draws a pentagon: a rectangle with a pointed right end, where x is the distance from the
    /// left edge to the point's base.
    /// </summary>
    internal TUIRectangle AssertMap()
    {
        long defValue = 16200;
        double x = (double)ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defValue) *
            Coords.Width / 21600;

        TPointF[] points = new TPointF[5];
        points[0] = new TPointF(Coords.Left, Coords.Top);
        points[1] = new TPointF(Coords.Left + x, Coords.Top);
        points[2] = new TPointF(Coords.Right, Coords.Top + Coords.Height / 2); /* Right */
        points[3] = new TPointF(Coords.Left + x, Coords.Bottom);
        points[4] = new TPointF(Coords.Left, Coords.Bottom);

        OnViewCreate(ref points, Coords, ShapeProperties);

        using (TUIBrush? b = IsConvertible())
        using (TUIPen? p = Unmap2())
            Canvas.DrawAndFillPolygon(p, b, points, Clipping);

        // The text rectangle extends half the point's length past its base. Example: width 216
        // with the default gives x=162, adjInflate=54, and a text width of 189.
        double adjInflate = Coords.Width - x;
        TUIRectangle r = new TUIRectangle(Coords.Left, Coords.Top, Coords.Width - adjInflate / 2, Coords.Height);
        SelectCalendar(ref r, Coords, ShapeProperties);
        return r;
    }

    /// <summary>
    /// Like AssertMap, but the sixth vertex cuts a notch into the left side. The notch is as deep
    /// as the point is long, which makes a chevron.
    /// </summary>
    internal TUIRectangle CreateLogger()
    {
        long defAdjustValue = 16200;
        double adjust = (double)ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, defAdjustValue) *
            Coords.Width / 21600;

        TPointF[] points = new TPointF[6];
        points[0] = new TPointF(Coords.Left, Coords.Top);
        points[1] = new TPointF(Coords.Left + adjust, Coords.Top);
        points[2] = new TPointF(Coords.Right, Coords.Top + Coords.Height / 2); /* Right */
        points[3] = new TPointF(Coords.Left + adjust, Coords.Bottom);
        points[4] = new TPointF(Coords.Left, Coords.Bottom);
        points[5] = new TPointF(Coords.Right - adjust, Coords.Top + Coords.Height / 2); /* Left */

        OnViewCreate(ref points, Coords, ShapeProperties);

        using (TUIBrush? b = IsConvertible())
        using (TUIPen? p = Unmap2())
            Canvas.DrawAndFillPolygon(p, b, points, Clipping);

        double adjInflate = Coords.Width - adjust;
        TUIRectangle r = new TUIRectangle(Coords.Left, Coords.Top, Coords.Width - adjInflate / 2, Coords.Height);
        SelectCalendar(ref r, Coords, ShapeProperties);
        return r;
    }

    /// <summary>
    /// Draws a star with ringsCount*4 points, so the polygon has ringsCount*8 vertices. adjustIndex
    /// is used only as the default adjust value.
    /// </summary>
    internal TUIRectangle ParseName(int ringsCount, int adjustIndex)
    {
        int count = ringsCount * 8;

        // adjust is a fraction of the size. The inner vertices lie at (0.5 - adjust) of the width
        // and height from the centre, so a value above 10800 puts them on the opposite side.
        double adjust = (double)ShapeProperties.ShapeOptions.AsSignedLong(TShapeOption.adjustValue, adjustIndex) / 21600;

        double cx = Coords.Left + Coords.Width / 2;
        double cy = Coords.Top + Coords.Height / 2;
        double dx = Coords.Width / 2;
        double dy = Coords.Height / 2;
        double smallDx = (0.5 - adjust) * Coords.Width;
        double smallDy = (0.5 - adjust) * Coords.Height;

        TPointF[] points = new TPointF[count];
        for (int i = 0; i < ringsCount * 4; i++)
        {
            // Outer vertices are spaced π/(2*ringsCount) apart, starting at angle 0 on the right,
            // and each inner vertex is offset by half that step. For example, ringsCount 2 gives
            // 45° steps and a 22.5° offset.
            double phi = Math.PI / 2 / ringsCount * i;
            points[i * 2] = new TPointF(cx + dx * Math.Cos(phi), cy + dy * Math.Sin(phi));
            phi += Math.PI / 4 / ringsCount;
            points[i * 2 + 1] = new TPointF(cx + smallDx * Math.Cos(phi), cy + smallDy * Math.Sin(phi));
        }

        using (TUIBrush? b = IsConvertible())
        using (TUIPen? p = Unmap2())
            Canvas.DrawAndFillPolygon(p, b, points, Clipping);

        // Each side of the text box is inset by 1/6 + 2/3 of adjust. With 5400, adjust is 0.25, so
        // the inset is 1/3 and the text box is the middle third.
        double emInflate = 1.0 / 6 + 2 * adjust / 3;
        return new TUIRectangle(Coords.X + Coords.Width * emInflate, Coords.Y + Coords.Height * emInflate,
            Coords.Width * (1 - 2 * emInflate), Coords.Height * (1 - 2 * emInflate));
    }

    /// <summary>
    /// Draws a five-point star from fixed fractions of the box, with 10 vertices that alternate
    /// between point tips and inner corners, starting at the top centre.
    /// </summary>
    internal TUIRectangle PartialReset()
    {
        TPointF[] points = new TPointF[10];
        double dx = Coords.Width;
        double dy = Coords.Height;
        double cx = Coords.Left + dx / 2;

        points[0] = new TPointF(cx, Coords.Top);
        points[1] = new TPointF(Coords.Right - dx * 5 / 13, Coords.Top + dy * 3 / 8);
        points[2] = new TPointF(Coords.Right, Coords.Top + dy * 3 / 8);
        points[3] = new TPointF(Coords.Left + dx * 9 / 13, Coords.Top + dy * 5 / 8);
        points[4] = new TPointF(Coords.Left + dx * 25 / 31, Coords.Bottom);
        points[5] = new TPointF(cx, Coords.Top + dy * 14 / 17);
        points[6] = new TPointF(Coords.Left + dx * 6 / 31, Coords.Bottom);
        points[7] = new TPointF(Coords.Left + dx * 4 / 13, Coords.Top + dy * 5 / 8);
        points[8] = new TPointF(Coords.Left, Coords.Top + dy * 3 / 8);
        points[9] = new TPointF(Coords.Left + dx * 5 / 13, Coords.Top + dy * 3 / 8);

        OnViewCreate(ref points, Coords, ShapeProperties);

        using (TUIBrush? b = IsConvertible())
        using (TUIPen? p = Unmap2())
            Canvas.DrawAndFillPolygon(p, b, points, Clipping);

        // The text box is inset 4/13 on each side horizontally, starts 3/8 down, and is 0.4 of the
        // height tall.
        double emInflate = 4.0 / 13;
        double emInflate1 = 3.0 / 8;
        return new TUIRectangle(Coords.X + Coords.Width * emInflate, Coords.Y + Coords.Height * emInflate1,
            Coords.Width * (1 - 2 * emInflate), Coords.Height * 0.4);
    }

    /// <summary>
    /// Draws a 24-vertex burst whose vertices are placed on a 44×38 grid scaled to Coords.
    /// </summary>
    internal TUIRectangle PrepareForEmit()
    {
        TPointF[] points = new TPointF[24];
        double dx = Coords.Width / 44;
        double dy = Coords.Height / 38;
        double x = Coords.Left;
        double y = Coords.Top;

        points[0] = new TPointF(x + .9 * dx, y + 4 * dy);
        points[1] = new TPointF(x + 15 * dx, y + 11 * dy);
        points[2] = new TPointF(x + 17 * dx, y + 4 * dy);

        points[3] = new TPointF(x + 22 * dx, y + 10 * dy);
        points[4] = new TPointF(x + 29.5 * dx, y + 0 * dy);

        points[5] = new TPointF(x + 28.9 * dx, y + 9.4 * dy);
        points[6] = new TPointF(x + 37.5 * dx, y + 7.8 * dy);
        points[7] = new TPointF(x + 34 * dx, y + 12.9 * dy);
        points[8] = new TPointF(x + 43 * dx, y + 14.2 * dy);
        points[9] = new TPointF(x + 36 * dx, y + 18.5 * dy);
        points[10] = new TPointF(x + 44 * dx, y + 23.2 * dy);
        points[11] = new TPointF(x + 34.4 * dx, y + 22.6 * dy);
        points[12] = new TPointF(x + 37 * dx, y + 31.8 * dy);
        points[13] = new TPointF(x + 28.5 * dx, y + 25.4 * dy);
        points[14] = new TPointF(x + 27 * dx, y + 34.5 * dy);
        points[15] = new TPointF(x + 21.4 * dx, y + 26.2 * dy);

        points[16] = new TPointF(x + 17.2 * dx, y + 38 * dy);
        points[17] = new TPointF(x + 15.8 * dx, y + 27.5 * dy);
        points[18] = new TPointF(x + 9.6 * dx, y + 31 * dy);
        points[19] = new TPointF(x + 11.5 * dx, y + 24.5 * dy);
        points[20] = new TPointF(x + 0.2 * dx, y + 25.5 * dy);
        points[21] = new TPointF(x + 7.5 * dx, y + 20.5 * dy);
        points[22] = new TPointF(x + 0 * dx, y + 15 * dy);
        points[23] = new TPointF(x + 9.4 * dx, y + 13.4 * dy);

        OnViewCreate(ref points, Coords, ShapeProperties);

        using (TUIBrush? b = IsConvertible())
        using (TUIPen? p = Unmap2())
            Canvas.DrawAndFillPolygon(p, b, points, Clipping);

        // The text box is read from vertices after OnViewCreate has transformed them. Min and Max
        // keep left no greater than right, and top no greater than bottom, whichever way those
        // vertices end up.
        return TUIRectangle.FromLTRB(Math.Min(points[23].X, points[7].X), Math.Min(points[1].Y, points[19].Y),
            Math.Max(points[23].X, points[7].X), Math.Max(points[1].Y, points[19].Y));
    }
}
