using System;
using Foundation;
using FlexCel.Core;
namespace FlexCel.Draw
{
    /// <summary>
    /// Draws onto a CoreGraphics context. Most drawing calls first pass coordinates through
    /// PointOutside, so out-of-range points are either adjusted or cause the call to be skipped.
    /// </summary>
    internal class OSXGraphics : FlexCel.Core.TBaseGraphics
    {
        private CoreGraphics.CGContext Canvas;
        /// <summary>
        /// Nesting depth of CreateSFormat/DestroySFormat. Only the outermost pair touches the
        /// canvas state.
        /// </summary>
        private int SFormatCount = 0;
        /// <summary>
        /// Set only by the constructor. It decides whether ReleaseGraphics disposes the context or
        /// just drops the reference.
        /// </summary>
        private bool NeedsDisposeCanvas;
        private FlexCel.Core.TPaperDimensions FPageSize;

        /// <summary>
        /// Creates a new OSXGraphics class.
        /// </summary>
        /// <param name="aCanvas">The Graphics object where graphics will be drawed.</param>
        /// <param name="aPageSize">Size of the page to draw in points.</param>
        /// <param name="aNeedsDisposeCanvas">True if the Graphics need to be disposed when calling ReleaseGraphics()</param>
        internal OSXGraphics(CoreGraphics.CGContext aCanvas, FlexCel.Core.TPaperDimensions aPageSize, bool aNeedsDisposeCanvas)
        {
            Canvas = aCanvas;
            FPageSize = aPageSize;
            NeedsDisposeCanvas = aNeedsDisposeCanvas;
            // Nothing is clipped yet, so the first SetClipReplace must not restore a state it
            // never saved.
            Clipped = false;
            ClipRect = TUIRectangle.Empty;
        }

        /// <summary>
        /// Creates a new OSXGraphics class.
        /// </summary>
        /// <param name="aCanvas">The Graphics object where graphics will be drawed.</param>
        /// <param name="aPageSize">Size of the page to draw in points.</param>
        internal OSXGraphics(CoreGraphics.CGContext aCanvas, FlexCel.Core.TPaperDimensions aPageSize)
            : this(aCanvas, aPageSize, false)
        {
        }

        /// <summary>
        /// Releases the Graphics object.
        /// </summary>
        public void ReleaseGraphics()
        {
            // Calling this a second time does nothing because Canvas is already null. Any drawing
            // call after release will fail on the null Canvas.
            if (Canvas != null)
            {
                if (NeedsDisposeCanvas) Canvas.Dispose();
                Canvas = null;
            }
        }

        private bool Clipped;
        private TUIRectangle ClipRect;

		public override bool CanRenderRichText => false;

        /// <summary>
        /// Creates resources for string format.
        /// </summary>
        public override void CreateSFormat()
        {
            // Calls nest. Only the first one pushes states, so an inner call must not push again,
            // or the pops in DestroySFormat would no longer match.
            SFormatCount++;
            if (SFormatCount > 1) return;

            // The outer saved state holds the context as it was before the text matrix changed, so
            // the final restore brings back the caller's text matrix.
            SaveState();
            // Flips text vertically. The page space has y growing downward, and without this flip
            // glyphs would come out upside down.
            Canvas.TextMatrix = new CoreGraphics.CGAffineTransform(1, 0, 0, -1, 0, 0);
            // This second state is the base that SetClipReplace and ResetClip restore to and then
            // save again. It keeps the flipped text matrix but not any later clip.
            SaveState();

            base.CreateSFormat();
        }

        /// <summary>
        /// Destroys resources for string format.
        /// </summary>
        public override void DestroySFormat()
        {
            // Pops happen only when the count returns to 0, matching the two SaveState calls in
            // CreateSFormat. Extra calls push the count below 0 without popping anything.
            SFormatCount--;
            if (SFormatCount > 0) return;
            // After ReleaseGraphics the canvas is gone, so there is nothing to pop.
            if (Canvas != null)
            {
                RestoreState();
                RestoreState();
                SetClipped(false, FlexCel.Core.TUIRectangle.Empty);
            }

            base.DestroySFormat();
        }

        /// <summary>
        /// Returns the clipping boundaries in pixels.
        /// </summary>
        public override FlexCel.Core.TUIRectangle ClipBounds

        {
            get
            {
                return (FlexCel.Core.TUIRectangle)Canvas.GetClipBoundingBox();
            }
        }

        /// <summary>
        /// Stores the current graphics manipulation state (Clip and transform matrix) in the stack.
        /// </summary>
        public override void SaveState()
        {
            Canvas.SaveState();
        }

        /// <summary>
        /// Rotates the transformation matrix locating the center of rotation at x,y
        /// </summary>
        /// <param name="x">X position of the center of rotation</param>
        /// <param name="y">Y position of the center of rotation</param>
        /// <param name="Alpha">Angle of rotation in degrees.</param>
        public override void Rotate(double x, double y, double Alpha)
        {
            // When the center falls outside the range PointOutside accepts, the matrix is left
            // unchanged rather than rotated around a clamped point.
            if (PointOutside.CheckOnly(x, y)) return;
            Canvas.TranslateCTM((nfloat)x, (nfloat)y);
            // The angle is negated and converted to radians, for example Alpha 90 gives -π/2. This
            // makes a positive angle turn clockwise in the flipped page space.
            Canvas.RotateCTM((nfloat)((-Alpha * Math.PI) / 180f));
            Canvas.TranslateCTM((nfloat)(-x), (nfloat)(-y));
        }

        /// <summary>
        /// Scales the transformation matrix by xScale, yScale
        /// </summary>
        /// <param name="xScale">Horizontal scale factor</param>
        /// <param name="yScale">Vertical scale factor</param>
        public override void Scale(double xScale, double yScale)
        {
            Canvas.ScaleCTM((nfloat)xScale, (nfloat)yScale);
        }

        /// <summary>
        /// Scales the transformation matrix by xScale, yScale, placing the new origin at position X,Y.
        /// </summary>
        /// <param name="x">Position of the new origin</param>
        /// <param name="y">Position of the new origin</param>
        /// <param name="xScale">Horizontal scale factor</param>
        /// <param name="yScale">Vertical scale factor</param>
        public override void Scale(double x, double y, double xScale, double yScale)
        {
            // Translate, scale, then translate back, so that (x, y) stays fixed. For example, with
            // scale 2 and x 10, the point 10 maps to 10 and 15 maps to 20.
            Canvas.TranslateCTM((nfloat)x, (nfloat)y);
            Canvas.ScaleCTM((nfloat)xScale, (nfloat)yScale);
            Canvas.TranslateCTM((nfloat)(-x), (nfloat)(-y));
        }

        /// <summary>
        /// Converts a given point with the current transformation matrix.
        /// </summary>
        public override FlexCel.Core.TPointF Transform(FlexCel.Core.TPointF p)
        {
            // This can change p before it is transformed, so the result is for the checked point,
            // not for the one passed in.
            PointOutside.Check(ref p);
            var matrix = Canvas.GetCTM();

            // This is the affine map x' = xx·x + xy·y + x0. For example, the identity matrix with
            // x0 = 5 turns (1, 2) into (6, 2).
            return new FlexCel.Core.TPointF(
                matrix.xx * p.X + matrix.xy * p.Y + matrix.x0,
                matrix.yx * p.X + matrix.yy * p.Y + matrix.y0);
        }

        /// <summary>
        /// Restores the graphics manipulation state (Clip and transform matrix) stored in the state stack by the last call to SaveState() method. 
        /// </summary>
        public override void RestoreState()
        {
            Canvas.RestoreState();
        }

        /// <summary>
        /// State of the transformation matrix.
        /// Matrix is {m[0], m[1]}
        ///           {m[2], m[3]}
        ///           {m[4], m[5]}
        /// </summary>
        public override double[] GetMatrix()
        {
            var matrix = Canvas.GetCTM();
            // The order is xx, yx, xy, yy, x0, y0, which matches the m[0..5] layout in the
            // summary.
            return new double[]
            {
                matrix.xx, matrix.yx,
                matrix.xy, matrix.yy,
                matrix.x0, matrix.y0
            };
        }

        /// <summary>
        /// Draws a text with the given format.
        /// </summary>
        /// <param name="Text">The text to draw.</param>
        /// <param name="aFont">Standard font</param>
        /// <param name="aTextDecoration">Additional information for the font.</param>
        /// <param name="aBrush">Brush to use.</param>
        /// <param name="x">Left position. It will increase as text is printed.</param>
        /// <param name="y">Bottom position.</param>
        /// <param name="needsToIncX">True if the x parameter should be incremented with the width of the string.</param>
        /// <param name="xExtent">Extent when writting in right to left direction. (e.g. Arabic text. Should be same as x on last call. Set to 0 if not known)</param>
        /// <param name="UIInfo">Extra information needed to proper print the text.</param>
        public override void DrawString(TTextAndUnicodeInfo Text, TUIFont aFont, TUITextDecoration aTextDecoration, TUIBrush aBrush, ref double x, double y, bool needsToIncX, double xExtent, TUIInfo UIInfo)
        {
            DrawString(Text, aFont, aTextDecoration, null, aBrush, ref x, y, needsToIncX, xExtent, UIInfo);
        }

        /// <summary>
        /// Draws a text with the given format.
        /// </summary>
        /// <param name="Text">The text to draw.</param>
        /// <param name="aFont">Standard font</param>
        /// <param name="aTextDecoration">Additional information for the font.</param>
        /// <param name="aPen">Pen to use.</param>
        /// <param name="aBrush">Brush to use.</param>
        /// <param name="x">Left position. It will increase as text is printed.</param>
        /// <param name="y">Bottom position.</param>
        /// <param name="needsToIncX">True if the x parameter should be incremented with the width of the string.</param>
        /// <param name="xExtent">Extent when writting in rigth to left direction. (e.g. Arabic text. Should be same as x on last call. Set to 0 if not known)</param>
        /// <param name="UIInfo">Extra information needed to proper print the text.</param>
        public override void DrawString(TTextAndUnicodeInfo Text, TUIFont aFont, TUITextDecoration aTextDecoration, TUIPen aPen, TUIBrush aBrush, ref double x, double y, bool needsToIncX, double xExtent, TUIInfo UIInfo)
        {
            double x0 = x;
            // The width is measured before x moves, so the advance and the right-to-left shift use
            // the same width.
            double DTW = MeasureString(Text, aFont, new TPointF(x, y), UIInfo).Width;

            // x advances even when the string is skipped below as outside, so later runs on the
            // same line keep their positions.
            if (needsToIncX) x += IncX(DTW, Text.DefinedReadingOrder());
            // For right-to-left text, the string is placed so it ends at xExtent. For example,
            // with x0 10, xExtent 100 and width 30, drawing starts at 80.
            if (Text.DefinedReadingOrder() == FlexCel.Core.TFlxReadingOrder.RightToLeft)
                x0 += xExtent - DTW;
            if (PointOutside.CheckOnly(x0, y)) return;
            // The incoming y is the bottom of the text, but CoreText places the baseline, so y
            // moves up by the font's descent.
            y = y - FontDescent(aFont);

            // Line feeds become NUL characters, so the whole string is laid out as a single CTLine
            // instead of breaking.
            string s = (string)Text.Text.Replace("\n", "\0");

            int attCount = 1;
            // Eight slots leave room for at most six attributes: font, color, stroke width, stroke
            // color, underline and paragraph style. Adding attributes beyond eight slots would
            // overflow the arrays.
            NSObject[] AttKey = new NSObject[8];
            NSObject[] AttVal = new NSObject[8];
            AttKey[attCount - 1] = CoreText.CTStringAttributeKey.Font;
            AttVal[attCount - 1] = NSObject.FromObject(((TOSXUIFont)aFont).Handle);

            var ForegroundColor = default(CoreGraphics.CGColor);
            try
            {
                // Only solid brushes set a text color. Other brush kinds draw with CoreText's
                // default foreground.
                if (aBrush != null)
                {
                    var SolidBrush = aBrush as TOSXUISolidBrush;
                    if (SolidBrush != null)
                    {
                        attCount++;
                        AttKey[attCount - 1] = CoreText.CTStringAttributeKey.ForegroundColor;
                        ForegroundColor = CGUtils.CreateColor(SolidBrush.Color);
                        AttVal[attCount - 1] = NSObject.FromObject(ForegroundColor);
                    }
                }

                var strokeColor = default(CoreGraphics.CGColor);
                try
                {
                    var strokeWidthNumber = default(NSNumber);
                    try
                    {
                        if (aPen != null)
                        {
                            // A stroke width is a percentage of the font size in CoreText, not
                            // points.
                            attCount++;
                            AttKey[attCount - 1] = CoreText.CTStringAttributeKey.StrokeWidth;
                            nfloat sw = (nfloat)aPen.Width;
                            // A negative stroke width makes CoreText fill and stroke the glyphs. A
                            // positive one strokes only, leaving hollow outlines when there is no
                            // brush.
                            if (aBrush != null) sw = -sw;
                            strokeWidthNumber = new NSNumber(sw);
                            AttVal[attCount - 1] = strokeWidthNumber;

                            attCount++;
                            AttKey[attCount - 1] = CoreText.CTStringAttributeKey.StrokeColor;
                            strokeColor = CGUtils.CreateColor(aPen.Color);
                            AttVal[attCount - 1] = NSObject.FromObject(strokeColor);

                        }

                        var l = default(NSNumber);
                        try
                        {
                            if (aTextDecoration.Underline != FlexCel.Core.TUIUnderline.None)
                            {
                                attCount++;
                                AttKey[attCount - 1] = CoreText.CTStringAttributeKey.UnderlineStyle;
                                nfloat n = 1;
                                // 9 is the CoreText double-underline style. Every other non-None
                                // underline kind is drawn as a single line.
                                if (aTextDecoration.Underline == FlexCel.Core.TUIUnderline.Double) n = 9;
                                l = new NSNumber(n);
                                AttVal[attCount - 1] = l;
                            }

                            var ParagraphStyle = default(CoreText.CTParagraphStyle);
                            try
                            {
                                CalcParagraphStyle(Text, ref attCount, AttKey, AttVal, ref ParagraphStyle);

                                // Only the first attCount pairs are used. The unused slots in the
                                // arrays stay null and are ignored.
                                using (var AttDic = NSDictionary.FromObjectsAndKeys(AttVal, AttKey, attCount))
                                using (var ast = new NSMutableAttributedString(s, AttDic))
                                {
                                    // Per-run fonts and colors are applied over the base
                                    // attributes. For rich text they replace the base font and
                                    // color within each run.
                                    MakeRTF(ast, Text, UIInfo);

                                    using (var iCTLine = new CoreText.CTLine(ast))
                                    {
                                        // Clears any dash pattern left by an earlier SelectPen, so
                                        // stroked text outlines come out solid.
                                        Canvas.SetLineDash(0, new nfloat[] { }, 0);

                                        Canvas.TextPosition = new CoreGraphics.CGPoint((nfloat)x0, (nfloat)y);
                                        iCTLine.Draw(Canvas);
                                        if (aTextDecoration.Strikeout != FlexCel.Core.TUIStrikeout.None)
                                        {
                                            CoreGraphics.CGRect bounds = iCTLine.GetImageBounds(Canvas);
                                            // With a solid brush, strikeout uses the brush color
                                            // at one fifth of the font size, for example 2 pt for
                                            // a 10 pt font. Otherwise it uses aPen, which may be
                                            // null.
                                            var Strikepen = (aBrush is TOSXUISolidBrush) ? TUIPen.Create(((TOSXUISolidBrush)aBrush).Color, aFont.SizeInPoints / 5) : aPen;
                                            try
                                            {
                                                // The strike line sits half the rendered glyph
                                                // height above the baseline and spans the measured
                                                // width DTW.
                                                DrawLine(Strikepen, x0, y - (double)bounds.Height / 2, x0 + DTW, y - (double)bounds.Height / 2);
                                            }
                                            finally
                                            {
                                                // Only the pen created just above is disposed. The
                                                // caller still owns aPen.
                                                if (Strikepen != aPen && Strikepen != null) Strikepen.Dispose();
                                            }
                                        }
                                    } 
                                }
                            }
                            finally
                            {
                                if (ParagraphStyle != null) ParagraphStyle.Dispose();
                            }
                        }
                        finally
                        {
                            if (l != null) l.Dispose();
                        }
                    }
                    finally
                    {
                        if (strokeWidthNumber != null) strokeWidthNumber.Dispose();
                    }

                }
                finally
                {
                    if (strokeColor != null) strokeColor.Dispose();
                }
            }
            finally
            {
                if (ForegroundColor != null) ForegroundColor.Dispose();
            }
        }

        private void MakeRTF(NSMutableAttributedString ast, TTextAndUnicodeInfo text, TUIInfo UIInfo)
        {
            // Plain text keeps the base attributes. Without UIInfo there is no way to map run
            // formats to fonts.
            if (string.IsNullOrEmpty(text.Text.Value))  return;
            if (UIInfo == null) return;

            for (int iR = 0; iR < text.Text.RTFRunCount; iR++)
            {
                var rtfRun = text.Text.RTFRun(iR);

                // Empty or backward runs are skipped, so no NSRange ever gets a negative length.
                int runLen = GetRunLen(rtfRun.FirstChar, text.Text, iR + 1);
                if (runLen <= 0) continue;

                var format = text.Text.GetFont(rtfRun.FontIndex);

                var range = new Foundation.NSRange(rtfRun.FirstChar, runLen);

                var uif = UIInfo.GetUIFont(format);
                ast.AddAttribute(CoreText.CTStringAttributeKey.Font, NSObject.FromObject(((TOSXUIFont)uif).Handle), range);

                // Run colors are applied only when a color mapper is supplied. Otherwise the run
                // keeps the base color.
                if (UIInfo.GetUIColor != null)
                {
                    var ForegroundColor = CGUtils.CreateColor(UIInfo.GetUIColor(format.Color));
                    ast.AddAttribute(CoreText.CTStringAttributeKey.ForegroundColor, NSObject.FromObject(ForegroundColor), range);
                }

                if (format.Underline != FlexCel.Core.TFlxUnderline.None)
                {
                    nfloat n = 1;
                    if (format.Underline == FlexCel.Core.TFlxUnderline.Double) n = 9;
                    var l = new NSNumber(n);
                    ast.AddAttribute(CoreText.CTStringAttributeKey.UnderlineStyle, l, range);
                }
            }
        }

        /// <summary>
        /// A run ends where the next run starts, or at the end of the text for the last run. For
        /// example, runs at 0 and 4 in a 10-character text have lengths 4 and 6.
        /// </summary>
        private int GetRunLen(int firstChar, FlexCel.Core.TRichString Text, int next)
        {
            if (next < Text.RTFRunCount)
                return Text.RTFRun(next).FirstChar - firstChar;
            else
                return Text.Length - firstChar;
        }

        /// <summary>
        /// Adds at most one attribute, so the caller's arrays need one free slot. The caller must
        /// dispose ParagraphStyle when it is set.
        /// </summary>
        private static void CalcParagraphStyle(TTextAndUnicodeInfo Text, ref int AttCount, NSObject[] AttKey, NSObject[] AttVal, ref CoreText.CTParagraphStyle ParagraphStyle)
        {
            switch (Text.DefinedReadingOrder())
            {
                case FlexCel.Core.TFlxReadingOrder.LeftToRight:
                    // Left-to-right order is forced only when the text itself starts
                    // right-to-left. Otherwise CoreText's natural direction is used.
                    if (Text.TextStartsRightToLeft)
                    {
                        AttCount++;
                        AttKey[AttCount - 1] = CoreText.CTStringAttributeKey.ParagraphStyle;
                        var settings = new CoreText.CTParagraphStyleSettings();
                        settings.BaseWritingDirection = CoreText.CTWritingDirection.LeftToRight;
                        settings.Alignment = CoreText.CTTextAlignment.Left;
                        ParagraphStyle = new CoreText.CTParagraphStyle(settings);
                        AttVal[AttCount - 1] = NSObject.FromObject(ParagraphStyle);
                    }
                    break;
                case FlexCel.Core.TFlxReadingOrder.RightToLeft:
                    AttCount++;
                    AttKey[AttCount - 1] = CoreText.CTStringAttributeKey.ParagraphStyle;
                    var settings2 = new CoreText.CTParagraphStyleSettings();
                    settings2.BaseWritingDirection = CoreText.CTWritingDirection.RightToLeft;
                    settings2.Alignment = CoreText.CTTextAlignment.Right;
                    ParagraphStyle = new CoreText.CTParagraphStyle(settings2);
                    AttVal[AttCount - 1] = NSObject.FromObject(ParagraphStyle);
                    break;
            }
        }

        /// <summary>
        /// Measures the size of a Text.
        /// </summary>
        /// <param name="Text">The text to measure.</param>
        /// <param name="aFont">Standard font</param>
        /// <param name="p">Position of the upper left corner of the string.</param>
        /// <param name="UIInfo">Extra information needed to proper measure the string.</param>
        public override FlexCel.Core.TUISize MeasureString(TTextAndUnicodeInfo Text, TUIFont aFont, FlexCel.Core.TPointF p, TUIInfo UIInfo)
        {
            PointOutside.Check(ref p);
            string s = (string)Text.Text.Replace("\n", "\0");

            int attCount = 1;
            // Two slots cover only the font and an optional paragraph style.
            NSObject[] AttKey = new NSObject[2];
            NSObject[] AttVal = new NSObject[2];
            AttKey[attCount - 1] = CoreText.CTStringAttributeKey.Font;
            AttVal[attCount - 1] = NSObject.FromObject(((TOSXUIFont)aFont).Handle);

            var ParagraphStyle = default(CoreText.CTParagraphStyle);
            try
            {
                CalcParagraphStyle(Text, ref attCount, AttKey, AttVal, ref ParagraphStyle);

                using (var AttDic = NSDictionary.FromObjectsAndKeys(AttVal, AttKey, attCount))
                using (var ast = new NSMutableAttributedString(s, AttDic))
                {
                    MakeRTF(ast, Text, UIInfo);

                    using (var iCTLine = new CoreText.CTLine(ast))
                    {
                        nfloat ascent, descent, leading;
                        // The width is the typographic width. The height is ascent + descent +
                        // leading of the line.
                        return new FlexCel.Core.TUISize(iCTLine.GetTypographicBounds(out ascent, out descent, out leading), ascent + descent + leading);
                    }
                }
            }
            finally
            {
                if (ParagraphStyle != null) ParagraphStyle.Dispose();
            }
        }

        /// <summary>
        /// Measures the size a string, underlimiting it's height so it includes room for text "Mg" (or assumes this room if string is empty)
        /// </summary>
        public override FlexCel.Core.TUISize MeasureStringEmptyHasHeight(TTextAndUnicodeInfo Text, TUIFont aFont, TUIInfo UIInfo)
        {
            // An empty string is measured as "Mg" with zero width, so empty cells still get a line
            // height.
            if (Text == null || Text.Length == 0)
            {
                var TextHeight = MeasureString(TTextAndUnicodeInfo.Mg, aFont, UIInfo);
                TextHeight.Width = 0;
                return TextHeight;
            }
            return MeasureString(Text, aFont, UIInfo);
        }

        /// <summary>
        /// Measures the size of a Text.
        /// </summary>
        /// <param name="Text">The text to measure.</param>
        /// <param name="aFont">Standard font</param>
        /// <param name="UIInfo">Extra information needed to proper measure the string.</param>
        public override FlexCel.Core.TUISize MeasureString(TTextAndUnicodeInfo Text, TUIFont aFont, TUIInfo UIInfo)
        {
            return MeasureString(Text, aFont, new FlexCel.Core.TPointF(), UIInfo);
        }
        /// <summary>
        /// Calculates how the X position should be incremented for increasing the text position by the given amount.
        /// </summary>
        /// <param name="tw">Amount to increase the X position.</param>
        /// <param name="aReadingOrder">Reading order.</param>
        public override double IncX(double tw, FlexCel.Core.TFlxReadingOrder aReadingOrder)
        {

            switch (aReadingOrder)
            {
                case FlexCel.Core.TFlxReadingOrder.RightToLeft:
                    // Right-to-left text moves x leftward by the text width.
                    return -tw;

                default:
                    return tw;
            }
        }

        /// <summary>
        /// Returns the descent of a font, in points.
        /// </summary>
        /// <param name="aFont">Font to measure.</param>
        public override double FontDescent(FlexCel.Core.TUIFont aFont)
        {
            return aFont.FontDescent();
        }


        /// <summary>
        /// Returns the distance between two consecutive lines of text for a font, in points.
        /// </summary>
        /// <param name="aFont">Font to measure.</param>
        public override double FontLinespacing(FlexCel.Core.TUIFont aFont)
        {
            return aFont.FontLinespacing();
        }

        /// <summary>
        /// Selects a pen for drawing.
        /// </summary>
        private void SelectPen(FlexCel.Core.TUIPen aPen)
        {
            // The width is clamped to 0.1, so a zero-width pen still draws a thin line.
            Canvas.SetLineWidth((nfloat)Math.Max(0.1, aPen.Width));
            using (var color = CGUtils.CreateColor(aPen.Color))
            {
                Canvas.SetStrokeColor(color);
            }
            // A null dash array means a solid line. An empty array is passed to reset any dash
            // left from before.
            var arry = GetP_Float(Core.DashCalculator.GetDashStyle(aPen.DashStyle, aPen.Width, aPen.LineCap, true));
            if (arry == null)
            {
                Canvas.SetLineDash(0, new nfloat[] { });
            }
            else
            {
                Canvas.SetLineDash(0, arry);
            }

            Canvas.SetLineCap(GetLineCap(aPen.LineCap));
            Canvas.SetLineJoin(GetLineJoin(aPen.LineJoin));
            // A zero or negative limit keeps the context's current miter limit.
            if (aPen.MiterLimit > 0) Canvas.SetMiterLimit((nfloat)aPen.MiterLimit);
        }

        private CoreGraphics.CGLineJoin GetLineJoin(FlexCel.Core.TLineJoin lineJoin)
        {
            switch (lineJoin)
            {
                case FlexCel.Core.TLineJoin.Bevel:
                    return CoreGraphics.CGLineJoin.Bevel;
                case FlexCel.Core.TLineJoin.Miter:
                    return CoreGraphics.CGLineJoin.Miter;
                case FlexCel.Core.TLineJoin.Round:
                    return CoreGraphics.CGLineJoin.Round;
                default:
                    // Unknown joins fall back to Miter.
                    return CoreGraphics.CGLineJoin.Miter;
            }
        }

        private CoreGraphics.CGLineCap GetLineCap(FlexCel.Core.TLineCap lineCap)
        {
            switch (lineCap)
            {
                case FlexCel.Core.TLineCap.Flat:
                    return CoreGraphics.CGLineCap.Butt;
                case FlexCel.Core.TLineCap.Round:
                    return CoreGraphics.CGLineCap.Round;
                case FlexCel.Core.TLineCap.Square:
                    return CoreGraphics.CGLineCap.Square;
                default:
                    // Unknown caps fall back to Butt, the same as Flat.
                    return CoreGraphics.CGLineCap.Butt;
            }
        }

        private nfloat[] GetP_Float(double[] v)
        {
            if (v == null) return null;
            var Result = new nfloat[v.Length];
            for (int i = 0; i < Result.Length; i++)
            {
                Result[i] = (nfloat)v[i];
            }
            return Result;
        }

        /// <summary>
        /// The solid check comes before the null check, so a null brush falls through to a
        /// stroke-only draw. That draw uses whatever pen was selected last.
        /// </summary>
        private void FillPath(FlexCel.Core.TUIBrush aBrush, CoreGraphics.CGPathDrawingMode dMode)
        {
            TOSXUISolidBrush BrushSolid;
            if (FlexCel.Core.FlxUtils.IsType(aBrush, out BrushSolid))
            {
                using (var color = CGUtils.CreateColor(BrushSolid.Color))
                {
                    Canvas.SetFillColor(color);
                }
                Canvas.DrawPath(dMode);
                return;
            }

            // A null brush strokes the path using whatever pen is currently selected on the
            // context.
            if (aBrush == null)
            {
                Canvas.DrawPath(CoreGraphics.CGPathDrawingMode.Stroke);
                return;
            }

            TOSXUILinearGradientBrush BrushLinear;
            if (FlexCel.Core.FlxUtils.IsType(aBrush, out BrushLinear))
            {
                BrushLinear.DrawPath(Canvas, dMode);
                return;
            }

            TOSXUIPathGradientBrush BrushPath;
            if (FlexCel.Core.FlxUtils.IsType(aBrush, out BrushPath))
            {
                BrushPath.DrawPath(Canvas, dMode);
                return;
            }

            TOSXUIHatchBrush BrushHatch;
            if (FlexCel.Core.FlxUtils.IsType(aBrush, out BrushHatch))
            {
                BrushHatch.DrawPath(Canvas, dMode);
                return;
            }

            TOSXUITextureBrush BrushTex;
            if (FlexCel.Core.FlxUtils.IsType(aBrush, out BrushTex))
            {
                BrushTex.DrawPath(Canvas, dMode);
                return;
            }
        }

        /// <summary>
        /// Draws a polygon consisting of a line segments given an array of PointF structures. Arrows will NOT be drawn.
        /// </summary>
        /// <param name="aPen">Pen to use.</param>
        /// <param name="points">The points that define the polyline or polygon.</param>
        public override void DrawLinesWithoutArrows(FlexCel.Core.TUIPen aPen, FlexCel.Core.TPointF[] points)
        {
            if (aPen == null || points == null || points.Length <= 1) return;

            SelectPen(aPen);
            Canvas.BeginPath();
            Canvas.MoveTo((nfloat)points[0].X, (nfloat)points[0].Y);
            for (int i = 1; i < points.Length; i++)
            {
                Canvas.AddLineToPoint((nfloat)points[i].X, (nfloat)points[i].Y);
            }
            Canvas.StrokePath();
        }

        internal static void FixRect(ref double x, ref double y, ref double width, ref double height)
        {
            if (width < 0)
            {
                width = -width;
                x -= width;
            }

            if (height < 0)
            {
                height = -height;
                y -= height;
            }

        }

        /// <summary>
        /// Fills the interior of a rectangle with a Brush.
        /// </summary>
        /// <param name="b">Brush to use. If Null, nothing will be drawed.</param>
        /// <param name="rect">The Rectangle to fill.</param>
        public override void FillRectangle(FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle rect)
        {
            rect.MakePositive();

            // If PointOutside rejects the rectangle, nothing is filled.
            if (PointOutside.Check(ref rect)) return;

            if (b == null) return;

            Canvas.BeginPath();
            Canvas.AddRect((CoreGraphics.CGRect)rect);
            // Even-odd fill of a single rectangle gives the same result as a normal fill.
            FillPath(b, CoreGraphics.CGPathDrawingMode.EOFill);
        }
        /// <summary>
        /// Fills the interior of a rectangle with a Brush, possibly clipping one side of the page.
        /// </summary>
        /// <param name="b">Solid brush to use. Call FillRectangle with a regular Brush if the color changes every call.</param>
        /// <param name="rect">The Rectangle to fill.</param>
        /// <param name="clippingStyle">How to reduce the clip region after filling the rectangle.</param>
        public override void FillRectangle(FlexCel.Core.TUIBrush b, FlexCel.Core.TUIRectangle rect, FlexCel.Core.TClippingStyle clippingStyle)
        {
            // Clipping styles never fill. They only narrow the clip, and SetClipped records it.
            if (clippingStyle == FlexCel.Core.TClippingStyle.NoClip)
            {
                FillRectangle(b, rect);
                return;
            }

            rect.MakePositive();

            if (PointOutside.Check(ref rect)) return;

            if (b == null) return;

            switch (clippingStyle)
            {
                case FlexCel.Core.TClippingStyle.Include:
                    Canvas.ClipToRect((CoreGraphics.CGRect)rect);
                    SetClipped(true, FlexCel.Core.TUIRectangle.Empty);
                    break;
                case FlexCel.Core.TClippingStyle.Exclude:
                    Canvas.BeginPath();
                    // The page rectangle plus the target rectangle under an even-odd clip leaves
                    // the page minus the target as the drawable area.
                    Canvas.AddRect(new CoreGraphics.CGRect(0, 0, (nfloat)FPageSize.Width, (nfloat)FPageSize.Height));
                    Canvas.AddRect((CoreGraphics.CGRect)rect);
                    Canvas.EOClip();
                    SetClipped(true, FlexCel.Core.TUIRectangle.Empty);
                    break;
            }
        }


        /// <summary>
        /// Fills the interior of a rectangle with a Brush.
        /// </summary>
        /// <param name="b">Brush to use. If Null, nothing will be drawed.</param>
        /// <param name="x1">X coordinate of the upper left corner of the rectangle to fill.</param>
        /// <param name="y1">Y coordinate of the upper left corner of the rectangle to fill.</param>
        /// <param name="width">Width of the rectangle to fill.</param>
        /// <param name="height">Height of the rectangle to fill.</param>
        public override void FillRectangle(FlexCel.Core.TUIBrush b, double x1, double y1, double width, double height)
        {

            // Negative sizes flip the corner. For example, x 10 with width -4 becomes x 6 with
            // width 4.
            FixRect(ref x1, ref y1, ref width, ref height);

            if (PointOutside.Check(ref x1, ref y1, ref width, ref height)) return;

            if (b == null) return;

            FillRectangle(b, new TUIRectangle(x1, y1, width, height));
        }

        /// <summary>
        /// Draws a Rectangle specified by width, height.
        /// </summary>
        /// <param name="pen">The Pen to use.</param>
        /// <param name="x">X-coordinate of the upper-left corner of the rectangle to draw.</param>
        /// <param name="y">Y-coordinate of the upper-left corner of the rectangle to draw.</param>
        /// <param name="width">Width of the rectangle to draw.</param>
        /// <param name="height">Height of the rectangle to draw.</param>
        public override void DrawRectangle(FlexCel.Core.TUIPen pen, double x, double y, double width, double height)
        {
            FixRect(ref x, ref y, ref width, ref height);

            if (PointOutside.Check(ref x, ref y, ref width, ref height)) return;

            if (pen == null) return;
            SelectPen(pen);
            Canvas.StrokeRect(new CoreGraphics.CGRect((nfloat)x, (nfloat)y, (nfloat)width, (nfloat)height));
        }

        /// <summary>
        /// Draws a rectangle specified by width, height and fills it
        /// </summary>
        /// <param name="pen">The Pen that determines the color, width, and style of the rectangle. This can be null.</param>
        /// <param name="b">The brush to be used for filling. This can be null.</param>
        /// <param name="x">X-coordinate of the upper-left corner of the rectangle to fill.</param>
        /// <param name="y">Y-coordinate of the upper-left corner of the rectangle to fill.</param>
        /// <param name="width">Width of the rectangle to fill.</param>
        /// <param name="height">Height of the rectangle to fill.</param>
        public override void DrawAndFillRectangle(FlexCel.Core.TUIPen pen, FlexCel.Core.TUIBrush b, double x, double y, double width, double height)
        {
            FixRect(ref x, ref y, ref width, ref height);

            if (PointOutside.Check(ref x, ref y, ref width, ref height)) return;

            // The fill goes first so the outline stays visible on top of it.
            if (b != null) FillRectangle(b, x, y, width, height);
            if (pen != null) DrawRectangle(pen, x, y, width, height);
        }

        /// <summary>
        /// Draws a series of Bezier splines from an array of TPointF structures. Arrows will NOT be drawn.
        /// </summary>
        /// <param name="pen">The Pen to use. This can be null.</param>
        /// <param name="brush">The Brush to use. This can be null.</param>
        /// <param name="points">The points that define the polyline or polygon.</param>
        /// <param name="closePath">Array of booleans indicating if the curve should be closed. (Should have the same length as points)</param>
        /// <param name="clippingStyle">What to do with drawing (fill) and clipping (clip) the curve.</param>
        public override void DrawAndFillBeziersWithoutArrows(FlexCel.Core.TUIPen pen, FlexCel.Core.TUIBrush brush, FlexCel.Core.TPointF[][] points, bool[] closePath, FlexCel.Core.TClippingStyle clippingStyle)
        {

            if (brush == null && pen == null) return;
            if (points == null || points.Length == 0) return;

            Canvas.BeginPath();
            if (clippingStyle == FlexCel.Core.TClippingStyle.Exclude)
            {
                // Used with EOClip, the page rectangle turns the curves into holes cut out of the
                // page.
                Canvas.AddRect(new CoreGraphics.CGRect(0, 0, (nfloat)FPageSize.Width, (nfloat)FPageSize.Height));
            }
            for (int i = 0; i < points.Length; i++)
            {
                // Returns null for curves that cannot be drawn. Those curves are skipped and their
                // closePath entry is ignored.
                var Pt = FlexCel.Core.BezierUtil.CalcPoints(ref points[i]);
                if (Pt != null)
                {
                    Canvas.MoveTo((nfloat)Pt[0].X, (nfloat)Pt[0].Y);
                    // The first point is followed by groups of three: two control points and an
                    // end point. A leftover group with fewer than three points is dropped.
                    for (int k = 1; k + 2 < Pt.Length; k += 3)
                    {
                        Canvas.AddCurveToPoint((nfloat)(float)Pt[k].X, (nfloat)(float)Pt[k].Y, (nfloat)(float)Pt[k + 1].X, (nfloat)(float)Pt[k + 1].Y, (nfloat)(float)Pt[k + 2].X, (nfloat)(float)Pt[k + 2].Y);
                    }
                    // closePath must have at least as many entries as points.
                    if (closePath[i])
                        Canvas.ClosePath();
                }
            }
            var Mode = CoreGraphics.CGPathDrawingMode.EOFill;
            // With a brush and a clip style, the path becomes the clip instead of being drawn.
            // Without a brush, the path is drawn, so a clip style has no effect.
            if (brush != null && (clippingStyle == FlexCel.Core.TClippingStyle.Include || clippingStyle == FlexCel.Core.TClippingStyle.Exclude))
            {
                Canvas.EOClip();
                // Clipped is set but ClipRect is empty, so the next SetClipReplace always
                // reapplies its clip.
                SetClipped(true, FlexCel.Core.TUIRectangle.Empty);
                return;
            }

            else if (pen != null && clippingStyle == FlexCel.Core.TClippingStyle.NoClip)
            {
                SelectPen(pen);
                Mode = (brush == null) ? CoreGraphics.CGPathDrawingMode.Stroke : CoreGraphics.CGPathDrawingMode.EOFillStroke;
            }

            // With a pen in clip mode and no brush, FillPath strokes using the last selected pen.
            FillPath(brush, Mode);
        }

        /// <summary>
        /// Draws a polygon defined by an array of PointF structures and fills it
        /// </summary>
        /// <param name="pen">The Pen that determines the color, width, and style of the polygon. This can be null</param>
        /// <param name="brush">A Brush that determines the characteristics of the fill. This can be null</param>
        /// <param name="points">The vertices of the polygon</param>
        /// <param name="clippingStyle">What to do with drawing (fill) and clipping (clip) the curve.</param>
        public override void DrawAndFillPolygon(FlexCel.Core.TUIPen pen, FlexCel.Core.TUIBrush brush, FlexCel.Core.TPointF[] points, FlexCel.Core.TClippingStyle clippingStyle)
        {

            if (points == null || points.Length == 0) return;
            if (brush == null && pen == null) return;

            Canvas.BeginPath();
            if (clippingStyle == FlexCel.Core.TClippingStyle.Exclude)
            {
                Canvas.AddRect(new CoreGraphics.CGRect(0, 0, (nfloat)FPageSize.Width, (nfloat)FPageSize.Height));
            }
            Canvas.MoveTo((nfloat)points[0].X, (nfloat)points[0].Y);
            for (int i = 1; i < points.Length; i++)
            {
                Canvas.AddLineToPoint((nfloat)points[i].X, (nfloat)points[i].Y);
            }
            // The polygon is left open. Even-odd fill closes it implicitly, but a stroke does not
            // draw the closing edge.
            var Mode = CoreGraphics.CGPathDrawingMode.EOFill;
            if (brush != null && (clippingStyle == FlexCel.Core.TClippingStyle.Include || clippingStyle == FlexCel.Core.TClippingStyle.Exclude))
            {
                Canvas.EOClip();
                SetClipped(true, TUIRectangle.Empty);
                return;
            }
            else if (pen != null && clippingStyle == FlexCel.Core.TClippingStyle.NoClip)
            {
                SelectPen(pen);
                Mode = (brush == null) ? CoreGraphics.CGPathDrawingMode.Stroke : CoreGraphics.CGPathDrawingMode.EOFillStroke;
            }
            FillPath(brush, Mode);
        }

        /// <summary>
        /// Draws an image en the given location.
        /// </summary>
        /// <param name="image">Image to draw.</param>
        /// <param name="destRect">Rectangle where the image will be drawn.</param>
        /// <param name="srcRect">Rectangle to get the image. If width or height are 0, there will be no error, but nothing will be drawed. (for reverse compatibilities)</param>
        /// <param name="transparentColor">Color that will be transparent. Any negative value is ignored. A positive value will override any transparent colors on the image itself.</param>
        /// <param name="brightness">Measured in points from -100 to 100</param>
        /// <param name="contrast">Measured from 0 to 64K.</param>
        /// <param name="gamma">Measured in points from -100 to 100</param>
        /// <param name="shadowColor">If different from empty, image is considered double colors, black becomes shadowColor and white becomes transparent.</param>
        /// <param name="imgData">Print stream to be passed to the printer.</param>
        /// <param name="imgDataAlt">Alternative image stream to print in case the printer can't interpret the imgData. Leave this null in most cases.</param>
        public override void DrawImage(TUIImage image, FlexCel.Core.TUIRectangle destRect, FlexCel.Core.TUIRectangle srcRect, Int64 transparentColor, Int32 brightness, Int32 contrast, Int32 gamma, FlexCel.Core.TUIColor shadowColor, System.IO.Stream imgData, System.IO.Stream imgDataAlt)
        {
            if (PointOutside.Check(ref srcRect)) return;
            if (PointOutside.Check(ref destRect)) return;

            if (image.Height <= 0 || image.Width <= 0) return;
            // The width and height are rounded to integers first. A sub-pixel source like 0.4 by
            // 10 draws nothing.
            if (System.Convert.ToInt32(srcRect.Width) <= 0 || System.Convert.ToInt32(srcRect.Height) <= 0) return;

            // 65536 is the neutral contrast. Any other adjustment needs a processed image.
            bool needsImage = brightness != 0 || contrast != 65536 || gamma != 0 || shadowColor != TUIColor.Empty;
            // For a JPEG, transparentColor alone does not require processing.
            needsImage |= image.RawFormat != Core.TXlsImgType.Jpeg && transparentColor != -1;

            using (var img= ((TOSXUIImage)image).CreateCGImage())
            {
                // The fast path is used only when the whole image is drawn unchanged.
                if (!needsImage &&
                    srcRect.Top == 0 && srcRect.Left == 0 && srcRect.Width == image.Width && srcRect.Height == image.Height)
                {
                    CGUtils.DrawAndFlipImg(Canvas, destRect, img);
                }
                else
                {
                    using (var uiImgRed = image.GetImageWithAtts(srcRect, transparentColor, brightness, contrast, gamma, shadowColor, needsImage))
                    using (var imgRed = ((TOSXUIImage)uiImgRed).CreateCGImage())
                    {
                        CGUtils.DrawAndFlipImg(Canvas, destRect, imgRed);
                    }
                }
            }
        }

        /// <summary>
        /// Draws a line with the given pen. Arrows will NOT be drawn.
        /// </summary>
        /// <param name="aPen">Pen to use.</param>
        /// <param name="x1">x coordinate of the start point of the line.</param>
        /// <param name="y1">y coordinate of the start point of the line.</param>
        /// <param name="x2">x coordinate of the end point of the line.</param>
        /// <param name="y2">y coordinate of the end point of the line.</param>
        public override void DrawLineWithoutArrows (TUIPen aPen, double x1, double y1, double x2, double y2)
        {
            // PointOutside may adjust the end points, but the line is still drawn.
            PointOutside.Check(ref x1, ref y1);
            PointOutside.Check(ref x2, ref y2);

            if (aPen == null) return;
            SelectPen(aPen);

            Canvas.BeginPath();
            Canvas.MoveTo((nfloat)x1, (nfloat)y1);
            Canvas.AddLineToPoint((nfloat)x2, (nfloat)y2);
            Canvas.StrokePath();

        }

        /// <summary>
        /// Uses the rect as a clipping rectangle until ResetClip is called. NoClipping will limit the clip to the rect specified by the previous call to SetClip about clipping, or to the page size.
        /// </summary>
        /// <param name="rect">Rectangle to use as a clip region or null to reset the clip.</param>
        public override void SetClipIntersect(TUIRectangle rect)
        {
            PointOutside.Check(ref rect);
            // This intersects with the current clip. ClipRect is cleared, so a later
            // SetClipReplace with the same rectangle is not skipped.
            Canvas.ClipToRect((CoreGraphics.CGRect)rect);
            SetClipped(true, FlexCel.Core.TUIRectangle.Empty);
        }

        /// <summary>
        /// Shortcut to a frequent operation on the printer.
        /// Call this method with a null rect for resetting the clip region. NoClipping will limit the clip to the rect specified by the previous call to SetClip about clipping, or to the page size.
        /// </summary>
        /// <param name="rect">Rectangle to use as a clip region or null to reset the clip.</param>
        public override void SetClipReplace(TUIRectangle rect)
        {
            PointOutside.Check(ref rect);

            // Skips the work when the same rectangle is set again. An empty rectangle is always
            // reapplied.
            if (ClipRect != TUIRectangle.Empty && ClipRect == rect) return;

            // CoreGraphics can only shrink a clip. To replace it, the code pops back to the
            // unclipped state saved in CreateSFormat and saves it again, which keeps the stack
            // depth balanced.
            if (Clipped)
            {
                RestoreState();
                SaveState();
            }
            Canvas.ClipToRect((CoreGraphics.CGRect)rect);

            SetClipped(true, rect);
        }

        /// <summary>
        /// Cancels any previous clipping. This method should be called only once for every call to SetClip with a region other than NoClip.
        /// </summary>
        public override void ResetClip()
        {
            // The restore-and-save pair needs the base state from CreateSFormat. Without an active
            // clip, the stack is left untouched.
            if (!Clipped) return;
            RestoreState();
            SaveState();
            SetClipped(false, FlexCel.Core.TUIRectangle.Empty);
        }

        /// <summary>
        /// ClipRect records the last replace rectangle, used to skip repeated replaces. It is empty
        /// after an intersect or a path clip.
        /// </summary>
        private void SetClipped(bool clipState, FlexCel.Core.TUIRectangle r)
        {
            Clipped = clipState;
            ClipRect = r;
        }
    }
}
