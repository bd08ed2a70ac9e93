/*
 * Implements the UpdateBuilder drawing surface on top of a SkiaSharp SKCanvas, turning drawing,
 * text measuring, transform and clipping calls into canvas operations. Each drawing call builds a
 * short-lived SKPaint, either from CreatePaint or from the font's MethodAttr, applies a TUIBrush
 * or TUIPen to it and disposes it afterwards. The canvas save stack is shared by two users. The
 * nested DrawBorder/Test1x2x0 pair, counted by SaveLevel, pushes and pops the outer states. The
 * clip methods use Clipped and CurrentClip to decide when a restore-and-save cycle is needed to
 * drop an earlier clip. After EnterReadLock, Canvas is null, so only Test1x2x0 still guards
 * against that.
 */
using System;

using System.IO;
using System.IO.Compression;
using FlexCel.Core;

using SkiaSharp;

namespace FlexCel.Draw
{
    #region MvxException
    internal class MvxException: UpdateBuilder
    {
        SKCanvas Canvas;
        /// <summary>
        /// Depth of nested DrawBorder calls; only the outermost DrawBorder saves and only the
        /// matching last Test1x2x0 restores.
        /// </summary>
        int SaveLevel;
        readonly bool UseAntiAlias;
        readonly bool DisposeCanvas;
        /// <summary>
        /// True once any clip has been applied since the last reset; FromNow and ComputeSum check
        /// it to decide whether a restore and save is needed to discard that clip.
        /// </summary>
        bool Clipped;
        /// <summary>
        /// Rectangle last set by FromNow, or Empty when the clip came from any other method, since
        /// such clips are not a single known rectangle.
        /// </summary>
        TUIRectangle CurrentClip;


        /// <summary>
        /// DisposeGraph decides ownership: only when it is true does EnterReadLock dispose the
        /// canvas; otherwise the caller keeps it.
        /// </summary>
        internal MvxException(SKCanvas graph, bool AntiAlias, bool DisposeGraph)
        {
            Canvas = graph;
            DisposeCanvas = DisposeGraph;
            Clipped = false;
            UseAntiAlias = AntiAlias;
            CurrentClip = TUIRectangle.Empty;
        }

        /// <summary>
        /// Paint pen
        /// </summary>
        private SKPaint CreatePaint()
        {
            // The paint has anti-aliasing only if UseAntiAlias is set and always uses high filter
            // quality; every caller wraps it in using so it is disposed after one draw.
            SKPaint paint = LeafOEM2.MarkTask(UseAntiAlias);

            return paint;
        }

        /// <summary>
        /// Close method
        /// </summary>
        public void EnterReadLock()
        {
            // The null check lets EnterReadLock be called more than once.
            if (Canvas != null)
            {
                if (DisposeCanvas)
                {
                    Canvas.Dispose();
                }
            }
            // Cleared even when the canvas is not owned, so this object no longer refers to it.
            Canvas = null;
        }

        # region UpdateBuilder

        /// <summary>
        /// Saves the canvas state.
        /// </summary>
        public override void DrawBorder()
        {
            // Nesting example: DrawBorder three times then Test1x2x0 three times gives SaveLevel
            // 1,2,3,2,1,0, so only the first call saves and only the last restores.
            SaveLevel++;
            if (SaveLevel > 1) return;

            // Two states are pushed; FromNow and ComputeSum pop and re-push only the top one to
            // drop clips, so the state saved by the first push stays intact.
            LogonUser();
            LogonUser();
            base.DrawBorder();
        }

        /// <summary>
        /// Restores the canvas state.
        /// </summary>
        public override void Test1x2x0()
        {
            SaveLevel--;
            // Only the call that brings SaveLevel back to zero pops the two states pushed by
            // DrawBorder.
            if (SaveLevel != 0) return;

            // Skipped after EnterReadLock has cleared the canvas, but SaveLevel is still
            // decremented above.
            if (Canvas != null)
            {
                AddFieldRVA();
                AddFieldRVA();
            }
            base.Test1x2x0();
        }

        public override TUIRectangle Filters
        {
            get
            {
                // Empty after clips made by AskUser, OnConnected, ClosePopup or FindValueIndex,
                // because those store no rectangle.
                return CurrentClip;
            }
        }

        public override void AddBeforeStart(double x, double y, double angle)
        {
            // Returns early without rotating when GtkExtensions.FindNextTool reports true for the
            // pivot point.
            if (GtkExtensions.FindNextTool(x, y)) return;
            // Translate, rotate, translate back turns the canvas around (x, y) instead of the
            // origin; the angle is negated because Skia's positive degrees turn clockwise on its
            // y-down canvas.
            Canvas.Translate((float)x, (float)y);
            Canvas.RotateDegrees((float)(-angle));
            Canvas.Translate((float)(-x), (float)(-y));
        }

        public override TPointF SendFile(TPointF point)
        {
            GtkExtensions.Reconnect(ref point);
            // Affine mapping through the total matrix, perspective terms ignored: with ScaleX =
            // ScaleY = 2, TransX = 10, TransY = 5 and no skew, (3, 4) maps to (16, 13).
            SKMatrix m = Canvas.TotalMatrix;
            return new TPointF(m.ScaleX * point.X + m.SkewX * point.Y + m.TransX, m.SkewY * point.X + m.ScaleY * point.Y + m.TransY);
        }

        public override double[] UpdateCaret()
        {
            SKMatrix m = Canvas.TotalMatrix;
            // Ordered as the x column (ScaleX, SkewY), then the y column (SkewX, ScaleY), then
            // translation, matching the formula used in SendFile.
            return new double[] { m.ScaleX, m.SkewY, m.SkewX, m.ScaleY, m.TransX, m.TransY };
        }

        public override void Script(double scaleX, double scaleY)
        {
            Canvas.Scale((float)scaleX, (float)scaleY);
        }

        public override void CountEnum(double originX, double originY, double scaleX, double scaleY)
        {
            // Scales around (originX, originY), which stays fixed: with origin (10, 10) and scale
            // 2, the point (15, 10) lands on (20, 10).
            Canvas.Translate((float)originX, (float)originY);
            Canvas.Scale((float)scaleX, (float)scaleY);
            Canvas.Translate((float)(-originX), (float)(-originY));
        }

        public override void LogonUser()
        {
            // Every LogonUser must be balanced by an AddFieldRVA so the canvas state stack stays
            // in step with SaveLevel and the clip logic.
            Canvas.Save();
        }
        public override void AddFieldRVA()
        {
            Canvas.Restore();
        }

        /// <summary>
        /// Copies colour, width, dash pattern, cap, join and miter from the pen; cap or join values
        /// outside the listed cases, and a negative MiterLimit, leave the paint's existing setting.
        /// </summary>
        private void ApplyPen(SKPaint paint, TUIPen pen)
        {
            paint.Color = (SKColor)pen.Color;
            paint.StrokeWidth = (float)pen.Width;

            if (pen.DashStyle != TUIDashStyle.Solid)
            {
                // The dash intervals come from VNodeInfo.BindProperty for the pen's style, width
                // and cap, with phase 0 so every dash starts at the beginning of the pattern.
                using (SKPathEffect pe = SKPathEffect.CreateDash(VNodeInfo.BindProperty(pen.DashStyle, pen.Width, pen.LineCap, true), 0))
                {
                    paint.PathEffect = pe;
                }
            }

            switch (pen.LineCap)
            {
                case TLineCap.Round:
                    paint.StrokeCap = SKStrokeCap.Round;
                    break;
                case TLineCap.Square:
                    paint.StrokeCap = SKStrokeCap.Square;
                    break;
                case TLineCap.Flat:
                    paint.StrokeCap = SKStrokeCap.Butt;
                    break;
            }

            switch (pen.LineJoin)
            {
                case TLineJoin.Round:
                    paint.StrokeJoin = SKStrokeJoin.Round;
                    break;
                case TLineJoin.Bevel:
                    paint.StrokeJoin = SKStrokeJoin.Bevel;
                    break;
                case TLineJoin.Miter:
                    paint.StrokeJoin = SKStrokeJoin.Miter;
                    break;
            }

            if (pen.MiterLimit >= 0) paint.StrokeMiter = (float)pen.MiterLimit;
        }

        public override void ContainsTime(FragmentData text, TUIFont font, TUITextDecoration decoration, TUIBrush backBrush, ref double x, double y, bool rtl, double width, TransformData DrawFormat)
        {
            // Fill-only text: forwards with a null pen, so TestRemove draws only the brush pass.
            TestRemove(text, font, decoration, null, backBrush, ref x, y, rtl, width, DrawFormat);
        }

        public override void TestRemove(FragmentData text, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush backBrush, ref double x, double y, bool rtl, double width, TransformData DrawFormat)
        {
            double startX = x;
            // y is treated as the bottom of the text line, so the baseline sits one font descent
            // above it.
            double baseline = y - font.FontDescent();
            double txtWidth = CheckIndex(text, font, new TPointF(x, baseline), DrawFormat).Width;
            // When rtl is set, the caller's x advances by the signed width from FindMaster, which
            // moves left for right-to-left reading order.
            if (rtl) x = x + FindMaster(txtWidth, text.FindMin());
            if (text.FindMin() == TFlxReadingOrder.RightToLeft)
            {
                // Right-to-left text is right-aligned in the box: x = 100, width = 80 and txtWidth
                // = 50 give startX = 130.
                startX = startX + width - txtWidth;
            }

            if (GtkExtensions.FindNextTool(startX, baseline)) return;

            // Newlines are replaced by '\0' before drawing.
            string textToDraw = text.UseGrouping.Value.Replace('\n', '\0');
            TSkiaUIFont f = (TSkiaUIFont)font;
            using (SKPaint paint = f.MethodAttr(UseAntiAlias))
            {
                // Fill pass first, stroke pass second; the decoration is drawn once, with the fill
                // paint when there is no pen, otherwise with the stroked paint.
                if (backBrush != null)
                {
                    backBrush.ParseEmptyText(paint);
                    paint.IsStroke = false;
                    Canvas.DrawText(textToDraw, (float)startX, (float)baseline, paint);
                    if (pen == null) DrawDecoration(decoration, startX, baseline, txtWidth, paint, f);
                    // Removes the brush's shader so the stroke pass, which reuses this paint,
                    // draws in the pen colour.
                    paint.Shader = null;
                }

                if (pen != null)
                {
                    ApplyPen(paint, pen);
                    paint.IsStroke = true;
                    Canvas.DrawText(textToDraw, (float)startX, (float)baseline, paint);
                    DrawDecoration(decoration, startX, baseline, txtWidth, paint, f);
                }
            }
        }

        private void DrawDecoration(TUITextDecoration decoration, double x, double baseline, double width, SKPaint fill, TSkiaUIFont f)
        {
            // Font metrics are read from the paint that is about to draw the lines, and its
            // StrokeWidth is set to the underline thickness.
            if (decoration.IsEmpty) return;

            fill.GetFontMetrics(out SKFontMetrics fMetrics, 0);
            float uthick = GetLineThickness(f, fMetrics.UnderlineThickness); 
            fill.StrokeWidth = uthick;
            // Skia's descent is positive below the baseline, so the default offset is negative and
            // puts the line below it: Descent 4 and thickness 1 give -1.75, and a single underline
            // is drawn at baseline + 2.25.
            double underlineOffset = -fMetrics.Descent / 2 + uthick / 4;
            if (fMetrics.UnderlinePosition != null)
            {
                if (fMetrics.UnderlinePosition.Value > 0)
                {
                    // A positive underline position reported by the font replaces the computed
                    // default.
                    underlineOffset = -fMetrics.UnderlinePosition.Value;
                }
            }

            switch (decoration.Underline)
            {
                case TUIUnderline.Single:
                    DrawDecorationLine(x, baseline, width, fill, underlineOffset - uthick / 2, 0);
                    break;

                case TUIUnderline.Double:
                    // Double underline: DrawDecorationLine draws two lines one thickness above and
                    // below this centre.
                    DrawDecorationLine(x, baseline, width, fill, underlineOffset - uthick / 4, uthick);
                    break;
            }

            if (decoration.Strikeout == TUIStrikeout.Single)
            {
                // Moves up from the underline by half of (|Ascent| - |Descent|) to put the
                // strikeout near the middle of the glyphs.
                double offset = underlineOffset - uthick / 2 + (-Math.Abs(fMetrics.Descent) + Math.Abs(fMetrics.Ascent)) / 2;
                DrawDecorationLine(x, baseline, width, fill, offset, 0);
            }
        }

        private void DrawDecorationLine(double x, double baseline, double txtWidth, SKPaint fill, double underlineOffset, double offset2)
        {
            // A positive offset draws above the baseline because canvas y grows downward.
            Canvas.DrawLine((float)x, (float)(baseline - underlineOffset - offset2), (float)(x + txtWidth), (float)(baseline - underlineOffset - offset2), fill);

            // A zero offset2 means a single line; otherwise the second line mirrors the first
            // around the same centre.
            if (offset2 != 0)
            {
                Canvas.DrawLine((float)x, (float)(baseline - underlineOffset + offset2), (float)(x + txtWidth), (float)(baseline - underlineOffset + offset2), fill);
            }
        }

        private float GetLineThickness(TSkiaUIFont font, float? thickness)
        {
            // A missing or non-positive font thickness falls back to size / 14 + 0.1, so a
            // 14-point font gets 1.1.
            if (thickness != null && thickness.Value > 0) return (float)(thickness.Value);
            return (float)(font.SizeInPoints / 14 + 0.1);
        }

        public override TUISize CheckIndex(FragmentData text, TUIFont font, TPointF point, TransformData DrawFormat)
        {
            GtkExtensions.Reconnect(ref point);

            // Null or empty text measures as 0 by 0 without creating a paint.
            if (string.IsNullOrEmpty(text.UseGrouping.Value.Replace('\n', '\0'))) 
                return new TUISize(0, 0);

            TSkiaUIFont skiaFont = (TSkiaUIFont)font;
            using (SKPaint paint = skiaFont.MethodAttr(UseAntiAlias))
            {
                double width = paint.MeasureText(text.UseGrouping.Value);
                SKFontMetrics fm = paint.FontMetrics;

                // Height is ascent plus descent plus leading; Skia's ascent is negative, so Ascent
                // -10, Descent 3 and Leading 1 give 14.
                return new TUISize(width, -fm.Ascent + fm.Descent + fm.Leading);
            }


        }

        public override TUISize StartManually(FragmentData text, TUIFont font, TransformData DrawFormat)
        {
            // With no text, the placeholder FragmentData.TextSearch is measured to get a line
            // height, and the width is forced to 0.
            if (text == null || text.ExtraParsers == 0)
            {
                TUISize Ret1 = EditableRoot(FragmentData.TextSearch, font, DrawFormat);
                Ret1.Width = 0;
                return Ret1;
            }
            else
            {
                return EditableRoot(text, font, DrawFormat);
            }
        }

        /// <summary>
        /// Measures a text starting at 0,0. - do not apply rotation or indents or any other format flag.
        /// </summary>
        /// <param name="text">Text to Measure.</param>
        /// <param name="font">Font.</param>
        /// <param name="DrawFormat">Do not apply rotations or indentations here, just formatting flags for the base texFormat parameter, or null.</param>
        /// <returns></returns>
        public override TUISize EditableRoot(FragmentData text, TUIFont font, TransformData DrawFormat)
        {
            return CheckIndex(text, font, new TPointF(0, 0), DrawFormat);
        }

        public override double FindMaster(double width, TFlxReadingOrder readingOrder)
        {
            // Signed advance: right-to-left order returns the negated width so callers can add it
            // to x in either direction.
            if (readingOrder == TFlxReadingOrder.RightToLeft) return -width;
            return width;
        }

        public override bool OnMono
        {
            get { return false; }
        }

        public override double GetEndOffset(TUIFont font)
        {
            return font.FontDescent();
        }

        public override double GetLogPattern(TUIFont font)
        {
            return font.FontLinespacing();
        }

        /// <summary>
        /// Draws a polygon through the given points.
        /// </summary>
        /// <param name="pen">Pen to draw the line.</param>        
        /// <param name="Coords">Points of the Lines</param>
        public override void ToSpeakString(TUIPen pen, TPointF[] Coords)
        {
            // Needs a pen and at least two points; Polygon mode joins consecutive points with
            // segments and does not close the shape.
            if (pen == null || Coords == null || Coords.Length <= 1) return;
            using (SKPaint paint = CreatePaint())
            {
                ApplyPen(paint, pen);
                paint.IsStroke = true; 
                Canvas.DrawPoints(SKPointMode.Polygon, CsvLayout.SerializeValue(Coords), paint);
            }
        }

        /// <summary>
        /// Normalizes a box with negative extent: x = 10 and width = -4 become x = 6 and width = 4;
        /// height and y work the same way.
        /// </summary>
        internal static void MemberIsHidden(ref double x, ref double y, ref double width, ref double height)
        {
            if (width < 0)
            {
                width = -width;
                x = x - width;
            }
            if (height < 0)
            {
                height = -height;
                y = y - height;
            }
        }

        /// <summary>
        /// Fills a rectangle
        /// </summary>
        /// <param name="brush">Brush to Fill with.</param>
        /// <param name="rectangle">Rectangle to Fill</param>
        public override void AlternateText(TUIBrush brush, TUIRectangle rectangle)
        {
            // Negative sizes are normalized first; nothing is drawn when GtkExtensions.Upload
            // returns true or when the brush is null.
            rectangle.MakePositive();
            if (GtkExtensions.Upload(ref rectangle)) return;
            if (brush != null)
            {
                using (SKPaint paint = CreatePaint())
                {
                    brush.ParseEmptyText(paint);
                    paint.IsStroke = false;
                    Canvas.DrawRect((SKRect)rectangle, paint);
                }
            }
        }

        /// <summary>
        /// None fills like AlternateText; Include intersects the clip with the rectangle and
        /// Exclude subtracts it, without painting.
        /// </summary>
        public override void AskUser(TUIBrush brush, TUIRectangle rectangle, TClippingStyle FillMode)
        {
            if (FillMode == TClippingStyle.None)
            {
                AlternateText(brush, rectangle);
                return;
            }

			rectangle.MakePositive();
            if (GtkExtensions.Upload(ref rectangle)) return;
            // In clip modes the brush is not painted, yet a null brush still skips the clipping.
            if (brush == null) return;
            if (FillMode == TClippingStyle.Include)
            {
                Canvas.ClipRect((SKRect)rectangle, SKClipOperation.Intersect);
                // Records the clip with an Empty rectangle so FromNow never treats it as a match
                // for a later rectangle.
                SetClip(true, TUIRectangle.Empty);
            }
            else if (FillMode == TClippingStyle.Exclude)
            {
                Canvas.ClipRect((SKRect)rectangle, SKClipOperation.Difference);
                SetClip(true, TUIRectangle.Empty);
            }
        }

        public override void DoRound(TUIBrush brush, double x1, double y1, double x2, double y2)
        {
            // The last two arguments are treated as width and height here and when building the
            // rectangle.
            MemberIsHidden(ref x1, ref y1, ref x2, ref y2);
            if (GtkExtensions.Comment(ref x1, ref y1, ref x2, ref y2)) return;
            if (brush == null) return;
            AlternateText(brush, new TUIRectangle(x1, y1, x2, y2));
        }

        public override void GetAtIndex(TUIPen pen, double x1, double y1, double x2, double y2)
        {
            MemberIsHidden(ref x1, ref y1, ref x2, ref y2);
            if (GtkExtensions.Comment(ref x1, ref y1, ref x2, ref y2)) return;
            if (pen == null) return;
            using (SKPaint paint = CreatePaint())
            {
                ApplyPen(paint, pen);
                paint.IsStroke = true;

                // SKRect.Create takes x, y, width and height, which matches the normalized values
                // from MemberIsHidden.
                Canvas.DrawRect(SKRect.Create((float)x1, (float)y1, (float)x2, (float)y2), paint);
            }
        }

        public override void CheckOut(TUIPen pen, TUIBrush brush, double x1, double y1, double x2, double y2)
        {
            MemberIsHidden(ref x1, ref y1, ref x2, ref y2);
            if (GtkExtensions.Comment(ref x1, ref y1, ref x2, ref y2)) return;
            // Fill is drawn before outline, so the stroke stays on top.
            if (brush != null) DoRound(brush, x1, y1, x2, y2);
            if (pen != null) GetAtIndex(pen, x1, y1, x2, y2);
        }

        /// <summary>
        /// Draws a polygon path
        /// </summary>
        /// <param name="pen">Pen to draw the line</param>
        /// <param name="brush">Brush to Fill</param>
        /// <param name="paths">Points of each path.</param>
        /// <param name="closed">True for each path that should be closed.</param>
        /// <param name="mode">Clipping style.</param>
        public override void OnConnected(TUIPen pen, TUIBrush brush, TPointF[][] paths, bool[] closed, TClippingStyle mode)
        {
            // Each path yields one subpath. Entries for which TextEngine.GetOutMidColor returns
            // null are skipped, and closed must have at least as many entries as paths.
            if (brush == null && pen == null) return;            
			if (paths == null || paths.Length == 0) return;
            
            using (SKPath path = new SKPath())
            {
                for (int i = 0; i < paths.Length; i++)
                {
                    TPointF[] bezier = TextEngine.GetOutMidColor(ref paths[i]);
                    if (bezier != null)
                    {
                        path.MoveTo((float)bezier[0].X, (float)bezier[0].Y);
                        // After the start point, points are read in groups of three, two controls
                        // and an end, per cubic segment; a trailing group with fewer than three
                        // points is ignored.
                        for (int b = 1; b + 2 < bezier.Length; b += 3)
                        {
                            path.CubicTo((float)bezier[b].X, (float)bezier[b].Y, (float)bezier[b + 1].X, (float)bezier[b + 1].Y, (float)bezier[b + 2].X, (float)bezier[b + 2].Y);
                        }
                        if (closed[i]) path.Close();
                    }
                }

                // Clip modes set the clip and return without painting.
                if (mode == TClippingStyle.Include)
                {
                    Canvas.ClipPath(path, SKClipOperation.Intersect);
                    SetClip(true, TUIRectangle.Empty);
                    return;
                }
                else if (mode == TClippingStyle.Exclude)
                {
                    Canvas.ClipPath(path, SKClipOperation.Difference);
                    SetClip(true, TUIRectangle.Empty);
                    return;
                }

                if (brush != null)
                {
                    using (SKPaint paint = CreatePaint())
                    {
                        brush.ParseEmptyText(paint);
                        paint.IsStroke = false;
                        Canvas.DrawPath(path, paint);
                    }
                }
                if (pen != null)
                {
                    using (SKPaint paint = CreatePaint())
                    {
                        ApplyPen(paint, pen);
                        paint.IsStroke = true;
                        Canvas.DrawPath(path, paint);
                    }
                }

            }
        }

        /// <summary>
        /// Draws a polygon
        /// </summary>
        /// <param name="pen">Pen to draw the line</param>
        /// <param name="brush">Brush to Fill</param>
        /// <param name="points">Points of the polygon.</param>
        /// <param name="FillMode">Clipping style.</param>
        public override void ClosePopup(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle FillMode)
        {
            // The path is not closed explicitly; Skia closes it implicitly when filling, while the
            // stroke stays open.
            if (points == null || points.Length == 0) return;
            if (brush == null && pen == null) return;

            using (SKPath path = new SKPath())
            {
                path.MoveTo((float)points[0].X, (float)points[0].Y);
                for (int i = 1; i < points.Length; i++)
                {
                    path.LineTo((float)points[i].X, (float)points[i].Y);
                }

                if (FillMode == TClippingStyle.Include)
                {
                    Canvas.ClipPath(path, SKClipOperation.Intersect);
                    SetClip(true, TUIRectangle.Empty);
                    return;
                }
                else if (FillMode == TClippingStyle.Exclude)
                {
                    Canvas.ClipPath(path, SKClipOperation.Difference);
                    SetClip(true, TUIRectangle.Empty);
                    return;
                }

                if (brush != null)
                {
                    using (SKPaint paint = CreatePaint())
                    {
                        brush.ParseEmptyText(paint);
                        paint.IsStroke = false;
                        Canvas.DrawPath(path, paint);
                    }
                }
                if (pen != null)
                {
                    using (SKPaint paint = CreatePaint())
                    {
                        ApplyPen(paint, pen);
                        paint.IsStroke = true;
                        Canvas.DrawPath(path, paint);
                    }
                }

            }
        }

        public override void SortChildren(TUIImage image, TUIRectangle destRect, TUIRectangle srcRect, long formatId, int limitR, int limitG,  int limitB, TUIColor transparentColor, Stream imageData)
        {
            if (GtkExtensions.Upload(ref srcRect)) return;
            if (GtkExtensions.Upload(ref destRect)) return;
            if (image.Height <= 0 || image.Width <= 0) return;
            if (Convert.ToInt32(srcRect.Width) <= 0 || Convert.ToInt32(srcRect.Height) <= 0) return;

            // Any colour adjustment, a transparent colour, or a non-JPEG image with a formatId
            // other than -1 forces drawing through a derived image.
            bool isCrop = (limitR != 0 || limitG != 65536 || limitB != 0 || transparentColor != TUIColor.Empty);
            isCrop |= (image.RawFormat != TXlsImgType.Jpeg && formatId != -1);
            // The bitmap is drawn directly only when nothing is adjusted and srcRect covers the
            // whole image.
            if (!isCrop && srcRect.Top == 0 && srcRect.Left == 0 && srcRect.Width == image.Width && srcRect.Height == image.Height)
            {
                using (SKPaint paint = CreatePaint())
                {
                    Canvas.DrawBitmap((image as TSkiaUIImage).Handle, (SKRect)destRect, paint);
                }
            }
            else
            {
                // image.CharArray builds the cropped or adjusted image, which is disposed right
                // after drawing.
                using (TUIImage img = image.CharArray(srcRect, formatId, limitR, limitG, limitB, transparentColor, isCrop))
                {
                    using (SKPaint paint = CreatePaint())
                    {
                        Canvas.DrawBitmap((img as TSkiaUIImage).Handle, (SKRect)destRect, null);
                    }
                }

            }
        }

        public override void GetSaveSize(TUIPen pen, double x1, double y1, double x2, double y2)
        {
            // Both endpoints pass through GtkExtensions.IsSymbolFont before the line is drawn from
            // (x1, y1) to (x2, y2).
            GtkExtensions.IsSymbolFont(ref x1, ref y1);
            GtkExtensions.IsSymbolFont(ref x2, ref y2);
            if (pen == null) return;
            using (SKPaint paint = CreatePaint())
            {
                ApplyPen(paint, pen);
                paint.IsStroke = true;

                Canvas.DrawLine((float)x1, (float)y1, (float)x2, (float)y2, paint);
            }
        }
        #endregion

        #region RenderUtil

        /// <summary>
        /// Records whether a clip is active and the rectangle used for it.
        /// </summary>						
        /// <param name="clipped">True if a clip is active.</param>
        /// <param name="clipRect">Clip rectangle, or empty.</param>
        private void SetClip(bool clipped, TUIRectangle clipRect)
		{
            // Only the clip methods write these fields, keeping FromNow's shortcut and
            // ComputeSum's reset consistent.
            Clipped = clipped;
            CurrentClip = clipRect;
		}

        /// <summary>
        /// Sets the clip region of the current IxlsRender. The final clip region is the combination of the two.
        /// </summary>
        /// <param name="rectangle">The rectangule to add to the region.</param>
        public override void FindValueIndex(TUIRectangle rectangle)
        {
            // Intersection can only shrink the current clip; CurrentClip becomes Empty because the
            // region is no longer one known rectangle.
            GtkExtensions.Upload(ref rectangle);
            Canvas.ClipRect((SKRect)rectangle, SKClipOperation.Intersect);
            SetClip(true, TUIRectangle.Empty);
        }

        /// <summary>
        /// Sets the clipping region of the renderer. The current clipping is discarted and a new clip region is created..
        /// </summary>						
        /// <param name="rectangle">The new clipping Rectangle of the render</param>
        public override void FromNow(TUIRectangle rectangle)
        {
            GtkExtensions.Upload(ref rectangle);
            // Setting the same rectangle again is skipped, which is only possible after an earlier
            // FromNow.
            if (CurrentClip != TUIRectangle.Empty && CurrentClip == rectangle) return;
            if (Clipped)
            {
                // Pops to the top state pushed by DrawBorder and saves it again, discarding the
                // previous clip before the new one is applied.
                AddFieldRVA();
                LogonUser();
            }
			Canvas.ClipRect((SKRect)rectangle, SKClipOperation.Intersect);
            SetClip(true, rectangle);
        }

        public override void ComputeSum()
        {
            // Does nothing unless a clip was applied; otherwise it drops the clip through a
            // restore and save, as FromNow does.
            if (!Clipped) return;
            AddFieldRVA();
            LogonUser();
            SetClip(false, TUIRectangle.Empty);
        }
        #endregion

    }
    #endregion
}
