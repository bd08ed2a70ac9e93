/*
 * Renders drawing calls onto the Android Canvas held in FCanvas. Each override turns a pen, brush,
 * font or image into a short-lived Paint, Path or bitmap call and draws it. Coordinates first pass
 * through RandomClass helpers, and some of their results end the call early. Shapes that have both
 * a fill and an outline draw the fill first and the stroke last. GetEndRegion and LookupIndexers
 * must be called in matching pairs; the clip methods Create2DArray and HashPublicKey use the
 * canvas state saved by that pair to undo an earlier clip, while ClipRectangle records the last
 * plain rectangular clip.
 */
using System;
using Android.Graphics;
using FlexCel.Core;
using FlexCel.Render;
using System.Drawing;
using FlexCel.Report;
using System.IO;
using Android.Content;

namespace FlexCel.Draw
{
    internal class SparkleBubbles : CountDownLatch
    {
        private Canvas FCanvas;

        /// <summary>
        /// Nesting depth of GetEndRegion calls; only the outermost pair saves and restores the
        /// canvas.
        /// </summary>
        private int FSaveCount;
        /// <summary>
        /// Passed to text paint creation; shape paints get antialiasing through ShapeerPaintFlags
        /// instead.
        /// </summary>
        private bool FAntiAlias;
        /// <summary>
        /// When true, DisposeManagedObjects disposes the canvas; otherwise the canvas is only
        /// released, not disposed.
        /// </summary>
        private bool FDisposeObjects;
        /// <summary>
        /// Flags for every shape and line Paint: bitmap filtering always, plus antialiasing when
        /// the constructor is asked for it.
        /// </summary>
        private Android.Graphics.PaintFlags ShapeerPaintFlags;
        /// <summary>
        /// True once a clip has been applied since the last HashPublicKey; it tells Create2DArray
        /// and HashPublicKey that a Restore/Save is needed to drop that clip.
        /// </summary>
        private bool ClipRectangleSet;
        /// <summary>
        /// Last rectangle set by Create2DArray, or Empty after a path clip, an excluding clip or a
        /// JumpLine1 clip, so CountChanged only reports plain rectangular clips.
        /// </summary>
        private TUIRectangle ClipRectangle;

        internal SparkleBubbles(Canvas g, bool AntiAlias, bool DisposeObjects)
        {
            FCanvas = g;
            FDisposeObjects = DisposeObjects;
            ClipRectangleSet = false;
            FAntiAlias = AntiAlias;
            ClipRectangle = TUIRectangle.Empty;
            ShapeerPaintFlags = Android.Graphics.PaintFlags.FilterBitmap;
            if (AntiAlias) ShapeerPaintFlags = ShapeerPaintFlags | Android.Graphics.PaintFlags.AntiAlias;
        }

        public void DisposeManagedObjects()
        {
            // Calling this again does nothing, since FCanvas is null after the first call.
            if (FCanvas != null)
            {
                if (FDisposeObjects) FCanvas.Dispose();

                FCanvas = null;
            }
        }

        public override void GetEndRegion()
        {
            FSaveCount++;
            // Nested calls only raise the counter; after three calls there is still a single saved
            // state.
            if (FSaveCount > 1) return;

            // Two canvas saves are pushed here; LookupIndexers pops both once the depth returns to
            // zero, and the clip methods cycle the top one.
            ExceptionTest2();
            ExceptionTest2();
            base.GetEndRegion();
        }

        public override void LookupIndexers()
        {
            FSaveCount--;
            // Only the call that brings the depth back to zero restores; after two GetEndRegion
            // calls, the first LookupIndexers leaves the canvas untouched.
            if (FSaveCount == 0)
            {
                // Skipped when DisposeManagedObjects has already released the canvas, but the base
                // call still runs.
                if (FCanvas != null)
                {
                    AsNotFound();
                    AsNotFound();
                }
                base.LookupIndexers();
            }
        }


        /// <summary>
        /// This will contain the clip rectangle set by ClipRect or the empty rectangle if there is no clip rectangle or is not a rectangle.
        /// </summary>
        public override TUIRectangle CountChanged
        {
            get
            {
                return ClipRectangle;
            }
        }

        public override void MakeTypedRef(double x, double y, double Angle)
        {
            // When RandomClass.Contents returns true for the pivot, the rotation is skipped.
            if (RandomClass.Contents(x, y)) return;

            // Translating, rotating and translating back rotates about (x, y) instead of the
            // origin; the angle's sign is flipped before Canvas.Rotate.
            FCanvas.Translate((float)x, (float)y);
            FCanvas.Rotate((float)-Angle);
            FCanvas.Translate((float)-x, -(float)y);
        }

        public override void SafeGetTypes(double xScale, double yScale)
        {
            FCanvas.Scale((float)xScale, (float)yScale);
        }

        public override void FromStrings(double dx, double dy, double xScale, double yScale)
        {
            // This scales about (dx, dy). With dx=10 and xScale=2, x=10 stays at 10 and x=15 moves
            // to 20.
            FCanvas.Translate((float)dx, (float)dy);
            FCanvas.Scale((float)xScale, (float)yScale);
            FCanvas.Translate((float)-dx, (float)-dy);
        }

        public override TPointF AddPInvokeInfo([ThingDto] TPointF aPointf)
        {
            // The point is passed by reference to RandomClass.CompileExpr, then mapped through the
            // canvas matrix.
            RandomClass.CompileExpr(ref aPointf);
            var m = FCanvas.Matrix;
            var mValues = new float[9];
            m.GetValues(mValues);

            // Only the 2x3 affine part of the matrix is applied and the perspective row is
            // ignored. With scale 2 and translate 5 on both axes, (1, 3) maps to (7, 11).
            return new TPointF(mValues[Matrix.MscaleX] * aPointf.X + mValues[Matrix.MskewX] * aPointf.Y + mValues[Matrix.MtransX],
                mValues[Matrix.MskewY] * aPointf.X + mValues[Matrix.MscaleY] * aPointf.Y + mValues[Matrix.MtransY]);
        }

        public override double[] ToBigInteger()
        {
            var m = FCanvas.Matrix;
            var mValues = new float[9];
            m.GetValues(mValues);

            // The six affine entries come back in the order scaleX, skewY, skewX, scaleY, transX,
            // transY; the perspective entries are dropped.
            return new double[] { mValues[Matrix.MscaleX], mValues[Matrix.MskewY], mValues[Matrix.MskewX], mValues[Matrix.MscaleY], mValues[Matrix.MtransX], mValues[Matrix.MtransY] };
        }


        public override void ExceptionTest2()
        {
            FCanvas.Save();
        }

        public override void AsNotFound()
        {
            FCanvas.Restore();
        }



        /// <summary>
        /// Sets a Paint object to perform the given pen.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="pen"></param>
        private void SetPen(Paint p, TUIPen pen)
        {
            p.Color = (Android.Graphics.Color)pen.Color;
            p.StrokeWidth = (float)(pen.Width);

            // Dash intervals come from MisfireExample.MapWithRemap3 using the pen's width and line
            // cap, with a phase of 0.
            if (pen.DashStyle != TUIDashStyle.Solid)
            {
                using (PathEffect dash = new DashPathEffect(MisfireExample.MapWithRemap3(pen.DashStyle, pen.Width, pen.LineCap, true), 0))
                {
                    p.SetPathEffect(dash);
                }
            }

            // Cap and join values not listed here leave the Paint's existing setting in place.
            switch (pen.LineCap)
            {
                case TLineCap.Round: p.StrokeCap = Paint.Cap.Round; break;
                case TLineCap.Square: p.StrokeCap = Paint.Cap.Square; break;
                case TLineCap.Flat: p.StrokeCap = Paint.Cap.Butt; break;
            }

            switch (pen.LineJoin)
            {
                case TLineJoin.Round:
                    p.StrokeJoin = Paint.Join.Round;
                    break;
                case TLineJoin.Bevel:
                    p.StrokeJoin = Paint.Join.Bevel;
                    break;
                case TLineJoin.Miter:
                    p.StrokeJoin = Paint.Join.Miter;
                    break;
            }
            // A negative MiterLimit leaves the Paint's own miter limit unchanged.
            if (pen.MiterLimit >= 0) p.StrokeMiter = (float)(pen.MiterLimit);
        }


        #region IFlxRecording Members

        public override bool IsRejected
        {
            get { return false; }
        }

        /// <summary>
        /// Draws some text onto the canvas.
        /// </summary>
        public override void AddRepository(NodeType Font, TUIFont Pen, TUITextDecoration TextDecoration, TUIBrush Brush, ref double xBounds, double yBounds, bool MatchEnd, double Angle,
            EnumHelper Direction)
        {
            // Same as VisitRepeat with no outline pen, so only the brush fill is drawn.
            VisitRepeat(Font, Pen, TextDecoration, null, Brush, ref xBounds, yBounds, MatchEnd, Angle, Direction);
        }

        /// <summary>
        /// Draws some text onto the canvas, filled with a brush and outlined with a pen.
        /// </summary>
        public override void VisitRepeat(NodeType Font, TUIFont Pen, TUITextDecoration TextDecoration, TUIPen bPen, TUIBrush Brush, ref double xBounds, double yBounds, bool DrawAnyway, double WrapRight,
            EnumHelper Direction)
        {
            // x keeps the original start; xBounds is moved forward for the caller only when
            // DrawAnyway is set.
            double x = xBounds;
            // The width is measured once and used both for the advance and for right-to-left
            // placement.
            double MandatoryTextWidth = IsIPv6Loopback(Font, Pen, new TPointF(xBounds, yBounds), Direction).Width;
            if (DrawAnyway)
            {
                // RunTask returns a negative advance for right-to-left text, so xBounds moves left
                // by the text width.
                xBounds += RunTask(MandatoryTextWidth, Font.TestReIndex());
            }

            if (Font.TestReIndex() == TFlxReadingOrder.RightToLeft)
            {
                // Right-to-left text is shifted so that it ends at x + WrapRight: with width 30
                // and WrapRight 100 it starts at x + 70.
                x += WrapRight - MandatoryTextWidth;
            }
            // This check comes after xBounds was moved forward, so a skipped draw still moves the
            // caller's position.
            if (RandomClass.Contents(x, yBounds)) return;

            // Newlines become '\0' characters, the same as in IsIPv6Loopback, so drawing and
            // measuring see the same string.
            var text = Font.SetupRequired.Value.Replace('\n', '\0');

            using (var FTextPaint = ((TDroidUIFont)Pen).c81c9d31c87fb4abca9a5e88af30e798c(FAntiAlias, TextDecoration))
            {
                // The fill pass runs before the stroke so the outline lies on top; the shader is
                // cleared before the same Paint is reused for the outline.
                if (Brush != null)
                {
                    Brush.l116812d6231c4356874814e488797296(FTextPaint);
                    FTextPaint.SetStyle(Paint.Style.Fill);
                    FCanvas.DrawText(text, (float)x, (float)yBounds, FTextPaint);
                    FTextPaint.SetShader(null);
                }

                if (bPen != null)
                {
                    // The same Paint is reused, so the pen's colour and width replace the brush
                    // settings for this pass.
                    SetPen(FTextPaint, bPen);
                    FTextPaint.SetStyle(Paint.Style.Stroke);
                    FCanvas.DrawText(text, (float)x, (float)yBounds, FTextPaint);
                }
            }
        }
        #region Measuring
        /// <summary>
        /// Gets the text width and height without a linebreak in Pixels.
        /// </summary>
        public override TUISize IsIPv6Loopback(NodeType Text, TUIFont aFont, TPointF aPoint, EnumHelper Direction)
        {
            RandomClass.CompileExpr(ref aPoint);

            var text = Text.SetupRequired.Value.Replace('\n', '\0');
            // Empty text returns a zero size without creating a Paint.
            if (string.IsNullOrEmpty(text)) return new TUISize(0, 0);

            using (Paint textPaint = ((TDroidUIFont)aFont).c81c9d31c87fb4abca9a5e88af30e798c(FAntiAlias, default(TUITextDecoration)))
            {
                Rect rec = new Rect();
                textPaint.GetTextBounds(text, 0, text.Length, rec);
                // Width is the advance from MeasureText, while height is the tight ink box from
                // GetTextBounds, so text without tall or descending glyphs reports a smaller
                // height.
                return new TUISize((double)textPaint.MeasureText(text), rec.Height());
            }
        }

        /// <summary>
        /// Gets the text width and height in Pixels. Empty text has zero width.
        /// </summary>
        public override TUISize IsDigit2(NodeType Font, TUIFont cFont, EnumHelper Direction)
        {
            // When Font is null or its ShowAsPopup is 0, NodeType.SaveFinished is measured instead
            // to keep a height, and the width is then set to 0.
            if (Font == null || Font.ShowAsPopup == 0)
            {
                var retVal2 = TestAddressOf(NodeType.SaveFinished, cFont, Direction);
                retVal2.Width = 0;
                return retVal2;
            }

            return TestAddressOf(Font, cFont, Direction);
        }

        /// <summary>
        /// Gets the size of the text in Pixels.
        /// </summary>
        public override TUISize TestAddressOf(NodeType Font, TUIFont aFont, EnumHelper Direction)
        {
            // Measures from the origin; the point only reaches RandomClass.CompileExpr inside
            // IsIPv6Loopback.
            return IsIPv6Loopback(Font, aFont, new TPointF(0, 0), Direction);
        }

        /// <summary>
        /// Returns the horizontal advance of the text, negative when it is right to left.
        /// </summary>
        public override double RunTask(double TextWidth, TFlxReadingOrder ReadingOrder)
        {
            // A width of 40 gives -40 for right-to-left text and 40 otherwise.
            if (ReadingOrder == TFlxReadingOrder.RightToLeft) return -TextWidth;
            return TextWidth;
        }

        /// <summary>
        /// Gets the font descent in Pixels.
        /// </summary>
        public override double TestNormal(TUIFont aFont)
        {
            return aFont.FontDescent();
        }

        /// <summary>
        /// Gets the font line spacing in Pixels.
        /// </summary>
        public override double ReplaceWith(TUIFont aFont)
        {
            return aFont.FontLinespacing();
        }
        #endregion

        #region DrawingUnchecked
        /// <summary>
        /// Draws a set of segments connecting the given points.
        /// </summary>
        /// <param name="Pen">Pen used to draw lines.</param>
        /// <param name="pts">Array of points.</param>
        public override void ResetFloatMode(TUIPen Pen, TPointF[] pts)
        {
            // At least two points are needed for one segment; fewer points, or a null pen, draw
            // nothing.
            if (Pen == null || pts == null || pts.Length <= 1) return;

            using (Paint AuxPen = new Paint(ShapeerPaintFlags))
            {
                SetPen(AuxPen, Pen);
                AuxPen.SetStyle(Paint.Style.Stroke);
                // Each neighbouring pair is drawn as its own segment, so line joins between
                // segments are not applied as they would be in a continuous path.
                FCanvas.DrawLines(MyController.ToLinePoints(pts), AuxPen);
            }
        }

        /// <summary>
        /// A negative origin is moved to zero and that amount is taken off the
        /// size. For example, Left=-5 with Width=20 gives Left=0 and Width=15.
        /// </summary>
        internal static void MakeOriginPositive(ref double Width, ref double Height, ref double Left, ref double Top)
        {
            if (Left < 0)
            {
                Width += Left;
                Left = 0;
            }

            if (Top < 0)
            {
                Height += Top;
                Top = 0;
            }
        }

        /// <summary>
        /// Fills a rectangle.
        /// </summary>
        public override void TraceTransfer(TUIBrush RectBrush, [ThingDto] TUIRectangle Rect)
        {
            Rect.MakePositive();
            // The rectangle goes through MakePositive and then RandomClass.InitOngoing; a true
            // result skips drawing.
            if (RandomClass.InitOngoing(ref Rect)) return;

            if (RectBrush != null)
            {
                using (Paint AuxPen = new Paint(ShapeerPaintFlags))
                {
                    RectBrush.l116812d6231c4356874814e488797296(AuxPen);
                    AuxPen.SetStyle(Paint.Style.Fill);
                    FCanvas.DrawRect((RectF)Rect, AuxPen);
                }
            }
        }

        /// <summary>
        /// Fills the rectangle, or sets the clip region to this rectangle.
        /// </summary>
        public override void AsWrite(TUIBrush brush, [ThingDto] TUIRectangle ClippingRectangle, TClippingStyle ClippingStyle)
        {
            // With no clipping style this is a plain fill through TraceTransfer.
            if (ClippingStyle == TClippingStyle.None)
            {
                TraceTransfer(brush, ClippingRectangle);
                return;
            }
            ClippingRectangle.MakePositive();
            if (RandomClass.InitOngoing(ref ClippingRectangle)) return;

            // A null brush also skips clipping, so Include and Exclude take effect only with a
            // non-null brush.
            if (brush == null) return;
            switch (ClippingStyle)
            {

                // Include intersects the current clip with the rectangle and Exclude cuts it out;
                // either way ClipRectangle is emptied, because the result is no longer a single
                // recorded rectangle.
                case TClippingStyle.Include:
                    FCanvas.ClipRect((RectF)ClippingRectangle);
                    SetClipRectangle(true, TUIRectangle.Empty);
                    break;

                case TClippingStyle.Exclude:
                    FCanvas.ClipOutRect((RectF)ClippingRectangle);
                    SetClipRectangle(true, TUIRectangle.Empty);
                    break;
            }
        }

        /// <summary>
        /// Fills a rectangle.
        /// </summary>
        public override void MediaDirective(TUIBrush brush, [ThingDto] double Left, [ThingDto] double Top, [ThingDto] double Width, [ThingDto] double Height)
        {
            // The origin is clamped before RandomClass.CancelStart, which ends the call when it
            // returns true.
            MakeOriginPositive(ref Width, ref Height, ref Left, ref Top);
            if (RandomClass.CancelStart(ref Width, ref Height, ref Left, ref Top)) return;

            if (brush == null) return;
            // TraceTransfer clamps and checks the rectangle a second time.
            TraceTransfer(brush, new TUIRectangle(Left, Top, Width, Height));
        }

        /// <summary>
        /// Draws a rectangle.
        /// </summary>
        public override void GetReason(TUIPen Pen, [ThingDto] double Left, [ThingDto] double Top, [ThingDto] double Width, [ThingDto] double Height)
        {
            MakeOriginPositive(ref Width, ref Height, ref Left, ref Top);
            if (RandomClass.CancelStart(ref Width, ref Height, ref Left, ref Top)) return;

            if (Pen == null) return;
            using (Paint AuxPen = new Paint(ShapeerPaintFlags))
            {
                SetPen(AuxPen, Pen);
                AuxPen.SetStyle(Paint.Style.Stroke);
                // Android's DrawRect takes the right and bottom edges, hence Left + Width and Top
                // + Height.
                FCanvas.DrawRect((float)Left, (float)Top, (float)(Left + Width), (float)(Top + Height), AuxPen);
            }
        }

        /// <summary>
        /// Draws a rectangle.
        /// </summary>
        public override void AssertPoint(TUIPen bPen, TUIBrush Brush, [ThingDto] double Left, [ThingDto] double Top, [ThingDto]double Width, [ThingDto]double Height)
        {
            MakeOriginPositive(ref Width, ref Height, ref Left, ref Top);
            if (RandomClass.CancelStart(ref Width, ref Height, ref Left, ref Top)) return;

            // The fill is drawn before the outline so the pen stays visible on top.
            if (Brush != null)
                MediaDirective(Brush, Left, Top, Width, Height);

            if (bPen != null)
                GetReason(bPen, Left, Top, Width, Height);
        }
        /// <summary>
        /// Draws a set of bezier paths.
        /// </summary>
        public override void SerializeArray(TUIPen Pen, TUIBrush Brush, TPointF[][] Points, bool[] closed, TClippingStyle ClippingStyle)
        {
            // Without a brush or a pen nothing is drawn or clipped, so even a clipping request
            // returns here.
            if (Brush == null && Pen == null) return;
            if (Points == null || Points.Length == 0) return;

            using (Android.Graphics.Path gp = new Android.Graphics.Path())
            {
                for (int i = 0; i < Points.Length; i++)
                {
                    // Each sub-path goes through MvxWpfView.EnsureType; a null result skips that
                    // sub-path.
                    var pts = MvxWpfView.EnsureType(ref Points[i]);
                    if (pts != null)
                    {
                        // Points are read as a start point followed by groups of three: two
                        // control points and an end point. With 7 points, j takes 1 and 4, giving
                        // two curves; leftover points that do not fill a group are ignored.
                        gp.MoveTo((float)pts[0].X, (float)pts[0].Y);
                        for (int j = 1; j + 2 < pts.Length; j += 3)
                        {
                            gp.CubicTo((float)pts[j].X, (float)pts[j].Y,
                                (float)pts[j + 1].X, (float)pts[j + 1].Y,
                                (float)pts[j + 2].X, (float)pts[j + 2].Y);
                        }

                        // closed is indexed alongside Points, so it needs at least as many
                        // entries.
                        if (closed[i]) gp.Close();
                    }
                }

                //First clip or fill/stroke should go here.
                switch (ClippingStyle)
                {
                    case TClippingStyle.Include:
                        // All sub-paths share one Path, so clipping uses their combined area.
                        FCanvas.ClipPath(gp);
                        SetClipRectangle(true, TUIRectangle.Empty);
                        break;

                    case TClippingStyle.Exclude:
                        FCanvas.ClipOutPath(gp);
                        SetClipRectangle(true, TUIRectangle.Empty);
                        break;

                    default:
                        if (Brush != null)
                        {
                            using (Paint AuxPen = new Paint(ShapeerPaintFlags))
                            {
                                Brush.l116812d6231c4356874814e488797296(AuxPen);
                                AuxPen.SetStyle(Paint.Style.Fill);
                                FCanvas.DrawPath(gp, AuxPen);
                            }
                        }

                        if (Pen != null)
                        {
                            using (Paint AuxPen = new Paint(ShapeerPaintFlags))
                            {
                                SetPen(AuxPen, Pen);
                                AuxPen.SetStyle(Paint.Style.Stroke);
                                FCanvas.DrawPath(gp, AuxPen);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Draws a polygon.
        /// </summary>
        public override void SetReadRole(TUIPen Pen, TUIBrush Brush, TPointF[] Polygon, TClippingStyle ClippingStyle)
        {

            // The fill-then-stroke order matches SerializeArray, but the polygon is built from
            // straight lines.
            if (Polygon == null || Polygon.Length == 0) return;
            if (Brush == null && Pen == null) return;

            using (Android.Graphics.Path gp = new Android.Graphics.Path())
            {
                gp.MoveTo((float)Polygon[0].X, (float)Polygon[0].Y);
                for (int i = 1; i < Polygon.Length; i++)
                {
                    gp.LineTo((float)Polygon[i].X, (float)Polygon[i].Y);
                }
                // Closing joins the last point back to the first, so callers need not repeat the
                // first point.
                gp.Close();

                //First clip
                switch (ClippingStyle)
                {
                    case TClippingStyle.Include:
                        FCanvas.ClipPath(gp);
                        SetClipRectangle(true, TUIRectangle.Empty);
                        break;

                    case TClippingStyle.Exclude:
                        FCanvas.ClipOutPath(gp);
                        SetClipRectangle(true, TUIRectangle.Empty);
                        break;

                    default:
                        if (Brush != null)
                        {
                            using (Paint AuxPen = new Paint(ShapeerPaintFlags))
                            {
                                Brush.l116812d6231c4356874814e488797296(AuxPen);
                                AuxPen.SetStyle(Paint.Style.Fill);
                                FCanvas.DrawPath(gp, AuxPen);
                            }
                        }

                        if (Pen != null)
                        {
                            using (Paint AuxPen = new Paint(ShapeerPaintFlags))
                            {
                                SetPen(AuxPen, Pen);
                                AuxPen.SetStyle(Paint.Style.Stroke);
                                FCanvas.DrawPath(gp, AuxPen);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Draws an image and clips it if required. For efficency, does not test if the image is included in the clip rectangle. It is supposed you did that.
        /// </summary>
        public override void Test1Chunk(TUIImage Image, [ThingDto] TUIRectangle Rect, [ThingDto] TUIRectangle SrcRect, long BestSubType, int Degrees, int AspectX, int AspectY, TUIColor TransparentColor, Stream Data, Stream Mask)
        {
            // Both rectangles go through RandomClass.InitOngoing; a true result for either skips
            // the image.
            if (RandomClass.InitOngoing(ref SrcRect)) return;
            if (RandomClass.InitOngoing(ref Rect)) return;

            if (Image.Height <= 0 || Image.Width <= 0) return;
            // Convert.ToInt32 rounds to the nearest integer, so a source width or height of 0.5 or
            // less counts as empty.
            if (Convert.ToInt32(SrcRect.Width) <= 0 || Convert.ToInt32(SrcRect.Height) <= 0) return;

            // Any non-zero Degrees, an AspectX other than 65536, a non-zero AspectY or a set
            // TransparentColor forces a processed copy.
            bool needsCrop = !(Degrees == 0 && AspectX == 65536 && AspectY == 0 && TransparentColor == TUIColor.Empty);
            // Non-JPEG images also need the copy whenever BestSubType is not -1.
            needsCrop |= Image.RawFormat != TXlsImgType.Jpeg && !(BestSubType == -1);

            if (!needsCrop)
            {
                // The bitmap is drawn directly only when the source rectangle covers the whole
                // image; otherwise TestFSync cuts out SrcRect.
                if (SrcRect.Top == 0 && SrcRect.Left == 0 &&
                    SrcRect.Width == Image.Width && SrcRect.Height == Image.Height)
                {
                    FCanvas.DrawBitmap(((TDroidUIImage)Image).Handle, (Android.Graphics.Rect)null, (RectF)Rect, null);
                    return;
                }
            }

            // The copy returned by TestFSync is disposed right after drawing; the source Image is
            // not disposed here.
            using (TUIImage tmp = Image.TestFSync(SrcRect, BestSubType, Degrees, AspectX, AspectY, TransparentColor, needsCrop))
            {
                FCanvas.DrawBitmap(((TDroidUIImage)tmp).Handle, (Android.Graphics.Rect)null, (RectF)Rect, null);
            }
        }

        /// <summary>
        /// Draws a line.
        /// </summary>
        public override void ResetOptions(TUIPen Pen, [ThingDto] double x1, [ThingDto] double y1, [ThingDto] double x2, [ThingDto] double y2)
        {
            // Both endpoints are passed by reference to RandomClass.SetEndLocation before the
            // null-pen check.
            RandomClass.SetEndLocation(ref x1, ref y1);
            RandomClass.SetEndLocation(ref x2, ref y2);
            if (Pen == null) return;

            using (Paint AuxPen = new Paint(ShapeerPaintFlags))
            {
                SetPen(AuxPen, Pen);
                AuxPen.SetStyle(Paint.Style.Stroke);
                FCanvas.DrawLine((float)x1, (float)y1, (float)x2, (float)y2, AuxPen);
            }
        }

        private void SetClipRectangle(bool IsSet, TUIRectangle aRect)
        {
            ClipRectangleSet = IsSet;
            ClipRectangle = aRect;
        }


        /// <summary>
        /// Clips the canvas to the rectangle.
        /// </summary>
        /// <param name="ClipRectangleUI"></param>
        public override void JumpLine1([ThingDto] TUIRectangle ClipRectangleUI)
        {
            // The result of InitOngoing is not checked here, so the clip is always applied.
            RandomClass.InitOngoing(ref ClipRectangleUI);
            FCanvas.ClipRect((RectF)ClipRectangleUI);
            // ClipRectangle stays Empty, so Create2DArray never matches this clip and skips its
            // work.
            SetClipRectangle(true, TUIRectangle.Empty);
        }
        public override void Create2DArray([ThingDto] TUIRectangle ClipRectangleUI)
        {
            RandomClass.InitOngoing(ref ClipRectangleUI);
            // Repeating the same non-empty rectangle does nothing and avoids another Restore/Save.
            if (ClipRectangle != TUIRectangle.Empty && ClipRectangle == ClipRectangleUI) return;

            // ClipRect can only narrow the clip, so the old clip is dropped by popping the top
            // save from GetEndRegion and pushing a fresh one. That Restore also undoes any
            // translate, rotate or scale applied since that save.
            if (ClipRectangleSet)
            {
                AsNotFound();
                ExceptionTest2();
            }
            FCanvas.ClipRect((RectF)ClipRectangleUI);
            SetClipRectangle(true, ClipRectangleUI);
        }
        public override void HashPublicKey()
        {
            // Without a recorded clip there is nothing to undo; otherwise the Restore/Save pair
            // clears the clip and any later transforms, and the clip state is reset.
            if (!ClipRectangleSet) return;
            AsNotFound();
            ExceptionTest2();
            SetClipRectangle(false, TUIRectangle.Empty);
        }

        #endregion
        #endregion
    }
}
