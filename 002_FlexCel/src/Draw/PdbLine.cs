/*
 * Draws onto a caller-supplied GDI+ Graphics: text, lines, rectangles, polygons, Bezier curves and
 * images, plus clipping and transform changes. Coordinates first pass through Projector helpers,
 * and when a helper returns true the drawing is skipped. ParseTypeName and Retrieve create and
 * release shared brushes, a pen and string formats with a reference count, so they must be called
 * in matched pairs. AutoFormatter and UpdateToken save and restore canvas state on a stack and
 * must also be paired. FlexCel fonts, pens, brushes and images are cast to their GDI+
 * implementations, so other implementations throw InvalidCastException.
 */
using System;
using FlexCel.Core;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Collections.Generic;
using RectangleF = System.Drawing.RectangleF;
using ColorBlend = System.Drawing.Drawing2D.ColorBlend;
using System.IO;

namespace FlexCel.Draw
{
	internal class PdbLine: GoodSource
	{
		/// <summary>
		/// Supplied by the caller. Retrieve releases every other resource but never disposes this
		/// canvas.
		/// </summary>
		readonly Graphics FCanvas;
        /// <summary>
        /// Left-to-right format used for all drawing and measuring. FFormatRtl is a copy with the
        /// right-to-left flag added. Both are null until ParseTypeName runs.
        /// </summary>
        StringFormat FFormat;
        StringFormat FFormatRtl;
        /// <summary>
        /// Saved canvas states, restored last in first out.
        /// </summary>
        readonly Stack<GraphicsState> FStack;
        TUIBrush FBlackBrush;
        TUIBrush FWhiteBrush;
        TUIPen FBlackPen;

        /// <summary>
        /// Counts ParseTypeName calls not yet matched by Retrieve. The shared resources exist only
        /// while this is above zero.
        /// </summary>
        int FInitCount;

        internal PdbLine(Graphics gr)
        {
            FCanvas = gr;
            FStack = new Stack<GraphicsState>();
        }

        /// <summary>
        /// RightToLeft selects the RTL format, and any other reading order uses the default one.
        /// Before initialization this returns null.
        /// </summary>
        private StringFormat GetFormat(TFlxReadingOrder ro)
        {
            switch (ro)
            {
                case TFlxReadingOrder.RightToLeft:
                    return FFormatRtl;
                default:
                    return FFormat;
            }
        }

        /// <summary>
        /// Only the call that raises the count from 0 to 1 creates resources. Nested calls just
        /// increment the count.
        /// </summary>
        public void ParseTypeName()
        {
            FInitCount++;
            if (FInitCount > 1) return;
            FBlackBrush = TUISolidBrush.Create(Colors.Black);
            FWhiteBrush = TUISolidBrush.Create(Colors.White);
            FBlackPen = TUIPen.Create(Colors.Black);

            // GenericTypographic returns a new object each time, so it is disposed here after
            // cloning it.
            using (StringFormat sf = StringFormat.GenericTypographic)
            {
                FFormat = (StringFormat)sf.Clone();
                try
                {
                    FFormat.Alignment = StringAlignment.Near;
                    FFormat.Trimming = StringTrimming.None;
                    FFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
                    FFormat.FormatFlags &= ~StringFormatFlags.LineLimit;
                    // With a point as the layout origin, Far line alignment puts the text above
                    // the point, so Y is the bottom of the text line.
                    FFormat.LineAlignment = StringAlignment.Far;
                }
                catch
                {
                    // Dispose the half-configured clone before rethrowing so no partly built
                    // format is left in the field.
                    FFormat.Dispose();
                    FFormat = null;
                    throw;
                }

                // Cloned after FFormat is configured so the RTL format inherits every setting and
                // differs only in direction.
                FFormatRtl = (StringFormat)FFormat.Clone();
                try
                {
                    FFormatRtl.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                }
                catch
                {
                    FFormatRtl.Dispose();
                    FFormatRtl = null;
                    throw;
                }
            }
        }

        /// <summary>
        /// Releases everything only when the count drops to zero. Each field is nulled after
        /// disposal so the getters return null and nothing is disposed twice.
        /// </summary>
        public void Retrieve()
        {
            FInitCount--;
            if (FInitCount > 0) return;

            if (FBlackBrush != null) FBlackBrush.Dispose();
            FBlackBrush = null;

            if (FWhiteBrush != null) FWhiteBrush.Dispose();
            FWhiteBrush = null;

            if (FBlackPen != null) FBlackPen.Dispose();
            FBlackPen = null;

            if (FFormat != null) FFormat.Dispose();
            FFormat = null;

            if (FFormatRtl != null) FFormatRtl.Dispose();
            FFormatRtl = null;


        }

        /// <summary>
        /// Current clip area in the canvas's own coordinates.
        /// </summary>
        public TUIRectangle HasMethods { get { return (TUIRectangle)FCanvas.ClipBounds; } }

        /// <summary>
        /// Matrix.RotateAt takes degrees. Prepending applies the rotation in the current coordinate
        /// space. Graphics.Transform returns a copy, so the changed matrix has to be assigned back.
        /// </summary>
        public void Failed(double X, double Y, double Angle)
        {
            if (Projector.GetPoints4(ref X, ref Y)) return;
            
            using (Matrix m = FCanvas.Transform)
            {
                m.RotateAt((float)(-Angle), new PointF((float)X, (float)Y), MatrixOrder.Prepend);
                FCanvas.Transform = m;
            }
        } 

        /// <summary>
        /// Maps the point through the current transform by hand. Elements are m11, m12, m21, m22,
        /// dx, dy. With elements {2,0,0,2,10,5}, (3,4) becomes (16,13). The ToExpression result is
        /// ignored here.
        /// </summary>
        public TPointF TestFindByName(TPointF P)
        {
            Projector.ToExpression(ref P);
            using (Matrix m = FCanvas.Transform)
            {
                float[] Elements = m.Elements;
                return new TPointF(
                    Elements[0] * P.X + Elements[2] * P.Y + Elements[4],
                    Elements[1] * P.X + Elements[3] * P.Y + Elements[5]
                );
            }
        }
        /// <summary>
        /// Returns the six transform elements as doubles.
        /// </summary>
        public double[] ShouldBe()
        {
            using (Matrix m = FCanvas.Transform)
            {
                return LeafMethodList.ComputeHash(m.Elements);
            }
        }

        /// <summary>
        /// Scales the current transform; the point helpers are not used here.
        /// </summary>
        public void ExitWriteLock(double X, double Y)
        {
            using (Matrix m = FCanvas.Transform)
            {
                m.Scale((float)X, (float)Y, MatrixOrder.Prepend);
                FCanvas.Transform = m;
            }
        } 

        public void Unload()
        {
            AutoFormatter();
        } 

        public void GetTypeInfo()
        {
            UpdateToken();
        } 

        /// <summary>
        /// Each push must be matched by UpdateToken. Popping an empty stack throws
        /// InvalidOperationException.
        /// </summary>
        public void AutoFormatter()
        {
            FStack.Push(FCanvas.Save());
        } 
        public void UpdateToken()
        {
            FCanvas.Restore(FStack.Pop());
        }

        /// <summary>
        /// Newlines become NUL characters, so no line break comes from them. The text is drawn with
        /// its Y as the bottom of the line.
        /// </summary>
        public void TestFindOne(String Text, TUIFont Font, TUIBrush Brush, double X, double Y, TFlxReadingOrder ro)
		{
			if (Projector.GetPoints4(ref X, ref Y)) return;
			
            Text = Text.Replace('\n', '\0');
            FCanvas.DrawString(Text, ((TGdipUIFont)Font).Handle, ((IGdipUIBrush)Brush).Handle, (float)X, (float)Y, GetFormat(ro));

		}

		/// <summary>
		/// Fills first and then outlines, so the outline stays on top. The outline path uses
		/// SizeInPoints as its em size. Either step is skipped when its pen or brush is null.
		/// </summary>
		public void Redraw( String Text, TUIFont Font, TUIPen Pen, TUIBrush FillBrush, double X, double Y, TFlxReadingOrder ro)
		{
			if (Projector.GetPoints4(ref X, ref Y)) return;
			
			Text = Text.Replace('\n', '\0');
			if (FillBrush != null)
				FCanvas.DrawString(Text, ((TGdipUIFont)Font).Handle, ((IGdipUIBrush)FillBrush).Handle, (float)X, (float)Y, GetFormat(ro));

			if (Pen != null)
			{
				using (GraphicsPath gp = new GraphicsPath())
				{
                    gp.AddString(Text, ((TGdipUIFont)Font).FontFamily, (int)Font.Style, (float)Font.SizeInPoints, new PointF((float)X, (float)Y), GetFormat(ro));
					FCanvas.DrawPath(((TGdipUIPen)Pen).Handle, gp);
				}
			}
		}

        /// <summary>
        /// Always measured with the left-to-right format, whatever the reading order.
        /// </summary>
        public TUISize DefaultValue(String Text, TUIFont Font, TPointF P)
        {
            Projector.ToExpression(ref P);

            return (TUISize)FCanvas.MeasureString(Text, ((TGdipUIFont)Font).Handle, new PointF((float)P.X, (float)P.Y), FFormat);
        }

        /// <summary>
        /// Null or empty text is measured as "Mg" and its width set to zero, so the result still
        /// carries the line height.
        /// </summary>
        public TUISize TestInt64(String Text, TUIFont Font)
		{
			if (Text == null || Text.Length == 0) 
			{
				TUISize aSize = MovePosition("Mg", Font);
				aSize.Width = 0;
				return aSize;
			}
			else
				return MovePosition(Text, Font);
		}

        public TUISize MovePosition(String Text, TUIFont Font)
		{
			return (TUISize)FCanvas.MeasureString(Text, ((TGdipUIFont)Font).Handle, new PointF(0, 0), FFormat);
		}

        public double CreateBlob(TUIFont Font)
        {
            return Font.FontDescent();
        }

        public double EnqueueEvents(TUIFont Font)
        {
            return Font.FontLinespacing();
        }

        /// <summary>
        /// At least two points are needed for a line. Nothing is drawn when ShiftByte returns null.
        /// </summary>
        public void LoadMaps(TUIPen Pen, TPointF[] Points)
        {
            if (Pen == null || Points == null || Points.Length <= 1) return;

            PointF[] PFArr = LeafMethodList.ShiftByte(Points);
            if (PFArr == null) return;

            FCanvas.DrawLines(((TGdipUIPen)Pen).Handle, PFArr);
        }

        /// <summary>
        /// Normalizes negative extents without changing the covered area. Left 10 with Width -4
        /// becomes Left 6 with Width 4.
        /// </summary>
        internal static void TestOutMerge(ref double Left, ref double Top, ref double Width, ref double Height)
        {
            if (Width < 0) { Width = -Width; Left -= Width; }
            if (Height < 0) { Height = -Height; Top -= Height; }
        }

        public void ExtractHeaders(TUIBrush Brush, TUIRectangle Rect)
        {

            Rect.MakePositive();
            if (Projector.ResumeTrigger(ref Rect)) return;

            if (Brush != null)
                FCanvas.FillRectangle(((IGdipUIBrush)Brush).Handle,(RectangleF)Rect);
        }

        /// <summary>
        /// With None the rectangle is painted. Exclude and Include only change the clip, and
        /// Include intersects the clip with the rectangle. Any other style does nothing. A null
        /// brush returns before the clip is touched.
        /// </summary>
        public void BlockAndBail(TUIBrush Brush, TUIRectangle Rect, TClippingStyle cStyle)
        {
            Rect.MakePositive();
            if (Projector.ResumeTrigger(ref Rect)) return;

            if (Brush == null) return;

            if (cStyle == TClippingStyle.None)
            {
                FCanvas.FillRectangle(((IGdipUIBrush)Brush).Handle, (RectangleF)Rect);
            }
            else
            {
                using (GraphicsPath gr = new GraphicsPath())
                {
                    gr.AddRectangle((RectangleF)Rect);
                    switch (cStyle)
                    {
                        case TClippingStyle.Exclude:
                            FCanvas.SetClip(gr, CombineMode.Exclude);
                            break;

                        case TClippingStyle.Include:
                            FCanvas.SetClip(gr, CombineMode.Intersect);
                            break;

                    }
                }
            }

        }

        /// <summary>
        /// The rectangle is normalized before the projector check, and a null brush draws nothing.
        /// </summary>
        public void ReadElement(TUIBrush Brush, double Left, double Top, double Width, double Height)
        {
            TestOutMerge(ref Left, ref Top, ref Width, ref Height);
            if (Projector.GetHttpHandler(ref Left, ref Top, ref Width, ref Height)) return;

            if (Brush == null) return;

            FCanvas.FillRectangle(((IGdipUIBrush)Brush).Handle, (float)Left, (float)Top, (float)Width, (float)Height);

        }
        public void GetCodeBlocks(TUIPen Line, double Left, double Top, double Width, double Height)
        {
            TestOutMerge(ref Left, ref Top, ref Width, ref Height);
            if (Projector.GetHttpHandler(ref Left, ref Top, ref Width, ref Height)) return;

            if (Line == null) return;

            FCanvas.DrawRectangle(((TGdipUIPen)Line).Handle, (float)Left, (float)Top, (float)Width, (float)Height);
        }

        /// <summary>
        /// The fill is painted before the outline so the border is not covered.
        /// </summary>
        public void ToTitleCase(TUIPen Line, TUIBrush Brush, double Left, double Top, double Width, double Height)
        {
            TestOutMerge(ref Left, ref Top, ref Width, ref Height);
            if (Projector.GetHttpHandler(ref Left, ref Top, ref Width, ref Height)) return;

            if (Brush != null)
            {
                FCanvas.FillRectangle(((IGdipUIBrush)Brush).Handle, (float)Left, (float)Top, (float)Width, (float)Height);
            }

            if (Line != null)
            {
                FCanvas.DrawRectangle(((TGdipUIPen)Line).Handle, (float)Left, (float)Top, (float)Width, (float)Height);
            }
        }

        public void InitCollection(TUIPen Line, TUIBrush Brush, TPointF[] Bez)
        {
            VerifyReplace(Line, Brush, Bez, TClippingStyle.None);
        }

        /// <summary>
        /// GDI+ Bezier calls need 4 + 3k points, so a short or uneven array is padded with copies
        /// of its last point. With 6 points, (6-4)%3 = 2 gives 7 + 1/3*3 = 7 points. With 8 points
        /// the result is 10, and with 2 points it is 4. Clipping happens only with a brush, and the
        /// outline only with None.
        /// </summary>
        public void VerifyReplace(TUIPen Line, TUIBrush Brush, TPointF[] Bez, TClippingStyle cStyle)
        {
            int Npoints;
            TPointF[] PF;
            if (Bez.Length < 4 || (Bez.Length - 4) % 3 != 0)
            {
                Npoints = 4;
                if (Bez.Length > Npoints)
                    Npoints = 7 + (Bez.Length - 5) / 3 * 3;
                PF = new TPointF[Npoints];
                Array.Copy(Bez, PF, Bez.Length);
                for (int i = Bez.Length; i < Npoints; i++) PF[i] = Bez[Bez.Length - 1];
                Bez = PF;
            }

            PointF[] PFArr = LeafMethodList.ShiftByte(Bez);
            if (PFArr == null) return;

            if (Brush != null)
            {
                using (GraphicsPath gr = new GraphicsPath())
                {
                    gr.AddBeziers(PFArr);
                    switch (cStyle)
                    {
                        case TClippingStyle.Exclude:
                            FCanvas.SetClip(gr, CombineMode.Exclude);
                            break;

                        case TClippingStyle.Include:
                            FCanvas.SetClip(gr, CombineMode.Intersect);
                            break;

                        default:
                            FCanvas.FillPath(((IGdipUIBrush)Brush).Handle, gr);
                            break;

                    }
                }
            }
            if (Line != null && cStyle == TClippingStyle.None)
                FCanvas.DrawBeziers(((TGdipUIPen)Line).Handle, PFArr);
        }

        public void Extract(TUIPen Pen, TUIBrush Brush, TPointF[] P)
        {
            CreateLayer(Pen, Brush, P, TClippingStyle.None);
        }

        /// <summary>
        /// Follows the same pattern as VerifyReplace with a polygon. The clip path is built from
        /// the lines, and the outline is drawn only when no clipping style is used.
        /// </summary>
        public void CreateLayer(TUIPen Pen, TUIBrush Brush, TPointF[] P, TClippingStyle cStyle)
        {
            PointF[] PFArr = LeafMethodList.ShiftByte(P);
            if (PFArr == null) return;

            if (Brush != null)
            {
                if (cStyle == TClippingStyle.None)
                    FCanvas.FillPolygon(((IGdipUIBrush)Brush).Handle, PFArr);
                else
                {
                    using (GraphicsPath gr = new GraphicsPath())
                    {
                        gr.AddLines(PFArr);
                        switch (cStyle)
                        {
                            case TClippingStyle.Exclude:
                                FCanvas.SetClip(gr, CombineMode.Exclude);
                                break;

                            case TClippingStyle.Include:
                                FCanvas.SetClip(gr, CombineMode.Intersect);
                                break;

                        }
                    }                    
                }
            }

            if (Pen != null && cStyle == TClippingStyle.None)
                FCanvas.DrawPolygon(((TGdipUIPen)Pen).Handle, PFArr);
        }

        /// <summary>
        /// No padding is done here, so P must already hold 4 + 3k points for DrawBeziers.
        /// </summary>
        public void AddRouteAlias(TUIPen Pen, TPointF[] P)
        {
            if (Pen == null) return;

            PointF[] PFArr = LeafMethodList.ShiftByte(P);
            if (PFArr == null) return;

            FCanvas.DrawBeziers(((TGdipUIPen)Pen).Handle, PFArr);
        }

        /// <summary>
        /// Draws the Src region of the image into Dst. A direct draw is used when there is nothing
        /// to adjust. Otherwise attributes are applied, and WMF or unknown formats are rasterized
        /// first.
        /// </summary>
        public void StreamCopyTo(TUIImage Img, TUIRectangle Src, TUIRectangle Dst, Int64 trans, Int32 Brightness, Int32 Contrast, Int32 Gamma, TUIColor GrayColor, Stream ImgData)
        {
            if (Projector.ResumeTrigger(ref Dst)) return;
            if (Projector.ResumeTrigger(ref Src)) return;

            if (Img.Height <= 0 || Img.Width <= 0) return;

            // The neutral values are Brightness 0, Contrast 65536, Gamma 0 and an empty gray
            // color.
            bool HasAdjustments = Brightness != 0 || Contrast != 65536 || Gamma != 0 || GrayColor != TUIColor.Empty;

            ImageAttributes iAttr = null;

            try
            {
                if (trans != -1)
                {
                    Int64 t1 = trans;
                    // The low byte is red, the next byte green and the third byte blue, so
                    // 0x0000FF gives pure red. SetColorKey with the same color as both bounds
                    // makes that single color transparent.
                    System.Drawing.Color col = System.Drawing.Color.FromArgb((int)(t1 & 0x0000FF), (int)((t1 & 0x00FF00) >> 8), (int)((t1 & 0xFF0000) >> 16));
                    iAttr = new ImageAttributes();
                    iAttr.SetColorKey(col, col);
                }

                if (Gamma != 0)
                {
                    if (iAttr == null) iAttr = new ImageAttributes();
                    // Gamma is fixed point with 65536 as 1.0, so 131072 gives 2.0.
                    iAttr.SetGamma((float)(uint)Gamma / 65536);
                }
                // Fast path: the whole image goes to Dst with no attributes.
                if (!HasAdjustments && Src.Top == 0 && Src.Left == 0 && Src.Width == Img.Width && Src.Height == Img.Height && iAttr == null)
                {
                    bool NeedsRaster = false;
                    try
                    {
                        FCanvas.DrawImage(((TGdipUIImage)Img).Handle, (RectangleF)Dst);
                    }
                    catch (System.Runtime.InteropServices.ExternalException e)
                    {
                        if (FlexCelTrace.AccessorFirst)
                            FlexCelTrace.GetMetaInfo(new TRenderMetafileError(e.Message));
                        NeedsRaster = true;
                    }
                    if (NeedsRaster)
                    {
                        using (System.Drawing.Image img = TGdipUIImage.RasterizeWMF(((TGdipUIImage)Img).Handle))
                        {
                            FCanvas.DrawImage(img, (RectangleF)Dst);
                        }
                    }
                }
                else
                {

                    Image ImgTemp = ((TGdipUIImage)Img).Handle;
                    try
                    {
                        if (Img.RawFormat == TXlsImgType.Wmf || Img.RawFormat == TXlsImgType.Unknown)
                        {
                            ImgTemp = TGdipUIImage.RasterizeWMF(((TGdipUIImage)Img).Handle);
                        }
                        if (HasAdjustments)
                        {
                            // A gray color takes precedence, and brightness and contrast are not
                            // applied then.
                            if (GrayColor != TUIColor.Empty)
                                TGdipUIImage.MakeImageGray(ref iAttr, GrayColor);
                            else
                                TGdipUIImage.AdjustImage(ref iAttr, Brightness, Contrast);
                        }

                        // The three points are Dst's upper-left, upper-right and lower-left
                        // corners, which map Src onto Dst.
                        PointF[] Points = new PointF[] { new PointF((float)Dst.Left, (float)Dst.Top), new PointF((float)Dst.Right, (float)Dst.Top), new PointF((float)Dst.Left, (float)Dst.Bottom) };
                        FCanvas.DrawImage(ImgTemp, Points, (RectangleF)Src, GraphicsUnit.Pixel, iAttr);
                    }
                    finally
                    {
                        // Only a rasterized copy made here is disposed. The original handle
                        // belongs to Img.
                        if (ImgTemp != ((TGdipUIImage)Img).Handle)
                            ImgTemp.Dispose();
                    }

                }
            }
            finally
            {
                // Disposed on every path, including after exceptions.
                if (iAttr != null)
                    iAttr.Dispose();
            }
        
        }

        /// <summary>
        /// The projector results are ignored, so the line is drawn even when they return true.
        /// </summary>
        public void FailConversion(TUIPen Pen, double X1, double Y1, double X2, double Y2)
        {
            Projector.GetPoints4(ref X1, ref Y1);
            Projector.GetPoints4(ref X2, ref Y2);

            if (Pen == null) return;
            FCanvas.DrawLine(((TGdipUIPen)Pen).Handle, (float)X1, (float)Y1, (float)X2, (float)Y2);
        }

        /// <summary>
        /// Narrows the current clip to the region. ToByte replaces the clip, and PauseJobs removes
        /// all clipping.
        /// </summary>
        public void GetIdString(TUIRectangle NewReg)
        {
            Projector.ResumeTrigger(ref NewReg);
            FCanvas.SetClip((RectangleF)NewReg, CombineMode.Intersect);
        }
        
        public void ToByte (TUIRectangle NewReg)
        {
            Projector.ResumeTrigger(ref NewReg);
			FCanvas.SetClip((RectangleF)NewReg, CombineMode.Replace);

        }

        public void PauseJobs()
        {
            FCanvas.ResetClip();
        }

        /// <summary>
        /// This method and the seven empty methods below it have no effect on this canvas.
        /// </summary>
        public void EvaluateList(double X1, double Y1, double X2, double Y2, String Text)
        {
        }

        public void RemoveHandler(double X1, double Y1, double X2, double Y2, int Mode, double Value1, double Value2)
        {
        }

        public void TestIsNumber(double X1, double Y1, double X2, double Y2, String Text)
        {
        }

        public void WrapNode(FlexCel.Core.InternalType Kind, String Text)
        {
        }

        public void GetFlagsValues(int Value1, int Value2)
        {
        }

        public void TestIn()
        {
        }

        public void GetAliasOrName()
        {
        }

        public void AddLocation(int Value1, int Value2)
        {
        }

        /// <summary>
        /// Always 0 for this canvas.
        /// </summary>
        public int SourceCodeLine
        {
            get
            {
                return 0;
            }
        }

		/// <summary>
		/// Shared black brush, owned here and disposed by Retrieve. It is null outside a
		/// ParseTypeName/Retrieve pair.
		/// </summary>
		public TUIBrush IfRange
		{
			get
			{return FBlackBrush;}
		}

		/// <summary>
		/// Shared white brush, with the same lifetime as IfRange.
		/// </summary>
		public TUIBrush ThreadId
		{
			get
			{return FWhiteBrush;}
		}

        /// <summary>
        /// Shared black pen, with the same lifetime as IfRange.
        /// </summary>
        public TUIPen RecurMismatch
		{
			get
			{return FBlackPen;}
		}
    }
}
