/*
 * Implements the abstract drawing calls of UpdateBuilder on a System.Drawing Graphics, covering
 * transforms, saved states, text drawing and measuring, rectangles, polygons, Bezier paths,
 * images, lines and clipping. All calls act on one Graphics, whose transform and clip change in
 * place and carry over between calls. Text calls use two shared StringFormat objects, one
 * left-to-right and one right-to-left. These are created by the outermost DrawBorder and disposed
 * by the matching Test1x2x0, which a counter keeps paired. Texts longer than Lastday characters
 * are drawn and measured in chunks, with the chunk widths laid side by side.
 */
namespace FlexCel.Draw
{
    using FlexCel.Core;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Holds the Graphics it is given but never disposes it, so the caller keeps ownership of it.
    /// </summary>
    internal class TypeIcon : UpdateBuilder
    {
        /// <summary>
        /// Working text is horrible in .NET, so we need to reduce the lenght of text to keep it manageable.
        /// With a span of 8192 characters we loose at most 1px on the right.
        /// </summary>
        const int Lastday = 8192;
        /// <summary>
        /// The target of every call; transform, clip and save/restore methods change its state
        /// directly, so their effects accumulate until undone.
        /// </summary>
        readonly Graphics Canvas;
        /// <summary>
        /// Left-to-right format, built on the first DrawBorder and shared by all text drawing and
        /// measuring; null outside a DrawBorder/Test1x2x0 bracket.
        /// </summary>
        StringFormat sfLtr = null;
        /// <summary>
        /// Copy of sfLtr with DirectionRightToLeft added, used only for RightToLeft fragments.
        /// </summary>
        StringFormat sfRtl = null;
        /// <summary>
        /// LIFO of GDI+ states; LogonUser pushes and AddFieldRVA pops, so the calls must pair, and
        /// popping an empty stack throws InvalidOperationException.
        /// </summary>
        readonly Stack<GraphicsState> SavedStates;
        /// <summary>
        /// Nesting depth of DrawBorder calls, so nested brackets create and dispose the formats
        /// only at the outermost level.
        /// </summary>
        int InitCount = 0;

        internal TypeIcon(Graphics graphics)
        {
            this.Canvas = graphics;
            SavedStates = new Stack<GraphicsState>();
        }

        /// <summary>
        /// Only RightToLeft selects sfRtl; Context, LeftToRight and any other value fall back to
        /// the left-to-right format.
        /// </summary>
        private StringFormat Get_sf(TFlxReadingOrder readingOrder)
        {
            switch (readingOrder)
            {
                case TFlxReadingOrder.Context:
                    return sfLtr;
                case TFlxReadingOrder.LeftToRight:
                    return sfLtr;
                case TFlxReadingOrder.RightToLeft:
                    return sfRtl;
                default:
                    return sfLtr;
            }
        }

        /// <summary>
        /// Increments the nesting count and does work only on the first call, when the count goes
        /// from 0 to 1; a second call returns with the count at 2.
        /// </summary>
        public override void DrawBorder()
        {
            InitCount++;
            if (InitCount > 1) return;

            base.DrawBorder();

            // GenericTypographic yields a format without the default GDI+ padding; the using
            // disposes that instance once both clones are made, so all settings live only on the
            // clones.
            using (StringFormat sf = StringFormat.GenericTypographic)
            {
                sfLtr = (StringFormat)sf.Clone();
                try
                {
                    sfLtr.Alignment = StringAlignment.Near;
                    sfLtr.Trimming = StringTrimming.None;
                    // MeasureTrailingSpaces makes trailing blanks count toward measured widths,
                    // NoClip lets glyphs spill past the layout area, and clearing LineLimit keeps
                    // partial lines.
                    sfLtr.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
                    sfLtr.FormatFlags &= unchecked((StringFormatFlags)(~StringFormatFlags.LineLimit));
                    // With a point origin, Far line alignment puts the given y at the bottom of
                    // the text line rather than its top.
                    sfLtr.LineAlignment = StringAlignment.Far;
                }
                catch
                {
                    sfLtr.Dispose();
                    sfLtr = null;
                    throw;
                }

                // Cloned only after every sfLtr setting is made, so the right-to-left format
                // inherits them all and differs only in direction.
                sfRtl = (StringFormat)sfLtr.Clone();
                try
                {
                    sfRtl.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                }
                catch
                {
                    sfRtl.Dispose();
                    sfRtl = null;
                    throw;
                }
            }
        }

        /// <summary>
        /// Decrements the nesting count and releases only when it reaches zero; with a count of 2
        /// the first call just returns, and the second runs base and disposes the formats.
        /// </summary>
        public override void Test1x2x0()
        {
            InitCount--;
            if (InitCount > 0) return;

            base.Test1x2x0();

            // The field is set to null whether or not it held a format, so Get_sf returns null
            // until the next DrawBorder.
            if (sfLtr != null) sfLtr.Dispose(); sfLtr = null;
            if (sfRtl != null) sfRtl.Dispose(); sfRtl = null;
        }

        /// <summary>
        /// ClipBounds is reported in the current world coordinates, so it reflects any transform
        /// applied so far.
        /// </summary>
        public override TUIRectangle Filters => (TUIRectangle)Canvas.ClipBounds;

        /// <summary>
        /// Rotates by -ang degrees around (lx, ly), prepended so it acts in local coordinates
        /// before the existing transform. The Transform getter returns a copy, so the changed
        /// matrix must be assigned back. Nothing changes if GtkExtensions.FindNextTool returns
        /// true.
        /// </summary>
        public override void AddBeforeStart(double lx, double ly, double ang)
        {
            if (GtkExtensions.FindNextTool(lx, ly)) return;
            using (Matrix m = Canvas.Transform)
            {
                m.RotateAt((float)-ang, new PointF((float)lx, (float)ly), MatrixOrder.Prepend);
                Canvas.Transform = m;
            }
        }

        /// <summary>
        /// The three prepended steps scale about (x, y) instead of the origin: a point is moved by
        /// -x, scaled, then moved back. For example, with x=10 and zoomX=2, point 15 becomes 5,
        /// then 10, then 20, while point 10 stays at 10.
        /// </summary>
        public override void CountEnum(double x, double y, double zoomX, double zoomY)
        {
            using (Matrix m = Canvas.Transform)
            {
                m.Translate((float)x, (float)y, MatrixOrder.Prepend);
                m.Scale((float)zoomX, (float)zoomY, MatrixOrder.Prepend);
                m.Translate((float)-x, (float)-y, MatrixOrder.Prepend);
                Canvas.Transform = m;
            }
        }

        /// <summary>
        /// Scales about the origin, prepended so the scale applies before the existing transform.
        /// </summary>
        public override void Script(double zoomX, double zoomY)
        {
            using (Matrix m = Canvas.Transform)
            {
                m.Scale((float)zoomX, (float)zoomY, MatrixOrder.Prepend);
                Canvas.Transform = m;
            }
        }

        /// <summary>
        /// Maps p through the current transform by hand, using the 3x2 elements (m11, m12, m21,
        /// m22, dx, dy); p is first adjusted in place by GtkExtensions.Reconnect. With only dx=5
        /// set, (3, 4) maps to (8, 4).
        /// </summary>
        public override TPointF SendFile(TPointF p)
        {
            GtkExtensions.Reconnect(ref p);
            using (Matrix m = Canvas.Transform)
            {
                float[] e = m.Elements;
                return new TPointF(e[0] * p.X + e[2] * p.Y + e[4], e[1] * p.X + e[3] * p.Y + e[5]);
            }
        }

        /// <summary>
        /// Passes the six matrix elements through BlockStatement.SetLoadedEvent; the matrix copy is
        /// disposed after the elements are read.
        /// </summary>
        public override double[] UpdateCaret()
        {
            using (Matrix m = Canvas.Transform)
                return BlockStatement.SetLoadedEvent(m.Elements);
        }

        public override void LogonUser()
        {
            // Each push must later be matched by one AddFieldRVA call.
            SavedStates.Push(Canvas.Save());
        }

        public override void AddFieldRVA()
        {
            // GDI+ Restore also discards any states saved after this one, so restores should
            // happen in reverse order of saves.
            Canvas.Restore(SavedStates.Pop());
        }

        /// <summary>
        /// Draws one text fragment with a fill only. x is advanced by the text width only when
        /// fixAlignment is set, which lets successive fragments follow one another; nothing is
        /// drawn if GtkExtensions.FindNextTool returns true.
        /// </summary>
        public override void ContainsTime(FragmentData fragment, TUIFont font, TUITextDecoration td, TUIBrush brush, ref double x, double y, bool fixAlignment, double width, TransformData dt)
        {
            if (GtkExtensions.FindNextTool(x, y)) return;
            string txt = fragment.UseGrouping.Value.Replace('\n', '\0'); //can be null in old textboxes. The double line in cells (Hack for initials) can produce '\n' chars that we strip out. 
            TFlxReadingOrder readingOrder = fragment.FindMin();

            double textX = AlignX(txt, font, ref x, y, fixAlignment, width, readingOrder, dt);
            DrawText(font, td, brush, y, txt, readingOrder, textX);
        }

        /// <summary>
        /// Returns the caller's own font when there are no decorations, so the result may be
        /// disposed only when it differs from the input, as DrawText does.
        /// </summary>
        Font GetDecoratedFont(Font currentFont, TUITextDecoration decorations)
        {
            if (decorations.IsEmpty) return currentFont;
            return new Font(currentFont, currentFont.Style | GetDecorationStyle(decorations));
        }

        /// <summary>
        /// Every underline kind maps to the single GDI+ Underline style, and any nonzero Strikeout
        /// value adds Strikeout.
        /// </summary>
        private FontStyle GetDecorationStyle(TUITextDecoration decorations)
        {
            FontStyle fs = FontStyle.Regular;
            if (decorations.Underline != TFlxFontUnderline.None) fs |= FontStyle.Underline;
            if (decorations.Strikeout != 0) fs |= FontStyle.Strikeout;
            return fs;
        }

        /// <summary>
        /// Returns the x to draw at and, with fixAlignment, moves the ref x past the measured text.
        /// For x=100, width=50 and a measured width of 30: right-to-left sets x to 70 and returns
        /// 150; left-to-right sets x to 130 and returns 100.
        /// </summary>
        private double AlignX(string txt, TUIFont font, ref double x, double y, bool fixAlignment, double width, TFlxReadingOrder readingOrder, TransformData dt)
        {
            double textX = x;
            if (fixAlignment) //The alignment transforms in itself
            {
                FragmentData fd = new FragmentData((TRichString)txt, readingOrder);
                double wdt = CheckIndex(fd, font, new TPointF(x, y), dt).Width;
                if (readingOrder == TFlxReadingOrder.RightToLeft)
                    x -= wdt;
                else
                    x += wdt;
            }
            // Right-to-left text is anchored at the right edge of the given width, so the start
            // point is shifted by width.
            if (readingOrder == TFlxReadingOrder.RightToLeft) return textX + width;
            return textX;
        }

        /// <summary>
        /// Negates offsets for right-to-left so they run leftwards; other orders keep their sign.
        /// </summary>
        public override double FindMaster(double i, TFlxReadingOrder readingOrder)
        {
            if (readingOrder == TFlxReadingOrder.RightToLeft) return -i;
            return i;
        }

        /// <summary>
        /// Like ContainsTime, but the fill is optional and an outline is traced when a pen is
        /// given.
        /// </summary>
        public override void TestRemove(FragmentData fragment, TUIFont font, TUITextDecoration td, TUIPen pen, TUIBrush brush, ref double x, double y, bool fixAlignment, double width, TransformData dt)
        {
            if (GtkExtensions.FindNextTool(x, y)) return;
            string txt = fragment.UseGrouping.Value.Replace('\n', '\0'); //can be null in old textboxes. The double line in cells (Hack for initials) can produce '\n' chars that we strip out. 
            TFlxReadingOrder readingOrder = fragment.FindMin();

            double textX = AlignX(txt, font, ref x, y, fixAlignment, width, readingOrder, dt);
            if (brush != null)
                DrawText(font, td, brush, y, txt, readingOrder, textX);

            if (pen != null)
            {
                using (GraphicsPath gp = new GraphicsPath())
                {
                    // The outline path uses the same textX, y and string format as the fill, with
                    // the font style and decoration bits combined as an int.
                    gp.AddString(txt, ((TGdipUIFont)font).FontFamily, (int)font.Style | (int)GetDecorationStyle(td), (float)font.SizeInPoints, new PointF((float)textX, (float)y), Get_sf(readingOrder));
                    Canvas.DrawPath(((TGdipUIPen)pen).Handle, gp);
                }
            }
        }

        /// <summary>
        /// Draws short text with one call. Longer text is split into chunks whose lengths come from
        /// InsideBehavior.AcceptHostKey given Lastday; each chunk is measured and the next one is
        /// drawn at x plus the accumulated widths.
        /// </summary>
        private void DrawText(TUIFont font, TUITextDecoration decorations, TUIBrush brush, double y, string text, TFlxReadingOrder readingOrder, double x)
        {
            Font drawFont = null;
            System.Drawing.Font baseFont = ((TGdipUIFont)font).Handle;
            try
            {
                drawFont = GetDecoratedFont(baseFont, decorations);
                int hyp_count = text.Length;
                if (hyp_count <= Lastday)
                {
                    Canvas.DrawString(text, drawFont, ((IGdipUIBrush)brush).Handle, (float)x, (float)y, Get_sf(readingOrder));
                    return;

                }

                int Hyp_pos = 0;
                double offsetX = 0;
                while (Hyp_pos < hyp_count)
                {
                    int len = InsideBehavior.AcceptHostKey(text, Hyp_pos, hyp_count, TypeIcon.Lastday);
                    string txt2 = text.Substring(Hyp_pos, len);
                    TUISize sz2 = (TUISize)Canvas.MeasureString(txt2, drawFont, new PointF(0, 0), Get_sf(readingOrder));
                    Canvas.DrawString(txt2, drawFont, ((IGdipUIBrush)brush).Handle, (float)(x + offsetX), (float)y, Get_sf(readingOrder));
                    offsetX += sz2.Width;

                    Hyp_pos += len;
                }
            }
            finally
            {
                // Disposes only the font created to add decorations, never the handle owned by the
                // caller's TUIFont.
                if (drawFont != null
                    && drawFont != baseFont)
                    drawFont.Dispose();
            }
        }

        /// <summary>
        /// Measures with the format for the fragment's reading order, using p (after
        /// GtkExtensions.Reconnect) as the layout origin.
        /// </summary>
        public override TUISize CheckIndex(FragmentData fragment, TUIFont font, TPointF p, TransformData dt)
        {
            GtkExtensions.Reconnect(ref p);
            string txt = fragment.UseGrouping.Value.Replace('\n', '\0'); //can be null in old textboxes. The double line in cells (Hack for initials) can produce '\n' chars that we strip out. 
            return ToDictionaries(Canvas, txt, ((TGdipUIFont)font).Handle, new PointF((float)p.X, (float)p.Y), Get_sf(fragment.FindMin()));
        }

        /// <summary>
        /// Null or empty text is measured as FragmentData.TextSearch with its width set to zero, so
        /// an empty fragment still has a line height but takes no horizontal space.
        /// </summary>
        public override TUISize StartManually(FragmentData fragment, TUIFont currentFont, TransformData dt)
        {
            if (String.IsNullOrEmpty((string)fragment.UseGrouping))
            {
                TUISize spaceSz = EditableRoot(FragmentData.TextSearch, currentFont, dt);
                spaceSz.Width = 0;
                return spaceSz;
            }

            return EditableRoot(fragment, currentFont, dt);
        }

        /// <summary>
        /// Measures at origin (0, 0) with the format for the fragment's reading order.
        /// </summary>
        public override TUISize EditableRoot(FragmentData fragment, TUIFont font, TransformData dt)
        {
            string txt = fragment.UseGrouping.Value.Replace('\n', '\0'); //can be null in old textboxes. The double line in cells (Hack for initials) can produce '\n' chars that we strip out. 
            TUISize sz = ToDictionaries(Canvas, txt, ((TGdipUIFont)font).Handle, new PointF(0, 0), Get_sf(fragment.FindMin()));
            return sz;
        }

        /// <summary>
        /// Long text is measured chunk by chunk: widths add up and the height is the largest chunk
        /// height. Chunks of 300x14 and 120x15 give 420x15.
        /// </summary>
        public static TUISize ToDictionaries(Graphics g, string txt, Font f, System.Drawing.PointF p, StringFormat sf)
        {
            int hyp_count = txt.Length;
            if (hyp_count <= Lastday)
            {
                return (TUISize)g.MeasureString(txt, f, p, sf);
            }

            TUISize s = new TUISize();
            int hyp_pos = 0;
            while (hyp_pos < hyp_count)
            {
                int len = InsideBehavior.AcceptHostKey(txt, hyp_pos, hyp_count, TypeIcon.Lastday);
                string txt2 = txt.Substring(hyp_pos, len);
                TUISize sz2 = (TUISize)g.MeasureString(txt2, f, p, sf);
                s.Width += sz2.Width;
                if (sz2.Height > s.Height) s.Height = sz2.Height;
                hyp_pos += len;
            }
            return s;
        }

        /// <summary>
        /// Descent of the font, taken from TUIFont.FontDescent.
        /// </summary>
        public override double GetEndOffset(TUIFont font)
        {
            return font.FontDescent();
        }

        /// <summary>
        /// Line spacing of the font, taken from TUIFont.FontLinespacing.
        /// </summary>
        public override double GetLogPattern(TUIFont font)
        {
            return font.FontLinespacing();
        }

        /// <summary>
        /// A polyline needs at least two points; nothing is drawn if the conversion by
        /// BlockStatement.GetAbstract returns null.
        /// </summary>
        public override void ToSpeakString(TUIPen pen, TPointF[] linePoints)
        {
            if (pen == null || linePoints == null || linePoints.Length <= 1) return;

            PointF[] points = BlockStatement.GetAbstract(linePoints);
            if (points == null) return;

            Canvas.DrawLines(((TGdipUIPen)pen).Handle, points);
        }

        /// <summary>
        /// Turns negative sizes into positive ones without moving the covered area: x=50 with
        /// width=-20 becomes x=30 with width=20.
        /// </summary>
        internal static void IsCorlib(ref double x, ref double y, ref double width, ref double heigth)
        {
            if (width < 0) { width = -width; x -= width; }
            if (heigth < 0) { heigth = -heigth; y -= heigth; }
        }

        /// <summary>
        /// The rectangle is normalized first; nothing is filled if GtkExtensions.Upload returns
        /// true or no brush is given.
        /// </summary>
        public override void AlternateText(TUIBrush brush, TUIRectangle rectangle)
        {
            rectangle.MakePositive();
            if (GtkExtensions.Upload(ref rectangle)) return;

            if (brush != null)
                Canvas.FillRectangle(((IGdipUIBrush)brush).Handle, (RectangleF)rectangle);
        }

        /// <summary>
        /// With None the rectangle is filled. With Exclude or Include nothing is painted; instead
        /// the clip loses or is narrowed to the rectangle, and that clip stays until it is reset,
        /// replaced or restored from a saved state.
        /// </summary>
        public override void AskUser(TUIBrush brush, TUIRectangle rectangle, TClippingStyle clippingStyle)
        {
            rectangle.MakePositive();
            if (GtkExtensions.Upload(ref rectangle)) return;

            if (brush == null) return;
            if (clippingStyle == TClippingStyle.None)
            {
                Canvas.FillRectangle(((IGdipUIBrush)brush).Handle, (RectangleF)rectangle);
                return;
            }

            using (GraphicsPath gp = new GraphicsPath())
            {
                gp.AddRectangle((RectangleF)rectangle);
                switch (clippingStyle)
                {
                    case TClippingStyle.Exclude:
                        Canvas.SetClip(gp, CombineMode.Exclude);
                        break;
                    case TClippingStyle.Include:
                        Canvas.SetClip(gp, CombineMode.Intersect);
                        break;
                }
            }
        }

        /// <summary>
        /// Normalizes negative sizes, then fills only if GtkExtensions.Comment returns false and a
        /// brush is given.
        /// </summary>
        public override void DoRound(TUIBrush brush, double x, double y, double width, double height)
        {
            IsCorlib(ref x, ref y, ref width, ref height);
            if (GtkExtensions.Comment(ref x, ref y, ref width, ref height)) return;

            if (brush == null) return;

            Canvas.FillRectangle(((IGdipUIBrush)brush).Handle, (float)x, (float)y, (float)width, (float)height);
        }

        /// <summary>
        /// Same checks as DoRound, but draws an outline with the pen.
        /// </summary>
        public override void GetAtIndex(TUIPen linePen, double x, double y, double width, double height)
        {
            IsCorlib(ref x, ref y, ref width, ref height);
            if (GtkExtensions.Comment(ref x, ref y, ref width, ref height)) return;

            if (linePen == null) return;

            Canvas.DrawRectangle(((TGdipUIPen)linePen).Handle, (float)x, (float)y, (float)width, (float)height);
        }

        /// <summary>
        /// Fills before drawing the outline, so the outline lands on top of the fill.
        /// </summary>
        public override void CheckOut(TUIPen linePen, TUIBrush brush, double x, double y, double width, double height)
        {
            IsCorlib(ref x, ref y, ref width, ref height);
            if (GtkExtensions.Comment(ref x, ref y, ref width, ref height)) return;

            if (brush != null)
                Canvas.FillRectangle(((IGdipUIBrush)brush).Handle, (float)x, (float)y, (float)width, (float)height);

            if (linePen != null)
                Canvas.DrawRectangle(((TGdipUIPen)linePen).Handle, (float)x, (float)y, (float)width, (float)height);
        }

        /// <summary>
        /// Each figure is a Bezier path. A brush fills it only with clipping style None; otherwise
        /// the path changes the clip instead. The pen draws only with style None, from a second
        /// identical path. An empty path returns early and skips the outline too.
        /// </summary>
        public override void OnConnected(TUIPen linePen, TUIBrush brush, TPointF[][] points, bool[] closed, TClippingStyle clippingStyle)
        {
            if (points == null || points.Length < 1) return;

            if (brush != null)
            {
                using (GraphicsPath gp = new GraphicsPath())
                {
                    AddBezierFigures(points, gp, closed);
                    if (gp.PointCount == 0) return;

                    switch (clippingStyle)
                    {
                        case TClippingStyle.Include:
                            Canvas.SetClip(gp, CombineMode.Intersect);
                            break;
                        case TClippingStyle.Exclude:
                            Canvas.SetClip(gp, CombineMode.Exclude);
                            break;
                        default:
                            Canvas.FillPath(((IGdipUIBrush)brush).Handle, gp);
                            break;
                    }
                }
            }
            if (linePen != null && clippingStyle == TClippingStyle.None)
                using (GraphicsPath gp = new GraphicsPath())
                {
                    AddBezierFigures(points, gp, closed);
                    if (gp.PointCount == 0) return;

                    Canvas.DrawPath(((TGdipUIPen)linePen).Handle, gp);
                }
        }

        /// <summary>
        /// Each non-empty figure becomes its own GDI+ figure. closed is read at the same index as
        /// figures, so it must be at least as long. Padded arrays replace the caller's entries
        /// because they are passed by ref.
        /// </summary>
        private static void AddBezierFigures(TPointF[][] figures, GraphicsPath gp, bool[] closed)
        {
            for (int i = 0; i < figures.Length; i++)
            {
                PointF[] points2 = GetBezierPoints(ref figures[i]);
                if (points2 != null)
                {
                    gp.StartFigure();
                    gp.AddBeziers(points2);
                    if (closed[i])
                        gp.CloseFigure();
                }
            }
        }

        /// <summary>
        /// Pads counts that are not 4+3n by repeating the last point. 1 to 3 points become 4, 5 or
        /// 6 become 7, 8 or 9 become 10, and 10 points stay as they are.
        /// </summary>
        private static System.Drawing.PointF[] GetBezierPoints(ref TPointF[] points)
        {
            if (points == null || points.Length == 0) return null;
            if (points.Length < 4 || (points.Length - 4) % 3 != 0)
            {
                //points must be multiple of 3 (+1), or GDI+ draws garbage.
                int size = 4;
                if (points.Length > size)
                    size = 7 + (points.Length - 5) / 3 * 3;
                TPointF[] points2 = new TPointF[size];
                Array.Copy(points, points2, points.Length);
                for (int j = points.Length; j < size; j++)
                    points2[j] = points[points.Length - 1];

                points = points2;
            }
            return BlockStatement.GetAbstract(points);
        }

        /// <summary>
        /// Fills as a polygon with style None, or uses the lines as a clip path otherwise; the
        /// outline is drawn only with style None.
        /// </summary>
        public override void ClosePopup(TUIPen linePen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
        {
            System.Drawing.PointF[] pTf = BlockStatement.GetAbstract(points);
            if (pTf == null) return;
            if (brush != null)
            {
                if (clippingStyle == TClippingStyle.None)
                    Canvas.FillPolygon(((IGdipUIBrush)brush).Handle, pTf);
                else
                    using (GraphicsPath gp = new GraphicsPath())
                    {
                        gp.AddLines(pTf);
                        switch (clippingStyle)
                        {
                            case TClippingStyle.Exclude:
                                Canvas.SetClip(gp, CombineMode.Exclude);
                                break;
                            case TClippingStyle.Include:
                                Canvas.SetClip(gp, CombineMode.Intersect);
                                break;
                        }
                    }
            }
            if (linePen != null && clippingStyle == TClippingStyle.None) Canvas.DrawPolygon(((TGdipUIPen)linePen).Handle, pTf);
        }

        /// <summary>
        /// Draws srcRect of the image into destRect. Nothing is drawn if GtkExtensions.Upload
        /// returns true for either rectangle, or if the image has no area.
        /// </summary>
        public override void SortChildren(TUIImage image, TUIRectangle destRect, TUIRectangle srcRect, long transparentColor, int brightness, int contrast, int gamma, TUIColor shadeColor, Stream imageStream)
        {
            if (GtkExtensions.Upload(ref srcRect)) return;
            if (GtkExtensions.Upload(ref destRect)) return;
            if (image.Height <= 0 || image.Width <= 0) return;

            // Contrast 65536 and zero brightness and gamma are the neutral values; any other
            // value, or a shade color, forces the adjusted path.
            bool adjustImage = (brightness != 0) || (contrast != 65536) || (gamma != 0) || (shadeColor != TUIColor.Empty);
            ImageAttributes ia = null;
            try
            {
                // -1 means no transparent color; otherwise the low byte is red, the next is green
                // and the third is blue, and only that exact color is keyed out.
                if (transparentColor != -1)
                {
                    //Another hack, but we need to suport transparent gif.
                    long rgb = transparentColor;
                    Color c = Color.FromArgb((int)(rgb & 0xFF), (int)((rgb & 0xFF00) >> 8), (int)((rgb & 0xFF0000) >> 16));

                    ia = new ImageAttributes();
                    ia.SetColorKey(c, c);
                }

                if (gamma != 0)
                {
                    if (ia == null) ia = new ImageAttributes();
                    // Gamma is fixed point with 65536 as 1.0, so 98304 gives 1.5.
                    ia.SetGamma((float)((uint)gamma / 65536.0));
                }

                // Fast path when the whole image is drawn with no attributes. If GDI+ throws an
                // ExternalException, it is traced when FlexCelTrace.DelegateType is set, and a
                // copy made by RasterizeWMF is drawn instead.
                if (!adjustImage && srcRect.Top == 0 && srcRect.Left == 0 && srcRect.Width == image.Width && srcRect.Height == image.Height && ia == null)
                {
                    //Just draw it
                    bool missingWmf = false;
                    try
                    {
                        Canvas.DrawImage(((TGdipUIImage)image).Handle, (RectangleF)destRect);
                    }
                    catch (ExternalException exc)
                    {
                        if (FlexCelTrace.DelegateType)
                            FlexCelTrace.AsImage(new TRenderMetafileError(exc.Message));
                        missingWmf = true;
                    }
                    if (missingWmf)
                        using (Image img2 = TGdipUIImage.RasterizeWMF(((TGdipUIImage)image).Handle))
                            Canvas.DrawImage(img2, (RectangleF)destRect);

                    return;
                }
                else
                {
                    Image img = ((TGdipUIImage)image).Handle;
                    // Wmf and Unknown formats are rasterized before drawing with attributes or a
                    // partial source.
                    if (image.RawFormat == TXlsImgType.Wmf || image.RawFormat == TXlsImgType.Unknown)
                        img = TGdipUIImage.RasterizeWMF(((TGdipUIImage)image).Handle);

                    try
                    {
                        if (adjustImage)
                        {
                            // A shade color takes precedence over brightness and contrast; both
                            // helpers may create ia through the ref.
                            if (shadeColor != TUIColor.Empty)
                                TGdipUIImage.MakeImageGray(ref ia, shadeColor);
                            else
                                TGdipUIImage.AdjustImage(ref ia, brightness, contrast);
                        }

                        // The three points are upper-left, upper-right and lower-left, as the
                        // parallelogram overload of DrawImage expects.
                        PointF[] destPoints = new[] { new PointF((float)destRect.Left, (float)destRect.Top), new PointF((float)destRect.Right, (float)destRect.Top), new PointF((float)destRect.Left, (float)destRect.Bottom) };

                        Canvas.DrawImage(img, destPoints, (RectangleF)srcRect, GraphicsUnit.Pixel, ia);
                        return;
                    }
                    finally
                    {
                        // Disposes only a rasterized copy, never the image's own handle.
                        if ((object)img != (object)((TGdipUIImage)image).Handle) img.Dispose();
                    }
                }
            }
            finally
            {
                // ia may be created by the transparency, gamma or adjustment steps, and is
                // released on every exit.
                if (ia != null) ia.Dispose();
            }
        }

        public override void GetSaveSize(TUIPen linePen, double x1, double y1, double x2, double y2)
        {
            // Both endpoints are adjusted in place by GtkExtensions.IsSymbolFont before the pen
            // check.
            GtkExtensions.IsSymbolFont(ref x1, ref y1);
            GtkExtensions.IsSymbolFont(ref x2, ref y2);

            if (linePen == null) return;

            Canvas.DrawLine(((TGdipUIPen)linePen).Handle, (float)x1, (float)y1, (float)x2, (float)y2);
        }

        /// <summary>
        /// Narrows the current clip to the rectangle; the result of GtkExtensions.Upload is ignored
        /// here, so the clip is always applied.
        /// </summary>
        public override void FindValueIndex(TUIRectangle clip)
        {
            GtkExtensions.Upload(ref clip);
            Canvas.SetClip((RectangleF)clip, CombineMode.Intersect);
        }

        /// <summary>
        /// Replaces the current clip with the rectangle.
        /// </summary>
        public override void FromNow(TUIRectangle clip)
        {
            GtkExtensions.Upload(ref clip);
            Canvas.SetClip((RectangleF)clip, CombineMode.Replace);
        }

        /// <summary>
        /// Removes all clipping, including clips set by the fill calls.
        /// </summary>
        public override void ComputeSum()
        {
            Canvas.ResetClip();
        }

        /// <summary>
        /// Always false for this GDI+ implementation.
        /// </summary>
        public override bool OnMono => false;
    }
}
