/*
 * Draws onto a GDI+ Graphics surface on behalf of the shared rendering interface, covering
 * transforms, saved states, text, lines, rectangles, Beziers, polygons, images and clipping.
 * Coordinates pass first through NLogLogWriter helpers; when a helper returns true, the call draws
 * nothing. Shape methods that take a clipping style either paint or narrow the clip region, never
 * both. SetBehaviors and TraceEvent reference-count the shared string format and default brushes,
 * so they must be called in balanced pairs around drawing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

using FlexCel.Core;

namespace FlexCel.Draw
{
	internal class UnaryMutator: AfterPipeline
    {
        #region Variables
        /// <summary>
        /// The target surface. Every transform, clip, state and draw call acts on it directly.
        /// </summary>
        private Graphics FGraphics;
        /// <summary>
        /// The string format used by every DrawString, MeasureString and AddString call. It is null
        /// until SetBehaviors runs and again after the final TraceEvent.
        /// </summary>
        private StringFormat FSf;

        /// <summary>
        /// Holds the states saved by NotNull, which LineRight pops in reverse order. A pop on an
        /// empty stack throws InvalidOperationException.
        /// </summary>
        private Stack<GraphicsState> StateStack;

        #region Default Pen and Brush

        private TUIBrush FDefaultBrush;
        /// <summary>
        /// Despite its name, this holds a white solid brush, created in SetBehaviors next to the
        /// black brush and black pen.
        /// </summary>
        private TUIBrush FDefaultPen;
        private TUIPen FDefaultTextPen;
        #endregion

        /// <summary>
        /// Counts SetBehaviors calls minus TraceEvent calls. Resources are created only when it
        /// first reaches 1 and freed only when it drops back to 0.
        /// </summary>
        private int FInstanceId;

        #endregion

        #region Constructor

        /// <summary>
        /// Only the surface and the state stack are set here; the string format and defaults wait
        /// for SetBehaviors.
        /// </summary>
        internal UnaryMutator(Graphics g)
        {
            FGraphics = g;
            StateStack = new Stack<GraphicsState>();
        }
        #endregion

        #region Graphics
        public TUIRectangle CompileUnits
        {
            // GDI+ reports ClipBounds in the current world coordinates, so the result changes with
            // the transform.
            get{ return (TUIRectangle)FGraphics.ClipBounds; }
        }

        /// <summary>
        /// Rotates by -angle around the center, prepended so it acts in the current local
        /// coordinates. Graphics.Transform returns a copy, so the changed matrix must be assigned
        /// back and the copy disposed.
        /// </summary>
        public void LoadImage(double centerX, double centerY, double angle)
        {
            if (NLogLogWriter.EmptyUrl(ref centerX, ref centerY)) return;
            var mx = FGraphics.Transform;

            try
            {
                mx.RotateAt((float)(-angle), new PointF((float)centerX, (float)centerY), MatrixOrder.Prepend);
                FGraphics.Transform = mx;
            }
            finally
            {
                mx.Dispose();
            }
        }

        /// <summary>
        /// Applies the current transform by hand from its six elements [m11, m12, m21, m22, dx,
        /// dy]. For example, elements [2, 0, 0, 2, 10, 0] map (3, 4) to (16, 8).
        /// </summary>
        public TPointF AddedOverload(TPointF p)
        {
            NLogLogWriter.SetFont(ref p);
            using (var mx = FGraphics.Transform)
            {
                float[]
                        elems = mx.Elements;
                return new TPointF(elems[0] * p.X + elems[2] * p.Y + elems[4],
                    elems[1] * p.X + elems[3] * p.Y + elems[5]);
            }
        }

        /// <summary>
        /// Returns the current transform's six elements as doubles.
        /// </summary>
        public double[] IsLiteralMatch()
        {
            using (var mx = FGraphics.Transform)
            {
                return LeafOEM.ReadHeader(mx.Elements);
            }
        }
        #endregion

        #region Transformations
        /// <summary>
        /// Prepends the scale, so it applies in local coordinates before any existing transform.
        /// </summary>
        public void FromBytes(double scaleX, double scaleY)
        {
            var mx = FGraphics.Transform;

            try
            {
                mx.Scale((float)scaleX, (float)scaleY, MatrixOrder.Prepend);
                FGraphics.Transform = mx;
            }
            finally
            {
                mx.Dispose();
            }
        }
        #endregion

        #region GraphicsState
        /// <summary>
        /// ReadUntil and GetFrameType are aliases for NotNull and LineRight.
        /// </summary>
        public void ReadUntil()
        {
            NotNull();
        }

        public void GetFrameType()
        {
            LineRight();
        }

        public void NotNull()
        {
            StateStack.Push(FGraphics.Save());
        }
        /// <summary>
        /// Restoring a state also discards every state saved after it on the GDI+ side, so pushes
        /// and pops must stay strictly nested.
        /// </summary>
        public void LineRight()
        {
            FGraphics.Restore(StateStack.Pop());
        }
        #endregion

        #region Text
        public void RemoveTail(string text, TUIFont font, TUIBrush brush, double x, double y)
        {
            if (NLogLogWriter.EmptyUrl(ref x, ref y)) return;

            text = text.Replace('\n', '\0');//If we print a \n it does change the clip rectangle.
            FGraphics.DrawString(text, ((TGdipUIFont)font).Handle, ((IGdipUIBrush)brush).Handle, (float)x, (float)y, FSf);
        }

        /// <summary>
        /// Fills the text with the brush, then outlines the glyph path with the pen, so the outline
        /// lies on top. Either step is skipped when its tool is null.
        /// </summary>
        public void EndSetMetadata(string text, TUIFont font, TUIPen pen, TUIBrush brush, double x, double y)
        {
            if (NLogLogWriter.EmptyUrl(ref x, ref y)) return;

            text = text.Replace('\n', '\0');//If we print a \n it does change the clip rectangle.
            if (brush != null)
                FGraphics.DrawString(text, ((TGdipUIFont)font).Handle, ((IGdipUIBrush)brush).Handle, (float)x, (float)y, FSf);
            if (pen != null)
            {
                using (var gp = new GraphicsPath())
                {
                    // The path is built from the font family, style and size in points, so the
                    // outline tracks the same glyph shapes DrawString produces.
                    gp.AddString(text, ((TGdipUIFont)font).FontFamily, (int)font.Style, (float)font.SizeInPoints, new PointF((float)x, (float)y), FSf);
                    FGraphics.DrawPath(((TGdipUIPen)pen).Handle, gp);
                }
            }
        }

        public TUISize MakeJsonPost(string text, TUIFont font, TPointF point)
        {
            // The point may be adjusted by SetFont before it becomes the layout origin.
            NLogLogWriter.SetFont(ref point);
            return (TUISize)FGraphics.MeasureString(text, ((TGdipUIFont)font).Handle, new PointF((float)point.X, (float)point.Y), FSf);
        }

        /// <summary>
        /// Null or empty text is measured as "Mg" to obtain a full line height, and the width is
        /// then forced to 0. Empty text therefore still reports the height of one line.
        /// </summary>
        public TUISize AddPInvokeInfo(string text, TUIFont font)
        {
            if (text == null || text.Length == 0)
            {
                text = "Mg";
                var sz2 = SaveChanges(text, font);
                sz2.Width = 0;
                return sz2;
            }
            return SaveChanges(text, font);
        }

        public TUISize SaveChanges(string text, TUIFont font)
        {            
            return (TUISize)FGraphics.MeasureString(text, ((TGdipUIFont)font).Handle, new PointF(0, 0), FSf);
        }

        /// <summary>
        /// Converts the font's descent from design units to drawing units. With height 15, line
        /// spacing 1000 and descent 200, the result is 3.
        /// </summary>
        public double TimeDecode(TUIFont font)
        {
            var p = (TGdipUIFont)font;
            var ff = p.FontFamily;
            return p.GetHeight(FGraphics) / ff.GetLineSpacing(p.NativeStyle) * ff.GetCellDescent(p.NativeStyle);
        }

        /// <summary>
        /// Leading is line spacing minus ascent and descent, scaled like the descent. With spacing
        /// 1000, ascent 750, descent 200 and height 20, the result is 1.
        /// </summary>
        public double TestPassives(TUIFont font)
        {
            var p = (TGdipUIFont)font;

            var ff = p.FontFamily;
            double leading = ff.GetLineSpacing(p.NativeStyle) - ff.GetCellDescent(p.NativeStyle) - ff.GetCellAscent(p.NativeStyle);
            return p.GetHeight(FGraphics) / ff.GetLineSpacing(p.NativeStyle) * leading;
        }

        #endregion

        #region Curves

        public void TrimStart(TUIPen pen, TPointF[] points)
        {
            if (pen == null) return;
            // A polyline needs at least two points; fewer, or a null pen, draws nothing.
            if (points == null || points.Length <= 1) return;
            var ps = LeafOEM.ErrorInImport2(points);

            if (ps == null) return;

            FGraphics.DrawLines(((TGdipUIPen)pen).Handle, ps);
        }
        #endregion

        #region Rectangles

        /// <summary>
        /// Turns a negative size into a positive one by moving the origin. For example, x = 10 with
        /// width = -4 becomes x = 6 with width = 4.
        /// </summary>
        internal static void IsDataReader(ref double x, ref double y, ref double width, ref double height)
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
        public void Properties(TUIBrush brush, TUIRectangle rect)
        {
            rect.MakePositive();

            if (NLogLogWriter.WriteDOSHeader(ref rect)) return;

            if (brush == null) return;

            FGraphics.FillRectangle(((IGdipUIBrush)brush).Handle, (RectangleF)rect);
        }

        /// <summary>
        /// With a clipping style other than None, the brush is never painted: Exclude removes the
        /// rectangle from the clip and Include intersects the clip with it. A null brush skips the
        /// clipping change as well.
        /// </summary>
        public void IsTypeNullable(TUIBrush brush, TUIRectangle outerRectangle, TClippingStyle clippingStyle)
        {
            outerRectangle.MakePositive();

            if (NLogLogWriter.WriteDOSHeader(ref outerRectangle)) return;

            if (brush == null) return;

            if (clippingStyle == TClippingStyle.None)
            {
                FGraphics.FillRectangle(((IGdipUIBrush)brush).Handle, (RectangleF)outerRectangle);
                return;
            }

            using (var gp = new GraphicsPath())
            {
                gp.AddRectangle((RectangleF)outerRectangle);
                switch (clippingStyle)
                {
                    case TClippingStyle.Exclude:
                        FGraphics.SetClip(gp, CombineMode.Exclude);
                        break;
                    case TClippingStyle.Include:
                        FGraphics.SetClip(gp, CombineMode.Intersect);
                        break;
                }            
            }
        }

        public void TestNoLock(TUIBrush brush, double x, double y, double width, double height)
        {
            IsDataReader(ref x, ref y, ref width, ref height);

            if (NLogLogWriter.CreateArray(ref x, ref y, ref width, ref height)) return; //All in none infinity is catered for.

            if (brush == null) return;

            FGraphics.FillRectangle(((IGdipUIBrush)brush).Handle, (float)x, (float)y, (float)width, (float)height);
        }
        public void StoreValue(TUIPen pen, double x, double y, double width, double height)
        {
            IsDataReader(ref x, ref y, ref width, ref height);

            if (NLogLogWriter.CreateArray(ref x, ref y, ref width, ref height)) return; //All in none infinity is catered for.

            if (pen == null) return;

            FGraphics.DrawRectangle(((TGdipUIPen)pen).Handle, (float)x, (float)y, (float)width, (float)height);
        }

        /// <summary>
        /// The fill comes before the outline, so the pen stroke is not covered by the brush.
        /// </summary>
        public void DateHeader(TUIPen pen, TUIBrush brush, double x, double y, double width, double height)
        {
            IsDataReader(ref x, ref y, ref width, ref height);

            if (NLogLogWriter.CreateArray(ref x, ref y, ref width, ref height)) return; //All in none infinity is catered for.

            if (brush != null)
                FGraphics.FillRectangle(((IGdipUIBrush)brush).Handle, (float)x, (float)y, (float)width, (float)height);
            if (pen != null)
                FGraphics.DrawRectangle(((TGdipUIPen)pen).Handle, (float)x, (float)y, (float)width, (float)height);
        }

        #endregion

        #region Beziers
        public void ResetLine(TUIPen pen, TUIBrush brush, TPointF[] points)
        {
            NancyEngine(pen, brush, points, TClippingStyle.None );
        }

        public void NancyEngine(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
        {
			// A Bezier run needs 3n+1 points, so shorter or uneven input is padded with copies of
			// the last point. A length of 5 becomes 7; 8 or 9 becomes 10.
			if (points.Length < 4 || (points.Length - 4) % 3 != 0) //points.Length must be equal to an integer multiple of 3 plus 1.
			{
				int newLength = 4;
				if (points.Length > 4)
					newLength = 7 + ((points.Length - 5) / 3) * 3; //we allow "automatic cleanup".

				var p2 = new TPointF[newLength];
				Array.Copy(points, p2, points.Length);

				//Append the last point as necessary.
				for (int i = points.Length; i < newLength; i++)
					p2[i] = points[points.Length - 1];
				
				points = p2;
			}


            var pts = LeafOEM.ErrorInImport2(points);

            if (pts == null) return;

            // With Exclude or Include, the path only changes the clip and the pen is skipped. With
            // a null brush, clipping styles do nothing at all.
            if (brush != null)
            {
                using (var gp = new GraphicsPath())
                {
                    gp.AddBeziers(pts);
                    switch (clippingStyle)
                    {
                        case TClippingStyle.Exclude:
                            FGraphics.SetClip(gp, CombineMode.Exclude);
                            break;
                        case TClippingStyle.Include:
                            FGraphics.SetClip(gp, CombineMode.Intersect);
                            break;
                        default:
                            FGraphics.FillPath(((IGdipUIBrush)brush).Handle, gp);
                            break;
                    }
                }
            }
            if (pen != null && clippingStyle == TClippingStyle.None)  FGraphics.DrawBeziers(((TGdipUIPen)pen).Handle, pts);
        }

        public void ScaleSize(TUIPen pen, TUIBrush brush, TPointF[] points)
        {
            OnPause(pen, brush, points, TClippingStyle.None);
        }

        /// <summary>
        /// Follows the same clip-or-paint rule as NancyEngine, but without padding, and it treats
        /// the points as polygon vertices.
        /// </summary>
        public void OnPause(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
        {
            var pts = LeafOEM.ErrorInImport2(points);
            if (pts == null) return;

            if (brush != null)
            {
                if (clippingStyle == TClippingStyle.None)
                {
                    FGraphics.FillPolygon(((IGdipUIBrush)brush).Handle, pts);
                }
                else
                {
                    using (var gp = new GraphicsPath())
                    {
                        gp.AddLines(pts);
                        switch (clippingStyle)
                        {
                            case TClippingStyle.Exclude:
                                FGraphics.SetClip(gp, CombineMode.Exclude);
                                break;
                            case TClippingStyle.Include:
                                FGraphics.SetClip(gp, CombineMode.Intersect);
                                break;
                        }
                    }
                }
            }

            if (pen != null && clippingStyle == TClippingStyle.None ) FGraphics.DrawPolygon(((TGdipUIPen)pen).Handle, pts);
        }

        /// <summary>
        /// Unlike NancyEngine, the point count is not padded here, so callers must supply 3n+1
        /// points.
        /// </summary>
        public void LastLine(TUIPen pen, TPointF[] points)
        {
            if (pen == null) return;
            var pts = LeafOEM.ErrorInImport2(points);
            if (pts == null) return;
            FGraphics.DrawBeziers(((TGdipUIPen)pen).Handle, pts);
        }

        #endregion

        #region Images
        public void ParseOnUnix(TUIImage image, TUIRectangle sourceRect, TUIRectangle destRect, long transColor, int Brightness, int contrast,
          int Gamma, TUIColor tintColor, Stream TiffDataStream)
        {
            if (NLogLogWriter.WriteDOSHeader(ref destRect)) return;
            if (NLogLogWriter.WriteDOSHeader(ref sourceRect)) return;
            if (image.Height <= 0 || image.Width <= 0) return;



            #region Attributes
            // Contrast 0x10000 is the neutral value, so only other values count as an adjustment.
            bool hasAttributes = Brightness != 0 || contrast != 0x10000 || Gamma != 0 || tintColor != TUIColor.Empty;

            ImageAttributes attributes = null;
            try
            {
                // A transColor of -1 means no transparent color. Otherwise red is the low byte,
                // green the next byte and blue the third, so 0x0000FF keys pure red.
                if (transColor != -1)
                {
                    UInt64 tc = ((UInt64)transColor);
                    var TC = Color.FromArgb((int)(tc & 0xFF), (int)((tc >> 8) & 0xFF), (int)((tc >> 16) & 0xFF));
                    attributes = new ImageAttributes();
                    // Using the same low and high key makes exactly that one color transparent.
                    attributes.SetColorKey(TC, TC);
                }

                if (Gamma != 0)
                {
                    if (attributes == null) attributes = new ImageAttributes();
                    // Gamma is 16.16 fixed point, so 0x10000 means 1.0 and 0x8000 means 0.5.
                    attributes.SetGamma((float)((uint)Gamma) / ((float)0x10000));
                }
                #endregion

                bool RasterError = false;
                // Fast path: no adjustments, no attributes, and the source rectangle covers the
                // whole image.
                if (!hasAttributes && sourceRect.Top == 0 && sourceRect.Left == 0 && sourceRect.Width == image.Width && sourceRect.Height == image.Height && attributes == null)
                {
                    try
                    {
                        FGraphics.DrawImage(((TGdipUIImage)image).Handle, (RectangleF)destRect);
                    }
                    catch (System.Runtime.InteropServices.ExternalException exception)
                    {
                        // When GDI+ rejects the image, a trace entry is recorded if tracing is
                        // active, and the image is rasterized and drawn again.
                        if (FlexCelTrace.CurrentPath)
                            FlexCelTrace.ReleaseContext(new TRenderMetafileError(exception.Message));
                        RasterError = true;
                    }
                    if (RasterError)
                    {
                        using (Image img = TGdipUIImage.RasterizeWMF(((TGdipUIImage)image).Handle))
                        {
                            FGraphics.DrawImage(img, (RectangleF)destRect);
                        }
                    }

                    return;
                }
    
                var img2 = ((TGdipUIImage)image).Handle;
                try { 
                    // WMF and unknown formats are rasterized first, so the attributes act on a
                    // bitmap.
                    if (image.RawFormat == TXlsImgType.Wmf || image.RawFormat == TXlsImgType.Unknown)
                    {
                        img2 = TGdipUIImage.RasterizeWMF(((TGdipUIImage)image).Handle);
                    }

                    if (hasAttributes) 
                    {
                        // A tint color takes precedence; brightness and contrast are applied only
                        // when there is no tint.
                        if (tintColor != TUIColor.Empty)
                        {
                            TGdipUIImage.MakeImageGray(ref attributes, tintColor);
                        }
                        else
                        {
                            TGdipUIImage.AdjustImage(ref attributes, Brightness, contrast);
                        }
                    }

                    // GDI+ reads these three points as the upper-left, upper-right and lower-left
                    // corners of the destination.
                    var ptf = new[]{
                    new PointF((float)destRect.Left, (float)destRect.Top),
                    new PointF((float)destRect.Right, (float)destRect.Top),
                    new PointF((float)destRect.Left, (float)destRect.Bottom),
                    };

                    FGraphics.DrawImage(img2, ptf, (RectangleF)sourceRect, GraphicsUnit.Pixel, attributes);
                }
                finally
                {
                    // Only the rasterized copy is disposed; the image's own handle stays with the
                    // image.
                    if (img2 != ((TGdipUIImage)image).Handle)
                    {
                        img2.Dispose();
                    }
                }

            }
            finally
            {
                // Attributes are disposed on every exit, including the fast path's early return.
                if (attributes != null) 
                    attributes.Dispose();
            }

        }
        #endregion

        #region Lines
        public void PauseTrigger(TUIPen pen, double x1, double y1, double x2, double y2)
		{
            // Unlike the other methods, the helper's return values are not checked here, so the
            // line is drawn with whatever values the helper leaves.
            NLogLogWriter.EmptyUrl(ref x1, ref y1);
            NLogLogWriter.EmptyUrl(ref x2, ref y2);

            if (pen == null) return;
			FGraphics.DrawLine(((TGdipUIPen)pen).Handle, (float)x1, (float)y1, (float)x2, (float)y2);
		}
        #endregion
        #region Pages

        /// <summary>
        /// GetWriter narrows the existing clip, while GenAssign replaces it outright; TranslateTake
        /// removes all clipping.
        /// </summary>
        public void GetWriter(TUIRectangle clippingRectangle)
        {
            NLogLogWriter.WriteDOSHeader(ref clippingRectangle);
            FGraphics.SetClip((RectangleF)clippingRectangle, CombineMode.Intersect);            
        }

        public void GenAssign(TUIRectangle clippingRectangle)
        {
            NLogLogWriter.WriteDOSHeader(ref clippingRectangle);
            FGraphics.SetClip((RectangleF)clippingRectangle, CombineMode.Replace);
        }

        public void TranslateTake()
        {
            FGraphics.ResetClip();
        }
        #endregion

        #region Unimplemented functions
        public void SkipWhitespace(double x, double y, double width, double height, string text) { }
        public void CreateUser(double x, double y, double width, double height, int lineMiterLimit, double a, double b) { }
        public void IsResumeNext(double lineSpacing, double cellX, double cellY, double w, string text) { }
        #endregion

        #region Default Brushes

        /// <summary>
        /// These three defaults are null before the first SetBehaviors and after the final
        /// TraceEvent.
        /// </summary>
        public TUIBrush LockStatement
        {
            get { return FDefaultBrush; }
        }
        public TUIBrush RemoteEndPoint
        {
            get { return FDefaultPen; }
        }

        public TUIPen Political
        {
            get
            {
                return FDefaultTextPen;
            }
        }
        #endregion

        #region Initialization
        /// <summary>
        /// Only the first call in a balanced sequence creates resources; later calls just raise the
        /// count.
        /// </summary>
        public void SetBehaviors()
        {
            FInstanceId++;
            if (FInstanceId > 1) return;

            FDefaultBrush = TUISolidBrush.Create(Colors.Black);
            FDefaultPen = TUISolidBrush.Create(Colors.White);
            FDefaultTextPen = TUIPen.Create(Colors.Black);

            using (var sf = StringFormat.GenericTypographic)
            {
                // The typographic format is cloned, so the copy kept in FSf survives the disposal
                // of sf.
                FSf = (StringFormat)sf.Clone();
                try
                {
                    FSf.Alignment = StringAlignment.Near;
                    FSf.Trimming = StringTrimming.None;
                    // MeasureTrailingSpaces makes trailing spaces count toward the measured width,
                    // and NoClip lets glyphs extend past the layout area.
                    FSf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
                    FSf.FormatFlags = FSf.FormatFlags & (~StringFormatFlags.LineLimit);
                    // With point layout, Far line alignment places the text so its bottom sits at
                    // y, rather than its top.
                    FSf.LineAlignment = StringAlignment.Far;
                }
                catch
                {
                    FSf.Dispose();
                    FSf = null;
                    throw;
                }
            }
        }

        /// <summary>
        /// Each resource is freed only when the count reaches 0. Fields are set to null so that a
        /// repeated release finds nothing left to dispose.
        /// </summary>
        public void TraceEvent()
        {
            FInstanceId--;
            if (FInstanceId > 0) return;

            if (FDefaultBrush != null)
                FDefaultBrush.Dispose();
            FDefaultBrush = null;

            if (FDefaultPen != null)
                FDefaultPen.Dispose();
            FDefaultPen = null;

            if (FDefaultTextPen != null)
                FDefaultTextPen.Dispose();
            FDefaultTextPen = null;

            if (FSf != null)
                FSf.Dispose();
            FSf = null;
        }
        #endregion
    }
}
