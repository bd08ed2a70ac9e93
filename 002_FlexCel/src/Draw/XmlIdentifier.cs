/*
 * Implements RootDialog's abstract drawing operations on a System.Drawing Graphics object, so
 * shapes, text, images and clipping are rendered through GDI+. Most geometry calls first pass
 * their coordinates to GridFileInfo helpers, which may adjust them or ask for the call to be
 * skipped, then convert the TUI types to GDI+ ones and draw on Canvas. FindNext and GetViewSource
 * bracket a drawing session with a nesting counter: the outermost pair saves and restores two
 * Graphics states and creates and disposes the two StringFormat objects used by all text measuring
 * and drawing. Transform and clip changes go straight to Canvas, and TrimGenId and TestGet save
 * and restore them on a stack.
 */
namespace FlexCel.Draw
{
    using FlexCel.Core;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System;
    using System.Collections.Generic;
    using System.IO;

    internal class XmlIdentifier : RootDialog
    {
        #region Private Fields
        /// <summary>
        /// Longest string handed to GDI+ in one MeasureString or DrawString call; longer text is
        /// split into chunks by DrawTextWithBrush and ResolveTypeOf.
        /// </summary>
        private const int MaxStringLength = 8192;
        /// <summary>
        /// Target of every drawing, measuring, transform and clipping call in this class.
        /// </summary>
        private System.Drawing.Graphics Canvas;
        #endregion //Private Fields


        /// <summary>
        /// Keeps the given Graphics without checking it for null; the saved-state stack is created
        /// here so TrimGenId works even before FindNext.
        /// </summary>
        internal XmlIdentifier(Graphics aGraphics) : base()
        {
            Canvas = aGraphics;
            SavedStates = new Stack<GraphicsState>();
        }

        /// <summary>
        /// LIFO stack of Graphics states; each TrimGenId pushes one and each TestGet pops one, so
        /// the calls must pair up, and a pop on an empty stack throws.
        /// </summary>
        private Stack<GraphicsState> SavedStates;

        /// <summary>
        /// Created by the outermost FindNext and disposed by the matching GetViewSource, so they
        /// are null outside a session; RtlFormat is LtrFormat plus the right-to-left flag.
        /// </summary>
        private StringFormat LtrFormat, RtlFormat;
        /// <summary>
        /// Context, LeftToRight and any other value use the left-to-right format; only RightToLeft
        /// selects RtlFormat.
        /// </summary>
        private StringFormat GetFormat(TFlxReadingOrder aReadingOrder)
        {
            switch(aReadingOrder)
            {
                case TFlxReadingOrder.Context:
                {
                    return LtrFormat;
                }

                case TFlxReadingOrder.LeftToRight:
                {
                    return LtrFormat;
                }

                case TFlxReadingOrder.RightToLeft:
                {
                    return RtlFormat;
                }

                default:
                    return LtrFormat;
            }
        }

        /// <summary>
        /// Nesting depth of FindNext/GetViewSource pairs; only the transition from 0 to 1 and back
        /// to 0 does any work.
        /// </summary>
        private int UpdateCount;
        public override void FindNext()
        {
            // Nested calls only raise the count, so an inner FindNext neither saves states again
            // nor replaces the formats in use.
            UpdateCount++;
            if (UpdateCount > 1) return;
            // Two states are pushed here, and GetViewSource pops exactly two at the outermost
            // level, keeping SavedStates balanced across a session.
            TrimGenId(); 
            TrimGenId(); 
            base.FindNext();
            // GenericTypographic gives a format without the extra padding of the default one; it
            // is cloned so the settings below change a private copy.
            using (StringFormat DefaultFormat = StringFormat.GenericTypographic)
            {
                LtrFormat = (StringFormat)DefaultFormat.Clone();

                try
                {
                    LtrFormat.Alignment = StringAlignment.Near;

                    LtrFormat.Trimming = StringTrimming.None;
                    // MeasureTrailingSpaces makes trailing blanks count in measured widths, which
                    // GetStartPos and ResolveTypeOf add up; NoClip lets glyphs extend past the
                    // layout area.
                    LtrFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
                    LtrFormat.FormatFlags &= ~StringFormatFlags.LineLimit;
                    // With Far line alignment the Y given to DrawString is the bottom of the text
                    // line rather than its top.
                    LtrFormat.LineAlignment = StringAlignment.Far;         
                }
                catch
                {
                    // On failure the half-built format is disposed and the field cleared so
                    // GetViewSource does not dispose it twice.
                    LtrFormat.Dispose();
                    LtrFormat = null;
                    throw;
                }

                // Cloned after all left-to-right settings are applied, so the two formats differ
                // only in DirectionRightToLeft.
                RtlFormat = (StringFormat)LtrFormat.Clone();
                try
                {
                    RtlFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                }
                catch
                {
                    RtlFormat.Dispose();
                    RtlFormat = null;
                    throw;
                }

           
            }
        }

        public override void GetViewSource()
        {
            // Mirrors FindNext: only the call that brings the count back to zero releases the
            // session resources.
            UpdateCount--;
            if (UpdateCount > 0) return;

            base.GetViewSource();
            if (Canvas != null)
            {
                // Pops the two states pushed by the outermost FindNext, undoing transforms and
                // clips set during the session.
                TestGet();
                TestGet();
            }
            if (LtrFormat != null) LtrFormat.Dispose();
            LtrFormat = null;

            if (RtlFormat != null) RtlFormat.Dispose();
            RtlFormat = null;
        }


        #region ClippingManipulation
        /// <summary>
        /// Current clip bounds of Canvas, in its current world coordinates.
        /// </summary>
        public override TUIRectangle FriendlyDate
        {
            get
            {
                return (TUIRectangle)Canvas.ClipBounds;
            }
        }

        /// <summary>
        /// Rotates later drawing by A degrees around (X, Y); nothing happens when
        /// GridFileInfo.StringFromYaml returns true for the point.
        /// </summary>
        public override void WaitForTimer(double X, double Y, double A)
        {
            if (GridFileInfo.StringFromYaml(X, Y)) return;
            // Graphics.Transform returns a matrix the caller must dispose; it is edited and
            // assigned back because changing it alone does not affect Canvas.
            using (System.Drawing.Drawing2D.Matrix M = Canvas.Transform)
            {
                // The angle is negated because GDI+ turns positive angles clockwise on a y-down
                // surface; Prepend applies the rotation to local coordinates before the existing
                // transform.
                M.RotateAt((float)-A, new PointF((float)X, (float)Y), MatrixOrder.Prepend);
                Canvas.Transform = M;
            }
        }


        /// <summary>
        /// Scales later drawing by (Sx, Sy) around the fixed point (Dx, Dy).
        /// </summary>
        public override void FileUpdated(double Dx, double Dy, double Sx, double Sy)
        {
            using (System.Drawing.Drawing2D.Matrix M = Canvas.Transform)
            {
                // Prepended steps apply to points in reverse order: move by -D, scale, move back
                // by +D. With Dx = 10 and Sx = 2, x = 15 becomes 5, then 10, then 20, while x = 10
                // stays at 10.
                M.Translate((float)Dx, (float)Dy, MatrixOrder.Prepend);
                M.Scale((float)Sx, (float)Sy, MatrixOrder.Prepend);
                M.Translate((float)-Dx, (float)-Dy, MatrixOrder.Prepend);
                Canvas.Transform = M;
            }
        }

        /// <summary>
        /// Scales around the local origin, applied before the existing transform.
        /// </summary>
        public override void IsInline(double Sx, double Sy)
        {
            using (System.Drawing.Drawing2D.Matrix M = Canvas.Transform)
            {
                M.Scale((float)Sx, (float)Sy, MatrixOrder.Prepend);
                Canvas.Transform = M;
            }
        }

        /// <summary>
        /// Maps a point through the current Canvas transform into device space after
        /// GridFileInfo.InsertClient adjusts it.
        /// </summary>
        public override TPointF WriteLine([EndpointToken] TPointF aPt)
        {	  
            GridFileInfo.InsertClient(ref aPt);

            using (System.Drawing.Drawing2D.Matrix M = Canvas.Transform)
            {
                // Elements holds m11, m12, m21, m22, dx, dy in that order. With identity scaling
                // and dx = 5, the point (1, 2) maps to (6, 2).
                float[] E = M.Elements;
                return new TPointF(
                    E[0] * aPt.X + E[2] * aPt.Y + E[4],
                    E[1] * aPt.X + E[3] * aPt.Y + E[5]);
            }
        }

        /// <summary>
        /// Hands the six elements of the current transform to CastType.TestMovePoint and returns
        /// its result; the matrix copy is disposed afterwards.
        /// </summary>
        public override double[] ScriptName()
        {
            using (System.Drawing.Drawing2D.Matrix m = Canvas.Transform)
            {
                return CastType.TestMovePoint(m.Elements);
            }
        }

        public override void TrimGenId()
        {
            // Saves transform, clip and other Graphics settings so a later TestGet can return to
            // them.
            SavedStates.Push(Canvas.Save());
        }

        public override void TestGet()
        {
            // GDI+ also drops any states saved after the one being restored, so restores must come
            // in reverse order of saves.
            Canvas.Restore(SavedStates.Pop());
        }
        #endregion //ClippingManipulation

        #region Font
        /// <summary>
        /// Draws one line of text with a brush; X is passed by reference so that with ClipText it
        /// is moved past the drawn text.
        /// </summary>
        public override void ToType(ContinueOrigin aText, TUIFont aFont, TUITextDecoration aFontDecoration, TUIBrush aBrush, ref double X, double Y, bool ClipText, double Angle, RestClient EditVersion)
        {
            if (GridFileInfo.StringFromYaml(X, Y))  return ;

            // Each newline is replaced by a NUL character before the text is measured and drawn.
            string AText = aText.FnDo12.Value.Replace('\n', '\0');
            TFlxReadingOrder AReadingOrder = aText.NameContains();
            double StartPos = GetStartPos(AText, aFont, ref X, Y, ClipText, Angle, AReadingOrder, EditVersion);
            DrawTextWithBrush(aFont, aFontDecoration, aBrush, Y, AText, AReadingOrder, StartPos);
        }


        /// <summary>
        /// Returns the same Font instance when there is no decoration, otherwise a new Font the
        /// caller owns; DrawTextWithBrush compares references to decide what to dispose.
        /// </summary>
        private Font GetDecoratedFont(Font f, TUITextDecoration aFontDecoration)
        {
            if (aFontDecoration.IsEmpty) return f;

            return new Font(f, f.Style | GetDecorationStyle(aFontDecoration));
        }

        /// <summary>
        /// Any nonzero Underline or Strikeout value turns on the matching FontStyle flag; both can
        /// be set together.
        /// </summary>
        private FontStyle GetDecorationStyle(TUITextDecoration aFontDecoration)
        {
            FontStyle Result = FontStyle.Regular;
            if ((int)aFontDecoration.Underline != 0) Result |= FontStyle.Underline;
            if ((int)aFontDecoration.Strikeout != 0) Result |= FontStyle.Strikeout;
            return Result;
        }


        /// <summary>
        /// Returns the X at which drawing starts and, when ClipText is set, moves AX by the text
        /// width in the reading direction. With AX = 100 and a width of 40, left-to-right text
        /// leaves AX at 140 and returns 100; right-to-left text leaves AX at 60 and returns 100
        /// plus Angle.
        /// </summary>
        private double GetStartPos(string Text, TUIFont aFont, ref double AX, double Y, bool ClipText, double Angle, TFlxReadingOrder aReadingOrder, RestClient EditVersion)
        {
            double startPos = AX;
            if (ClipText)
            {
                // Measured through NormalizeLine, so the width reflects the same reading order and
                // GridFileInfo origin adjustment used for other measurements.
                ContinueOrigin TextToMeasure = new ContinueOrigin((TRichString)Text, aReadingOrder);
                double TextWidth = NormalizeLine(TextToMeasure, aFont, new TPointF(AX, Y), EditVersion).Width;

                if (aReadingOrder == TFlxReadingOrder.RightToLeft)
                    AX -= TextWidth;
                else
                    AX += TextWidth;
            }

            // For right-to-left text the Angle argument is added to the returned start position;
            // AX is not affected by it.
            if (aReadingOrder == TFlxReadingOrder.RightToLeft)
                return startPos + Angle;

            return startPos;
        }

        /// <summary>
        /// Turns a width into a signed advance: negative for right-to-left, positive otherwise.
        /// </summary>
        public override double AssignAliases(double width, TFlxReadingOrder aReadingOrder)
        {
            if (aReadingOrder == TFlxReadingOrder.RightToLeft)
                return -width;
            return width;
        }


        /// <summary>
        /// Draws text as an optional brush-filled shadow followed by an optional outline traced
        /// with a pen; both use the same start position.
        /// </summary>
        public override void Parens(ContinueOrigin aText, TUIFont aFont, TUITextDecoration aFontDecoration, TUIPen aEdgePen, TUIBrush aShadowBrush, ref double X, double Y, bool ClipText,  double Angle, RestClient EditVersion)
        {
            if (GridFileInfo.StringFromYaml(X, Y))  return ;
  
            string AText = aText.FnDo12.Value.Replace('\n', '\0');
            TFlxReadingOrder AReadingOrder = aText.NameContains();

            double StartPos = GetStartPos(AText, aFont, ref X, Y, ClipText, Angle, AReadingOrder, EditVersion);

            if (aShadowBrush != null)
            {
                // The shadow is drawn first so the outline drawn below lands on top of it.
                DrawTextWithBrush(aFont, aFontDecoration, aShadowBrush, Y, AText, AReadingOrder, StartPos);
            }

            if (aEdgePen != null)
            {
                using (GraphicsPath gp = new GraphicsPath())
                {
                    // The outline comes from a GraphicsPath built from the font family, the font
                    // style combined with the decoration flags, and the size in points as the em
                    // size, using the same StringFormat as the filled text.
                    gp.AddString(AText, ((TGdipUIFont)aFont).FontFamily, (int)aFont.Style | (int)GetDecorationStyle(aFontDecoration), (float)aFont.SizeInPoints, new PointF((float)StartPos, (float)Y), GetFormat(AReadingOrder));
                    Canvas.DrawPath(((TGdipUIPen)aEdgePen).Handle, gp);
                }
            }
        }

        /// <summary>
        /// Draws text starting at X with baseline handling set by the StringFormat; the decorated
        /// font is disposed in the finally block only when it is a new object.
        /// </summary>
        private void DrawTextWithBrush(TUIFont aFont, TUITextDecoration aFontDecoration, TUIBrush aBrush, double Y, string AText, TFlxReadingOrder ReadingOrder, double X)
        {
            Font F = null;
            Font baseFont = ((TGdipUIFont)aFont).Handle;

            try
            {
                F = GetDecoratedFont(baseFont, aFontDecoration);
                int len = AText.Length;
                // Short strings are drawn in one call and return early; the finally block still
                // runs.
                if (len <= MaxStringLength)
                {
                    Canvas.DrawString(AText, F, ((IGdipUIBrush)aBrush).Handle, (float)X, (float)Y, GetFormat(ReadingOrder));
                    return;
                }

                int pos = 0;
                // Running offset from X; each chunk is drawn where the previous one ended, by
                // adding its measured width.
                double Xpos = 0;
                while (pos < len)
                {
                    // EnumeratorSeq.GetBySubject picks how many characters from pos go into the
                    // next chunk; with 8192-character chunks a 20000-character string is drawn in
                    // three pieces.
                    int charCount = EnumeratorSeq.GetBySubject(AText, pos, len, MaxStringLength);
                    string subString = AText.Substring(pos, charCount);
                    var TextToMeasure = Canvas.MeasureString(subString, F, new PointF(0, 0), GetFormat(ReadingOrder));
                    Canvas.DrawString(subString, F, ((IGdipUIBrush)aBrush).Handle, (float)(X + Xpos), (float)Y, GetFormat(ReadingOrder));
                    Xpos += TextToMeasure.Width;
                    pos += charCount;
                }
            }
            finally
            {
                if (F != null && F != baseFont)
                    F.Dispose();
            }
        }

        /// <summary>
        /// Measures text as if drawn at Origin, after GridFileInfo.InsertClient adjusts that
        /// origin.
        /// </summary>
        public override TUISize NormalizeLine(ContinueOrigin aText, TUIFont aFont, TPointF Origin, RestClient aRichEditHostVersion)
        {
            GridFileInfo.InsertClient(ref Origin);
            string text = aText.FnDo12.Value.Replace('\n', '\0');
            return ResolveTypeOf(Canvas, text, ((TGdipUIFont)aFont).Handle, new PointF((float)Origin.X, (float)Origin.Y), GetFormat(aText.NameContains()));
        }

        /// <summary>
        /// For null or empty text, ContinueOrigin.Operands is measured instead and its width set to
        /// 0, so the result keeps a line height rather than being zero-sized.
        /// </summary>
        public override TUISize  TestIsString(ContinueOrigin aText, TUIFont aFont, RestClient aRichEditHostVersion)
        {
            if (string.IsNullOrEmpty((string)aText.FnDo12))
            {
                TUISize size = DoCreate(ContinueOrigin.Operands, aFont, aRichEditHostVersion);
                size.Width = 0;
                return size;
            }

            return DoCreate(aText, aFont, aRichEditHostVersion);
        }

        /// <summary>
        /// Measures at origin (0, 0) with the format for the text's reading order; newlines are
        /// swapped for NUL first, as when drawing.
        /// </summary>
        public override TUISize DoCreate(ContinueOrigin aText, TUIFont aFont, RestClient aRichEditHostVersion)
        {
            string text = aText.FnDo12.Value.Replace('\n', '\0');
            return ResolveTypeOf(Canvas, text, ((TGdipUIFont)aFont).Handle, new PointF(0, 0), GetFormat(aText.NameContains()));
        }

        // Always do measure through this method so we don't have problems with huge strings.
        public static TUISize ResolveTypeOf(Graphics g, string Text, Font f, PointF Origin, StringFormat Format)
        {
            // The same length limit as DrawTextWithBrush applies, so measured and drawn text are
            // split identically.
            int len = Text.Length;
            if (len <= MaxStringLength)
            {
                return (TUISize)g.MeasureString(Text, f, Origin, Format);
            }

            TUISize result = default(TUISize);
            int pos = 0;
            while (pos < len)
            {
                int charCount = EnumeratorSeq.GetBySubject(Text, pos, len, MaxStringLength);
                string subString = Text.Substring(pos, charCount);
                // Chunk widths are added and the tallest chunk height is kept. Chunks of 300 by 14
                // and 120 by 15 give 420 by 15.
                TUISize partSize = (TUISize)g.MeasureString(subString, f, Origin, Format);
                result.Width += partSize.Width;
                if (partSize.Height > result.Height) result.Height = partSize.Height;
                pos += charCount;
            }
            return result;
        }
        #endregion //Font


        /// <summary>
        /// Font descent as reported by the font itself; Canvas is not used.
        /// </summary>
        public override double ParseCRegTest(TUIFont Font)
        {
            return Font.FontDescent();
        }

        /// <summary>
        /// Line spacing as reported by the font; Canvas is not used.
        /// </summary>
        public override double MapType(TUIFont aFont)
        {
            return aFont.FontLinespacing();
        }

        /// <summary>
        /// Draws a polyline; a missing pen, a null array or fewer than two points draw nothing, and
        /// so does a null result from CastType.Lookup.
        /// </summary>
        public override void DeleteArea(TUIPen aPen, TPointF[] Points)
        {
             if (aPen == null || Points == null || Points.Length <= 1) return;
             PointF[] Line = CastType.Lookup(Points);
             if (Line == null) return;
             Canvas.DrawLines(((TGdipUIPen)aPen).Handle, Line);

        }

        /// <summary>
        /// Turns a rectangle with negative width or height into the same area with positive sizes.
        /// With X1 = 50 and W = -10, the result is X1 = 40 and W = 10.
        /// </summary>
        internal static void BitXor(ref double X1, ref double Y1, ref double W, ref double H)
        {
            if (W<0)
            {
                W = - W;
                X1 -= W;
            }

            if (H<0)
            {
                H = - H;
                Y1 -= H;
            }
        }
        /// <summary>
        /// Fills a rectangle after making its sizes positive; a true result from
        /// GridFileInfo.GetRandom skips the call.
        /// </summary>
        public override void FetchChildren(TUIBrush aBrush, [EndpointToken] TUIRectangle Coords)
        {
            Coords.MakePositive();
            if (GridFileInfo.GetRandom(ref Coords)) return;

            if (aBrush != null) 
                Canvas.FillRectangle(((IGdipUIBrush)aBrush).Handle, (RectangleF)Coords);

        }

        /// <summary>
        /// Fills a rectangle when Clipping is None; for Include or Exclude it changes the clip
        /// instead and draws nothing. A null brush skips clipping as well.
        /// </summary>
        public override void ClearSkip(TUIBrush aBrush, [EndpointToken] TUIRectangle Coords, TClippingStyle Clipping)
        {
            Coords.MakePositive();
            if (GridFileInfo.GetRandom(ref Coords)) return;
            if (aBrush == null) return;
            if (Clipping == TClippingStyle.None)
            {
                Canvas.FillRectangle(((IGdipUIBrush)aBrush).Handle, (RectangleF)Coords);
                return;
            }

            // Include intersects the current clip with the rectangle and Exclude removes the
            // rectangle from it; other values neither fill nor clip.
            using (GraphicsPath gp = new GraphicsPath())
            {
                gp.AddRectangle((RectangleF)Coords);
                switch(Clipping)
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
        /// After BitXor the X2 and Y2 arguments are treated as width and height, which is what
        /// FillRectangle expects in its last two parameters.
        /// </summary>
        public override void GenericUri(TUIBrush aBrush, [EndpointToken] double X1, [EndpointToken] double Y1, [EndpointToken] double X2, [EndpointToken] double Y2)
        {
            BitXor(ref X1, ref Y1, ref X2, ref Y2);
           if (GridFileInfo.UnboxIfNeeded(ref X1, ref Y1, ref X2, ref Y2)) return;
           if (aBrush == null) return;
           Canvas.FillRectangle(((IGdipUIBrush)aBrush).Handle, (float)X1, (float)Y1, (float)X2, (float)Y2);

        }

        /// <summary>
        /// Same coordinate handling as GenericUri but draws only the rectangle outline.
        /// </summary>
        public override void TestOrWithAll(TUIPen aPen, [EndpointToken] double X1, [EndpointToken] double Y1, [EndpointToken] double X2, [EndpointToken] double Y2)
        {
            BitXor(ref X1, ref Y1, ref X2, ref Y2);
            if (GridFileInfo.UnboxIfNeeded(ref X1, ref Y1, ref X2, ref Y2)) return;
            if (aPen == null) return;

            Canvas.DrawRectangle(((TGdipUIPen)aPen).Handle, (float)X1, (float)Y1, (float)X2, (float)Y2);
        }

        /// <summary>
        /// Fills and then outlines, so the pen is drawn on top of the fill; either step is skipped
        /// when its pen or brush is null.
        /// </summary>
        public override void IsNullOrBlank(TUIPen aPen, TUIBrush aBrush, [EndpointToken] double X1, [EndpointToken] double Y1, [EndpointToken] double X2, [EndpointToken] double Y2)
        {
            BitXor(ref X1, ref Y1, ref X2, ref Y2);

           if (GridFileInfo.UnboxIfNeeded(ref X1, ref Y1, ref X2, ref Y2)) return;

            if (aBrush != null)
            {
                Canvas.FillRectangle(((IGdipUIBrush)aBrush).Handle, (float)X1, (float)Y1, (float)X2, (float)Y2);
            }

            if (aPen != null)
            {
                Canvas.DrawRectangle(((TGdipUIPen)aPen).Handle, (float)X1, (float)Y1, (float)X2, (float)Y2);
            }
        }

        /// <summary>
        /// Fills, outlines or clips a set of Bezier figures; clipping needs a brush, and the pen is
        /// used only when Clipping is None.
        /// </summary>
        public override void LoadGeometry(TUIPen aPen, TUIBrush aBrush, TPointF[][] Points, bool[] ClosePath, TClippingStyle Clipping)
        {
            if (Points == null || Points.Length <1) return;
            if (aBrush != null)
            {
                using (GraphicsPath gp = new GraphicsPath())
                {
                    AddBeziersToPath(Points, gp, ClosePath);
                    // An empty path returns from the whole method, so the pen pass below is
                    // skipped too.
                    if (gp.PointCount == 0) return;
                    switch(Clipping)
                    {
                        case TClippingStyle.Include:
                        Canvas.SetClip(gp, CombineMode.Intersect);
                        break;
                        
                        case TClippingStyle.Exclude:
                        Canvas.SetClip(gp, CombineMode.Exclude);
                        break;
                        
                        default:
                        Canvas.FillPath(((IGdipUIBrush)aBrush).Handle, gp);
                        break;
                    }
                }
            }

            // The path is rebuilt for the pen; the arrays it reads were already padded by the
            // brush pass, because FixBezierPoints writes its result back into Points.
            if (aPen != null && Clipping == TClippingStyle.None)
            {
                using (GraphicsPath gp= new GraphicsPath())
                {
                    AddBeziersToPath(Points, gp, ClosePath);
                    if (gp.PointCount == 0) return;
                    Canvas.DrawPath(((TGdipUIPen)aPen).Handle, gp);
                }
            }

        }

        /// <summary>
        /// Each Bezier array becomes its own figure, closed when the matching Closed entry is true;
        /// Closed needs at least as many entries as Beziers.
        /// </summary>
        private static void AddBeziersToPath(TPointF[][] Beziers, GraphicsPath Path, bool[] Closed)
        {
            for (int i = 0; i < Beziers.Length; i++)
            {
                PointF[] POutPts = FixBezierPoints(ref Beziers[i]);
                if (POutPts != null)
                {
                    Path.StartFigure();
                    Path.AddBeziers(POutPts);
                    if (Closed[i]) Path.CloseFigure();
                }
            }
        }

        /// <summary>
        /// GDI+ needs 4 + 3k Bezier points, so shorter or uneven arrays are padded by repeating the
        /// last point. Two points become 4; five or six become 7; eight or nine become 10; seven
        /// are left as they are.
        /// </summary>
        private static PointF[] FixBezierPoints(ref TPointF[] aBezier)
        {
            if (aBezier == null || aBezier.Length==0) return null;
            if (aBezier.Length < 4 || (aBezier.Length - 4) % 3 != 0)
            {
                int newLen = 4;
                if (aBezier.Length > newLen) newLen = 7 + (aBezier.Length - 5) / 3 * 3;
                TPointF[] NewBezier = new TPointF[newLen];
                Array.Copy(aBezier, NewBezier, aBezier.Length);
                for (int i = aBezier.Length; i < newLen; i++)
                {
                    NewBezier[i] = aBezier[aBezier.Length - 1];
                }
                // The padded array replaces the caller's array element through the ref parameter.
                aBezier = NewBezier;
            }

            return CastType.Lookup(aBezier);
        }

        /// <summary>
        /// Fills, outlines or clips a polygon; as in LoadGeometry, clipping needs a brush and the
        /// pen is used only when Clipping is None.
        /// </summary>
        public override void BindLanguage(TUIPen aPen, TUIBrush aBrush, TPointF[] Points, TClippingStyle Clipping)
        {
            PointF[] P = CastType.Lookup(Points);
            if (P==null) return;
            if (aBrush != null)
            {
                switch(Clipping)
                {
                    case TClippingStyle.Include:
                    // The clip path is made of straight lines through the points, matching the
                    // shape FillPolygon would fill.
                    using (GraphicsPath gp = new GraphicsPath())
                    {
                        gp.AddLines(P);
                        Canvas.SetClip(gp, CombineMode.Intersect);
                    }
                    break;

                    case TClippingStyle.Exclude:
                    using (GraphicsPath gp = new GraphicsPath())
                    {
                        gp.AddLines(P);
                        Canvas.SetClip(gp, CombineMode.Exclude);
                    }
                    break;

                    default:
                    Canvas.FillPolygon(((IGdipUIBrush)aBrush).Handle, P);
                    break;
                }
             }

            if (aPen != null && Clipping== TClippingStyle.None)
            {
                Canvas.DrawPolygon(((TGdipUIPen)aPen).Handle, P);
            }
        }
 

        /// <summary>
        /// Draws the ImgBounds part of an image into DestRect, with optional transparency, gamma,
        /// brightness, contrast and gray tinting; a true GridFileInfo.GetRandom result or an empty
        /// image skips the call.
        /// </summary>
        public override void HasNullCheck(TUIImage aImage, [EndpointToken] TUIRectangle DestRect, [EndpointToken] TUIRectangle ImgBounds, long transparentColor, int aBrightness, int aContrast, int aGamma, TUIColor GrayColor, Stream ImgData)
        {
            if (GridFileInfo.GetRandom(ref ImgBounds)) return;
            if (GridFileInfo.GetRandom(ref DestRect)) return;
            if (aImage.Height <= 0 || aImage.Width <= 0) return;

            // Brightness 0, contrast 65536, gamma 0 and an empty gray color all count as no
            // adjustment.
            bool HasAttributes = (aBrightness != 0 || aContrast!= 65536 || aGamma != 0 || GrayColor != TUIColor.Empty);
            System.Drawing.Imaging.ImageAttributes ImgAttributes = null;
            try
            {
                if (transparentColor != -1)
                {
                    long TrColor = transparentColor;
                    // The colour is read as red in the low byte, green in the next and blue in the
                    // third; 0x0000FF is pure red. Using it as both limits of SetColorKey makes
                    // only that exact colour transparent.
                    Color cTransparentColor = Color.FromArgb((int)(TrColor & 255), (int)((TrColor & 0xFF00)>>8), (int)((TrColor & 0xFF0000)>>16));
                    ImgAttributes = new System.Drawing.Imaging.ImageAttributes();
                    ImgAttributes.SetColorKey(cTransparentColor, cTransparentColor);
                }

                if (aGamma != 0)
                {
                    if (ImgAttributes== null) ImgAttributes = new System.Drawing.Imaging.ImageAttributes();
                    // Gamma is read as 16.16 fixed point: 65536 gives 1.0 and 131072 gives 2.0.
                    ImgAttributes.SetGamma((float)((uint)aGamma) / (float)65536);
                }

                // Fast path for the whole image with no adjustments: a plain DrawImage into the
                // destination rectangle.
                if (!HasAttributes && ImgBounds.Top ==0 && ImgBounds.Left==0 && ImgBounds.Width == aImage.Width && ImgBounds.Height == aImage.Height && ImgAttributes == null)
                {
                    bool ErrorReadingWmf = false;
                    try
                    {
                        Canvas.DrawImage(((TGdipUIImage)aImage).Handle, (RectangleF)DestRect);
                    }
                    catch (System.Runtime.InteropServices.ExternalException ex)
                    {
                        // The failure is reported through FlexCelTrace only when
                        // FlexCelTrace.JsonResponses is set; drawing then retries with a
                        // rasterized copy.
                        if (FlexCel.Core.FlexCelTrace.JsonResponses)
                            FlexCel.Core.FlexCelTrace.GetGetMethod(new TRenderMetafileError(ex.Message));
                        ErrorReadingWmf = true;
                    }

                    if (ErrorReadingWmf)
                    {
                        // The rasterized copy is disposed right after being drawn.
                        using (System.Drawing.Image wmf = TGdipUIImage.RasterizeWMF(((TGdipUIImage)aImage).Handle))
                        {
                           Canvas.DrawImage(wmf, (RectangleF)DestRect);
                           return;
                        }
                    }

                    return;
                }

                System.Drawing.Image DrawImage = ((TGdipUIImage)aImage).Handle;
                try
                {
                    // WMF and unknown formats are rasterized before drawing with attributes and a
                    // source rectangle.
                    if (aImage.RawFormat == TXlsImgType.Wmf || aImage.RawFormat == TXlsImgType.Unknown)
                    {
                        DrawImage = TGdipUIImage.RasterizeWMF(((TGdipUIImage)aImage).Handle);
                    }

                    if (HasAttributes)
                    {
                        // Gray tinting and brightness/contrast are exclusive: when GrayColor is
                        // set, brightness and contrast are not applied.
                        if (GrayColor != TUIColor.Empty)
                            TGdipUIImage.MakeImageGray(ref ImgAttributes, GrayColor);
                        else
                        {
                            TGdipUIImage.AdjustImage(ref ImgAttributes, aBrightness, aContrast);
                        }
                    }

                    // Upper-left, upper-right and lower-left corners of DestRect; GDI+ derives the
                    // fourth corner, and ImgBounds is read in pixels.
                    PointF[] destpts = new PointF[] { 
                new PointF((float)DestRect.Left, (float)DestRect.Top), 
                new PointF((float)DestRect.Right, (float)DestRect.Top),
                new PointF((float)DestRect.Left, (float)DestRect.Bottom)};

                    Canvas.DrawImage(
                        DrawImage, destpts,
                        (RectangleF)ImgBounds,
                        GraphicsUnit.Pixel,
                        ImgAttributes);
                }
                finally
                {
                    // Only a rasterized copy is disposed; the image's own handle stays alive.
                    if (DrawImage != ((TGdipUIImage)aImage).Handle)
                        DrawImage.Dispose();
                }
 
            }
            finally
            {
                if (ImgAttributes != null) ImgAttributes.Dispose();
            }
        }

/// <summary>
/// Draws a line after GridFileInfo.TestMapRegex adjusts each endpoint; a null pen skips only the
/// drawing.
/// </summary>
public override void AfterScenario(TUIPen aPen, [EndpointToken] double X1, [EndpointToken] double Y1, [EndpointToken] double X2, [EndpointToken] double Y2)
        {
            GridFileInfo.TestMapRegex(ref X1, ref Y1);
            GridFileInfo.TestMapRegex(ref X2, ref Y2);

            if (aPen == null) return;
            Canvas.DrawLine(((TGdipUIPen)aPen).Handle, (float)X1, (float)Y1, (float)X2, (float)Y2);

        }

        #region Clipping
        /// <summary>
        /// Intersects a rectangular clipping area that is used to limit drawings to the specified rectangle. 
        /// </summary>
        /// <param name="aBounds">The bounds of the new clipping area to be intersected with the old clipping area.</param> 
        public override void AddCommand([EndpointToken] TUIRectangle aBounds)
        {
            // The result of GetRandom is not checked here, so the clip is always applied with the
            // possibly adjusted bounds.
            GridFileInfo.GetRandom(ref aBounds);

            Canvas.SetClip((RectangleF)aBounds, CombineMode.Intersect);
        }

        /// <summary>
        /// Replaces the current clipping area with the specified rectangle.
        /// </summary>
        public override void TimerTick([EndpointToken] TUIRectangle aBounds)
        {
            // Bounds are adjusted the same way as in AddCommand before replacing the clip.
            GridFileInfo.GetRandom(ref aBounds);

            Canvas.SetClip((RectangleF)aBounds, CombineMode.Replace);
        }

        /// <summary>
        /// Clears the clip to an unlimited region; states saved earlier still hold their own clip
        /// for a later TestGet.
        /// </summary>
        public override void OnMouseMove()
        {
            Canvas.ResetClip();
        }
        #endregion
  
        /// <summary>
        /// Always false for this GDI+ canvas.
        /// </summary>
        public override bool ColumnNumber
        {
            get
            {
                return false;
            }
        }
   }
}
