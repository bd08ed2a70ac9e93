/*
 * Implements TBaseGraphics on a SkiaSharp canvas: it draws lines, rectangles, polygons, Bézier
 * paths, text with underline and strikeout, and images. Each drawing call builds a new paint
 * through GetPaint and configures it from a FlexCel pen (SetPen) or brush. Transforms and clips
 * act directly on the canvas and its save/restore stack. The outermost CreateSFormat pushes two
 * save levels, and DestroySFormat pops them. SetClipReplace and ResetClip drop an earlier clip by
 * restoring and re-saving the top level. Fill calls given an Include or Exclude clipping style
 * change the clip instead of drawing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using FlexCel.Core;
using FlexCel.Draw;
using System.IO;
using SkiaSharp;

namespace FlexCel.Draw
{
    internal class VpathSym32 : TBaseGraphics
    {
        /// <summary>
        /// Target canvas. FindFieldInfo sets it to null.
        /// </summary>
        SKCanvas _Canvas;

        /// <summary>
        /// Nesting depth of CreateSFormat/DestroySFormat. Only the outermost pair saves or restores
        /// the canvas.
        /// </summary>
        int _SFormatLevel;

        private readonly bool _AntiAlias;
        /// <summary>
        /// When true, FindFieldInfo disposes the canvas instead of only dropping the reference.
        /// </summary>
        private readonly bool _OwnsCanvas;

        /// <summary>
        /// True once any clip has been applied since the last reset. It decides whether
        /// SetClipReplace and ResetClip must restore and re-save to drop that clip.
        /// </summary>
        private bool _HasClip;
        /// <summary>
        /// Holds a rectangle only when the last clip came from SetClipReplace. Intersect, exclude
        /// and path clips store Empty, so a later SetClipReplace cannot skip its work.
        /// </summary>
        private TUIRectangle _CurrentClip;

        internal VpathSym32(SKCanvas Canvas, bool AntiAlias, bool OwnsCanvas)
        {
            this._Canvas = Canvas;
            _OwnsCanvas = OwnsCanvas;

            _HasClip = false;
            this._AntiAlias = AntiAlias;
            _CurrentClip = TUIRectangle.Empty;
        }



        /// <summary>
        /// Each call returns a new paint, which callers dispose with using.
        /// </summary>
        private SKPaint GetPaint()
        {
            return Output2.ReloadState(_AntiAlias);
        }



        /// <summary>
        /// Releases the canvas, disposing it only when this instance owns it. A second call finds
        /// null and only clears the field again.
        /// </summary>
        public void FindFieldInfo()
        {
            if (this._Canvas != null)
            {
                if (this._OwnsCanvas)
                    this._Canvas.Dispose();
            }
            this._Canvas = null;
        }

        /// <summary>
        /// Only the first nested call saves. For Create, Create, Destroy, Destroy, the first Create
        /// saves twice, the second returns, the first Destroy returns at level 1, and the last
        /// Destroy restores twice.
        /// </summary>
        public override void CreateSFormat()
        {
            _SFormatLevel++;
            if (_SFormatLevel > 1) return;

            SaveState();
            SaveState();
            base.CreateSFormat();
        }

        public override void DestroySFormat()
        {
            _SFormatLevel--;
            // Inner calls only decrement. The restores are skipped when the canvas has already
            // been released.
            if (_SFormatLevel != 0) return;

            if (this._Canvas != null)
            {
                RestoreState();
                RestoreState();
                // The two restores also removed any clip set since CreateSFormat, so the recorded
                // clip state is cleared to match.
                SetClipState(false, TUIRectangle.Empty);
            }
            base.DestroySFormat();
        }

        public override TUIRectangle ClipBounds
        {
            // Reports only the rectangle recorded by SetClipReplace. After other clip operations
            // it is Empty even though the canvas is clipped.
            get
            {
                return _CurrentClip;
            }
        }

        /// <summary>
        /// Translating to (X, Y), rotating and translating back turns drawing around that point.
        /// The angle is negated because Skia's positive degrees turn clockwise on a y-down canvas,
        /// so a positive Angle turns counterclockwise.
        /// </summary>
        public override void Rotate(double X, double Y, double Angle)
        {
            if (FlexCel.Core.PointOutside.CheckOnly(X, Y)) return;

            _Canvas.Translate((float)X, (float)Y);
            _Canvas.RotateDegrees((float)(-Angle));
            _Canvas.Translate((float)(-X), (float)(-Y));
        }

        /// <summary>
        /// Applies the canvas's current affine matrix and ignores perspective terms. With scale 2
        /// and translation 10 on both axes, (3, 4) maps to (16, 18).
        /// </summary>
        public override TPointF Transform([byval] TPointF Point)
        {
            FlexCel.Core.PointOutside.Check(ref Point);

            var Ret = _Canvas.TotalMatrix;
            return new TPointF(Ret.ScaleX * Point.X + Ret.SkewX * Point.Y + Ret.TransX, Ret.SkewY * Point.X + Ret.ScaleY * Point.Y + Ret.TransY);
        }

        public override double[] GetMatrix()
        {
            var Ret = _Canvas.TotalMatrix;
            // Order is ScaleX, SkewY, SkewX, ScaleY, TransX, TransY, so x' = m[0]x + m[2]y + m[4]
            // and y' = m[1]x + m[3]y + m[5], matching Transform.
            return [Ret.ScaleX, Ret.SkewY, Ret.SkewX, Ret.ScaleY, Ret.TransX, Ret.TransY];
        }

        public override void Scale(double ScaleX, double ScaleY)
        {
            _Canvas.Scale((float)ScaleX, (float)ScaleY);
        }
        /// <summary>
        /// Scales around (X, Y) by moving that point to the origin, scaling, and moving it back.
        /// </summary>
        public override void Scale(double X, double Y, double ScaleX, double ScaleY)
        {
            _Canvas.Translate((float)X, (float)Y);
            _Canvas.Scale((float)ScaleX, (float)ScaleY);
            _Canvas.Translate((float)-X, (float)-Y);
        }

        public override void SaveState()
        {
            _Canvas.Save();
        }

        public override void RestoreState()
        {
            _Canvas.Restore();
        }

        /// <summary>
        /// Copies color, width, dash, cap, join and miter from the pen onto the paint. Cap or join
        /// values outside the listed cases leave the paint's defaults, and a negative MiterLimit
        /// keeps the default miter.
        /// </summary>
        private static void SetPen(SKPaint Paint, TUIPen Pen)
        {
            Paint.Color = (SKColor)Pen.Color;
            Paint.StrokeWidth = (float)Pen.Width;
            if (Pen.DashStyle != TUIDashStyle.Solid)
            {
                using var Dash = SKPathEffect.CreateDash(DashCalculator.GetDashStyleFloat(Pen.DashStyle, Pen.Width, Pen.LineCap, true), 0);
                Paint.PathEffect = Dash;
            }
            switch (Pen.LineCap)
            {
                case TLineCap.Round:
                    Paint.StrokeCap = SKStrokeCap.Round;
                    break;

                case TLineCap.Square:
                    Paint.StrokeCap = SKStrokeCap.Square;
                    break;

                case TLineCap.Flat:
                    Paint.StrokeCap = SKStrokeCap.Butt;
                    break;
            }
            switch (Pen.LineJoin)
            {
                case TLineJoin.Round:
                    Paint.StrokeJoin = SKStrokeJoin.Round;
                    break;

                case TLineJoin.Bevel:
                    Paint.StrokeJoin = SKStrokeJoin.Bevel;
                    break;

                case TLineJoin.Miter:
                    Paint.StrokeJoin = SKStrokeJoin.Miter;
                    break;
            }
            if ((Pen.MiterLimit >= 0))
                Paint.StrokeMiter = (float)Pen.MiterLimit;
        }

        public override void DrawString(TTextAndUnicodeInfo Text, TUIFont Font, TUITextDecoration Decoration, TUIBrush Brush, ref double PosX, double PosY, bool AdvancePos, double Width, TUIInfo Info)
        {
            // Passes a null pen, so the text is only filled.
            DrawString(Text, Font, Decoration, null, Brush, ref PosX, PosY, AdvancePos, Width, Info);
        }

        public override void DrawString(TTextAndUnicodeInfo Text, TUIFont Font, TUITextDecoration Decoration, TUIPen Pen, TUIBrush Brush, ref double PosX, double PosY, bool AdvancePos, double Width, TUIInfo Info)
        {
            double X = PosX;
            // PosY is taken as the bottom of the text, and subtracting the font descent moves it
            // up to the baseline used by DrawText.
            double Y = PosY - Font.FontDescent();

            var SizeText = MeasureString(Text, Font, new TPointF(PosX, Y), Info).Width;
            // The advance is the measured width, negated for right-to-left text by IncX.
            if (AdvancePos)
                PosX += IncX(SizeText, Text.DefinedReadingOrder());

            // Right-to-left text is aligned to the right edge of Width. For example, with Width
            // 100 and a measured width of 40, X moves right by 60.
            if (Text.DefinedReadingOrder() == TFlxReadingOrder.RightToLeft) X += Width - SizeText;

            if (FlexCel.Core.PointOutside.CheckOnly(X, Y)) return;

            string textToDraw = Text.Text.Value.Replace("\n", "");
            var SkiaFont = (TSkiaUIFont)Font;


            using SKPaint Paint = GetPaint();
            using SKFont DrawFont = SkiaFont.OnInlineByte();
            // The brush fills the glyphs. Decorations are drawn with the fill paint only when
            // there is no pen, because otherwise the stroke pass draws them.
            if (Brush != null)
            {
                Brush.SetPaint(Paint);
                Paint.IsStroke = false;
                _Canvas.DrawText(textToDraw, (float)X, (float)Y, SKTextAlign.Left, DrawFont, Paint);

                if (Pen == null)
                    DrawDecorations(Decoration, X, Y, SizeText, DrawFont, Paint, SkiaFont);
                // The brush shader is cleared so the same paint, reused for the outline, is not
                // colored by it.
                Paint.Shader = null;
            }

            if (Pen != null)
            {
                SetPen(Paint, Pen);
                Paint.IsStroke = true;
                _Canvas.DrawText(textToDraw, (float)X, (float)Y, SKTextAlign.Left, DrawFont, Paint);

                DrawDecorations(Decoration, X, Y, SizeText, DrawFont, Paint, SkiaFont);
            }
        }

        /// <summary>
        /// Offsets are measured upward from the baseline, since lines are drawn at Y - Offset. Skia
        /// reports Descent as positive, so the default yline lies below the baseline. With Descent
        /// 4 and a line width of 1, yline is -1.75 and a single underline sits 2.25 below the
        /// baseline.
        /// </summary>
        private void DrawDecorations(TUITextDecoration Decoration, double X, double Y, double Width, SKFont Font, SKPaint Paint, TSkiaUIFont SkiaFont)
        {
            if (Decoration.IsEmpty) return;

            Font.GetFontMetrics(out var Metrics);

            float lineWidth = GetDecorationWidth(SkiaFont, Metrics.UnderlineThickness);			
            Paint.StrokeWidth = lineWidth;                        
            
            double yline = -Metrics.Descent/2 + lineWidth / 4;
            // A positive underline position reported by the font replaces the estimate.
            if (Metrics.UnderlinePosition != null)
                if (Metrics.UnderlinePosition > 0)
                    yline = -Metrics.UnderlinePosition.Value;

            switch (Decoration.Underline)
            {
                case TUIUnderline.Single:
                    DrawDecorationLine(X, Y, Width, Paint, yline - lineWidth / 2, 0);
                    break;

                case TUIUnderline.Double:
                    // Double underline draws two lines, one line width above and below the center,
                    // so they are two line widths apart.
                    DrawDecorationLine(X, Y, Width, Paint, yline - lineWidth / 4, lineWidth);
                    break;
            }

            if (Decoration.Strikeout == TUIStrikeout.Single)
            {
                // Ascent is negative in Skia. With Ascent -10, Descent 4, yline -1.75 and width 1,
                // the offset is -1.75 - 0.5 + 3 = 0.75 above the baseline.
                var Offset = yline + -lineWidth/2 + (-Math.Abs(Metrics.Descent) + Math.Abs(Metrics.Ascent))/2;
                DrawDecorationLine(X, Y, Width, Paint, Offset, 0);
            }
        }

        /// <summary>
        /// A Separation of 0 draws one line at the offset. Otherwise two lines are drawn, one
        /// Separation above and one below it.
        /// </summary>
        private void DrawDecorationLine(double X, double Y, double Width, SKPaint Paint, double Offset, double Separation)
        {
            _Canvas.DrawLine((float)X, (float)(Y - Offset - Separation), (float)(X + Width), (float)(Y - Offset - Separation), Paint);
            if (Separation  != 0)
                _Canvas.DrawLine((float)X, (float)(Y - Offset + Separation), (float)(X + Width), (float)(Y - Offset + Separation), Paint);
        }

        /// <summary>
        /// Uses the font's thickness when it is present and positive. Otherwise it estimates from
        /// the size: a 14-point font gives 1.1.
        /// </summary>
        private static float GetDecorationWidth(TSkiaUIFont Font, float? Thickness)
        {
            if (Thickness != null && Thickness > 0)
                return Thickness.Value;

            return (float)(Font.SizeInPoints/14.0 + 0.1);
        }

        public override TUISize MeasureString(TTextAndUnicodeInfo Text, TUIFont Font, TPointF Origin, TUIInfo Info)
        {
            PointOutside.Check(ref Origin);

            // Only an empty string returns a zero size.
            if (string.IsNullOrEmpty(Text.Text.Value.Replace('\n', ' ')))
                return new TUISize(0, 0);

            using SKPaint Paint = GetPaint();
            using SKFont DrawFont = ((TSkiaUIFont)Font).OnInlineByte();
            var Result = DrawFont.MeasureText(Text.Text.Value);
            SKFontMetrics metrics = DrawFont.Metrics;

            // Height is the full line height, using Skia's negative ascent. With Ascent -10,
            // Descent 3 and Leading 1 it is 14.
            return new TUISize(Result, -metrics.Ascent + metrics.Descent + metrics.Leading);
        }

        public override TUISize MeasureStringEmptyHasHeight(TTextAndUnicodeInfo Text, TUIFont Font, TUIInfo Info)
        {
            // Empty text is measured with a sample string so an empty line keeps its height, and
            // only the width is forced to 0.
            if (Text == null || Text.Length == 0)
            {
                TUISize Result = MeasureString(TTextAndUnicodeInfo.Mg, Font, Info);
                Result.Width = 0;
                return Result;
            }
            return MeasureString(Text, Font, Info);
        }

        public override TUISize MeasureString(TTextAndUnicodeInfo Text, TUIFont Font, TUIInfo Info)
        {
            return MeasureString(Text, Font, new TPointF(0, 0), Info);
        }

        /// <summary>
        /// Right-to-left text advances the pen position to the left.
        /// </summary>
        public override double IncX(double Width, TFlxReadingOrder ReadingOrder)
        {
            if (ReadingOrder == TFlxReadingOrder.RightToLeft) return -Width;
            return Width;
        }

        public override bool CanRenderRichText
        {
            get
            {
                return false;
            }
        }

        public override double FontDescent(TUIFont Font)
        {
            return Font.FontDescent();
        }

        public override double FontLinespacing(TUIFont Font)
        {
            return Font.FontLinespacing();
        }

        /// <summary>
        /// Polygon point mode draws an open polyline through consecutive points, so at least two
        /// points are needed.
        /// </summary>
        public override void DrawLinesWithoutArrows(TUIPen Pen, TPointF[] Points)
        {
            if (Pen == null) return;
            if ((Points == null || Points.Length <= 1)) return;

            using var Paint = GetPaint();
            
            SetPen(Paint, Pen);
            Paint.IsStroke = true;
            _Canvas.DrawPoints(SKPointMode.Polygon, Runtime.GetHeapSizes(Points), Paint);
        }

        /// <summary>
        /// Turns a negative width or height into a positive one by moving the origin. For example,
        /// X 10 and Width -4 become X 6 and Width 4.
        /// </summary>
        internal static void CreateGeneric(ref double X, ref double Y, ref double Width, ref double Height)
        {
            if (Width < 0)
            {
                Width = -Width;
                X -= Width;
            }

            if (Height < 0)
            {
                Height = -Height;
                Y -= Height;
            }
        }

        /// <summary>
        /// Normalizes the rectangle and runs the PointOutside check before filling. A check that
        /// returns true or a null brush skips drawing.
        /// </summary>
        public override void FillRectangle(TUIBrush Brush, [byval] TUIRectangle Rect)
        {
            Rect.MakePositive();
            if (FlexCel.Core.PointOutside.Check(ref Rect)) return;

            if (Brush == null) return;

            using SKPaint Paint = GetPaint();
            
            Brush.SetPaint(Paint);
            Paint.IsStroke = false;
            _Canvas.DrawRect((SKRect)Rect, Paint);
        }

        /// <summary>
        /// With Include or Exclude nothing is painted. The rectangle intersects with the current
        /// clip or is cut out of it. A null brush returns before this, so no clip is applied
        /// either.
        /// </summary>
        public override void FillRectangle(TUIBrush Brush, [byval] TUIRectangle Rect, TClippingStyle ClippingStyle)
        {
            if (ClippingStyle == TClippingStyle.NoClip)
            {
                FillRectangle(Brush, Rect);
                return;
            }

            Rect.MakePositive();
            if (FlexCel.Core.PointOutside.Check(ref Rect)) return;

            if (Brush == null) return;

            switch (ClippingStyle)
            {
                case TClippingStyle.Include:
                    _Canvas.ClipRect((SKRect)Rect, SKClipOperation.Intersect);
                    SetClipState(true, TUIRectangle.Empty);
                    break;

                case TClippingStyle.Exclude:
                    _Canvas.ClipRect((SKRect)Rect, SKClipOperation.Difference);
                    SetClipState(true, TUIRectangle.Empty);
                    break;
            }
        }

        public override void FillRectangle(TUIBrush Brush, [byval] double X, [byval] double Y, [byval] double Width, [byval] double Height)
        {
            CreateGeneric(ref X, ref Y, ref Width, ref Height);
            if (FlexCel.Core.PointOutside.Check(ref X, ref Y, ref Width, ref Height)) return;

            if (Brush == null) return;

            // Coordinates are already normalized here, so the rectangle overload's MakePositive
            // has nothing left to change.
            FillRectangle(Brush, new TUIRectangle(X, Y, Width, Height));
        }


        public override void DrawRectangle(TUIPen Pen, [byval] double X, [byval] double Y, [byval] double Width, [byval] double Height)
        {
            CreateGeneric(ref X, ref Y, ref Width, ref Height);
            if (FlexCel.Core.PointOutside.Check(ref X, ref Y, ref Width, ref Height)) return;

            if (Pen == null) return;

            using SKPaint Paint = GetPaint();
            
            SetPen(Paint, Pen);
            Paint.IsStroke = true;
            _Canvas.DrawRect(SKRect.Create((float)X, (float)Y, (float)Width, (float)Height), Paint);
        }


        /// <summary>
        /// Filling before stroking keeps the outline on top of the fill.
        /// </summary>
        public override void DrawAndFillRectangle(TUIPen Pen, TUIBrush Brush, [byval] double X, [byval] double Y, [byval] double Width, [byval] double Height)
        {
            CreateGeneric(ref X, ref Y, ref Width, ref Height);
            if (FlexCel.Core.PointOutside.Check(ref X, ref Y, ref Width, ref Height)) return;

            if (Brush != null)
                FillRectangle(Brush, X, Y, Width, Height);
            if (Pen != null)
                DrawRectangle(Pen, X, Y, Width, Height);
        }

        /// <summary>
        /// All subpaths go into one path, so a clip or fill treats them as a single shape.
        /// ClosePath is indexed per subpath, like Points.
        /// </summary>
        public override void DrawAndFillBeziersWithoutArrows(TUIPen Pen, TUIBrush Brush, TPointF[][] Points, bool[] ClosePath, TClippingStyle ClippingStyle)
        {
            if (Brush == null && Pen == null)
                return;

            if (Points == null || Points.Length == 0) return;

            using var FilledPath = new SKPath();
            for (int i = 0; i < Points.Length; i++)
            {
                var CurPoints = BezierUtil.CalcPoints(ref Points[i]);
                if (CurPoints != null)
                {
                    // Each point list starts with the start point and continues in triples: two
                    // control points and an end point. With 7 points, j takes 1 and 4, giving two
                    // curves. With 8 points the extra point is ignored.
                    FilledPath.MoveTo((float)CurPoints[0].X, (float)CurPoints[0].Y);

                    for (int j = 1; j + 2 < CurPoints.Length; j += 3)
                    {
                        FilledPath.CubicTo((float)CurPoints[j].X, (float)CurPoints[j].Y, (float)CurPoints[j + 1].X, (float)CurPoints[j + 1].Y, (float)CurPoints[j + 2].X, (float)CurPoints[j + 2].Y);
                    }
                    if (ClosePath[i])
                        FilledPath.Close();
                }
            }

            // A clipping style changes only the clip and returns before anything is painted.
            switch (ClippingStyle)
            {
                case TClippingStyle.Include:
                    _Canvas.ClipPath(FilledPath, SKClipOperation.Intersect);
                    SetClipState(true, TUIRectangle.Empty);
                    return;

                case TClippingStyle.Exclude:
                    _Canvas.ClipPath(FilledPath, SKClipOperation.Difference);
                    SetClipState(true, TUIRectangle.Empty);
                    return;
            }

            if (Brush != null)
            {
                using SKPaint Result = GetPaint();

                Brush.SetPaint(Result);
                Result.IsStroke = false;
                _Canvas.DrawPath(FilledPath, Result);
            }

            if (Pen != null)
            {
                using var Paint = GetPaint();
                SetPen(Paint, Pen);
                Paint.IsStroke = true;
                _Canvas.DrawPath(FilledPath, Paint);
            }
        }

        public override void DrawAndFillPolygon(TUIPen Pen, TUIBrush Brush, TPointF[] Points, TClippingStyle ClippingStyle)
        {
            if (Points == null || Points.Length == 0) return;
            if (Brush == null && Pen == null) return;

            // The polygon is always closed, joining the last point back to the first.
            using var FilledPath = new SKPath();
            FilledPath.MoveTo((float)Points[0].X, (float)Points[0].Y);
            for (int i = 1; i < Points.Length; i++)
            {
                FilledPath.LineTo((float)Points[i].X, (float)Points[i].Y);
            }
            FilledPath.Close();

            switch (ClippingStyle)
            {
                case TClippingStyle.Include:
                    _Canvas.ClipPath(FilledPath, SKClipOperation.Intersect);
                    SetClipState(true, TUIRectangle.Empty);
                    return;

                case TClippingStyle.Exclude:
                    _Canvas.ClipPath(FilledPath, SKClipOperation.Difference);
                    SetClipState(true, TUIRectangle.Empty);
                    return;
            }

            if (Brush != null)
            {
                using SKPaint Result = GetPaint();
                
                Brush.SetPaint(Result);
                Result.IsStroke = false;
                _Canvas.DrawPath(FilledPath, Result);
            }

            if (Pen != null)
            {
                using var Paint = GetPaint();
                
                SetPen(Paint, Pen);
                Paint.IsStroke = true;
                _Canvas.DrawPath(FilledPath, Paint);
            }
        }

        public override void DrawImage(TUIImage Image, [byval] TUIRectangle DestRect, [byval] TUIRectangle SourceRect, long TransparentColor, int Brightness, int Contrast, int Gamma, TUIColor ShadowColor, Stream ImageData, Stream ImageDataAux)
        {
            if (FlexCel.Core.PointOutside.Check(ref SourceRect)) return;
            if (FlexCel.Core.PointOutside.Check(ref DestRect)) return;

            if (Image.Height <= 0 || Image.Width <= 0) return;
            // Source sizes are rounded to integers, so a source width or height that rounds to 0
            // draws nothing.
            if (Convert.ToInt32(SourceRect.Width) <= 0 || Convert.ToInt32(SourceRect.Height) <= 0) return;

            // Contrast equal to 0x10000, zero brightness and gamma, and no shadow count as
            // unchanged. A TransparentColor of -1 means none, and it is ignored for JPEG images.
            bool NeedsAttributes = (Brightness != 0 || Contrast != 0x10000 || Gamma != 0 || ShadowColor != TUIColor.Empty);
            NeedsAttributes = NeedsAttributes || Image.RawFormat != TXlsImgType.Jpeg && TransparentColor != -1;

            // Fast path: when the whole image is requested unchanged, its bitmap is scaled
            // straight into DestRect.
            if (!NeedsAttributes && SourceRect.Top == 0 && SourceRect.Left == 0 && SourceRect.Width == Image.Width && SourceRect.Height == Image.Height)
            {
                using SKPaint Result = GetPaint();
                _Canvas.DrawBitmap((Image as TSkiaUIImage).Handle, (SKRect)DestRect, Result);
            }
            else
            {
                // Otherwise a temporary image is built, cropped to SourceRect and adjusted, and it
                // is disposed after drawing.
                TUIImage Tmp = Image.GetImageWithAtts(SourceRect, TransparentColor, Brightness, Contrast, Gamma, ShadowColor, NeedsAttributes);

                using (Tmp)
                using (GetPaint())
                    _Canvas.DrawBitmap((Tmp as TSkiaUIImage).Handle, (SKRect)DestRect, null);
            }

        }

        public override void DrawLineWithoutArrows(TUIPen Pen, [byval] double X1, [byval] double Y1, [byval] double X2, [byval] double Y2)
        {
            FlexCel.Core.PointOutside.Check(ref X1, ref Y1);
            FlexCel.Core.PointOutside.Check(ref X2, ref Y2);

            if (Pen == null) return;

            using SKPaint Paint = GetPaint();
            
            SetPen(Paint, Pen);
            Paint.IsStroke = true;
            _Canvas.DrawLine((float)X1, (float)Y1, (float)X2, (float)Y2, Paint);
        }

        /// <summary>
        /// Keeps _HasClip and _CurrentClip in step. Every clip change here goes through this
        /// method.
        /// </summary>
        private void SetClipState(bool HasClip, TUIRectangle ClipRect)
        {
            _HasClip = HasClip;
            _CurrentClip = ClipRect;
        }
        /// <summary>
        /// Narrows the existing clip. It records no rectangle, so ClipBounds becomes Empty.
        /// </summary>
        public override void SetClipIntersect([byval] TUIRectangle Rect)
        {
            FlexCel.Core.PointOutside.Check(ref Rect);
            _Canvas.ClipRect((SKRect)Rect, SKClipOperation.Intersect);
            SetClipState(true, TUIRectangle.Empty);
        }

        public override void SetClipReplace([byval] TUIRectangle Rect)
        {
            FlexCel.Core.PointOutside.Check(ref Rect);

            // Setting the same rectangle again does nothing.
            if (_CurrentClip != TUIRectangle.Empty && _CurrentClip == Rect) return;

            // Restore and Save return to the level saved by CreateSFormat, which drops the old
            // clip. Transforms applied since that save are dropped too.
            if (_HasClip)
            {
                RestoreState();
                SaveState();
            }
            _Canvas.ClipRect((SKRect)Rect, SKClipOperation.Intersect);
            SetClipState(true, Rect);
        }

        /// <summary>
        /// Does nothing when no clip is recorded. Otherwise it drops the clip with the same
        /// restore-and-save step as SetClipReplace.
        /// </summary>
        public override void ResetClip()
        {
            if (!_HasClip) return;
            RestoreState();
            SaveState();
            SetClipState(false, TUIRectangle.Empty);
        }
    }

}
