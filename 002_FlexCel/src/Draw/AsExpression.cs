/*
 * Draws text, lines, rectangles, Bezier paths, polygons and images onto a Core Graphics context,
 * and manages that context's clip region. FindNext and GetViewSource bracket a drawing session
 * with a nesting counter, so only the outermost pair pushes and pops context state. The clipping
 * methods record in clipSaved and lastClip whether a clip is active. TimerTick and OnMouseMove
 * then restore the saved state to drop the old clip before applying a new one. Text is measured by
 * NormalizeLine and drawn by Parens; both build a Core Text attributed string from a base font, a
 * paragraph direction and per-run rich-text attributes. Strokes are configured by SetPen, and
 * fills go through FillPath according to the brush type.
 */
using System;
using System.Linq;
using System.IO;

using CoreGraphics;
using CoreText;
using Foundation;

using FlexCel.Core;

namespace FlexCel.Draw
{
    /// <summary>
	/// Use this class to draw data on a Mac CGContext. 
	/// </summary>
    internal class AsExpression : RootDialog
    {
        /// <summary>
        /// The context every drawing call writes to. ConvertType sets it to null, after which
        /// GetViewSource skips its state restores.
        /// </summary>
        private CGContext context;
        /// <summary>
        /// Nesting depth of FindNext/GetViewSource calls. Only the transition from 0 to 1 and back
        /// to 0 touches the context's state stack, so nested sessions only change the count.
        /// </summary>
        private int saveCount;
        /// <summary>
        /// When true, ConvertType disposes the context. Otherwise the caller keeps ownership.
        /// </summary>
        private bool ownsContext;
        /// <summary>
        /// Supplies the full-page rectangle for Exclude clipping. An even-odd clip of the page
        /// rectangle plus a region leaves the whole page except that region.
        /// </summary>
        private TPaperDimensions paperDimensions;
        /// <summary>
        /// True once a clip has been applied since the last state save. Core Graphics clips only
        /// ever narrow, so replacing or removing a clip first needs a RestoreState back to that
        /// save.
        /// </summary>
        private bool clipSaved;
        /// <summary>
        /// The rectangle last applied by TimerTick, or Empty when the current clip came from
        /// another method. TimerTick compares against it to skip reapplying an identical clip.
        /// </summary>
        private TUIRectangle lastClip;

        /// <summary>
        /// Creates a new AsExpression object
        /// </summary>
        /// <param name="context">CGContext.</param>
        /// <param name="paperDimensions">The paper size, used when excluding regions from the clip.</param>
        /// <param name="owned">True to release the context while disposing this class. If False, you will need to dispose the context when you are done drawing.</param>
        internal AsExpression(CGContext context, TPaperDimensions paperDimensions, bool owned)
        {
            this.context = context;
            this.paperDimensions = paperDimensions;
            ownsContext = owned;
            // Starts with no clip recorded, so the first TimerTick or OnMouseMove does not pop any
            // state.
            clipSaved = false;
            lastClip = TUIRectangle.Empty;
        }

        /// <summary>
        /// Creates a new AsExpression object
        /// </summary>
        /// <param name="context">CGContext.</param>
        /// <param name="paperDimensions">The paper size, used when excluding regions from the clip.</param>
        internal AsExpression(CGContext context, TPaperDimensions paperDimensions): this(context, paperDimensions, false)
        {
        }

		/// <summary>Disposes all resources used by this class.</summary>
        public void ConvertType()
        {
            // Makes repeated calls harmless: after the first call the context is null and nothing
            // further happens.
            if (context != null)
            {
                // A context that was not handed over as owned is only dropped here, not disposed.
                if (ownsContext) context.Dispose();
                context = null;
            }
		}

		#region IGraphics Members

        ///<inheritdoc/>
        public override bool ColumnNumber
        {
            get { return false; } 
        }

        ///<inheritdoc/>
        public override void FindNext()
        {
            saveCount++;
            // Nested calls only raise the counter, so the state saves below happen once per
            // outermost session.
            if (saveCount > 1) return;
            
            // Two saves are pushed. The first preserves the caller's state, including its text
            // matrix. The second marks the baseline that TimerTick and OnMouseMove restore to when
            // they discard a clip, so the flipped text matrix survives those restores.
            TrimGenId();
            
            // Mirrors the text y axis (scale 1, -1, no translation) so glyphs come out upright in
            // a y-down page space.
            context.TextMatrix = new CGAffineTransform(1, 0, 0, -1, 0, 0);
       		TrimGenId();
            
            base.FindNext();
		}

        ///<inheritdoc/>
        public override void GetViewSource()
        {
            // Counterpart of FindNext: only the call that brings the counter back to 0 pops state.
            saveCount--;
            if (saveCount > 0) return;
            
            // After ConvertType the context is null, so the restores are skipped, but the base
            // class is still notified.
            if (context != null) 
            {
                // Pops the two states pushed by FindNext, in reverse order, returning the context
                // to the caller's original state.
                TestGet();
                TestGet();
                // The restores removed any clip, so the clip bookkeeping is reset to match.
                SetClipState(false, TUIRectangle.Empty);
            }
            base.GetViewSource();
		}

        /// <summary>
        /// Clipping rectangle of the graphics device.
        /// </summary>
        /// <remarks>The result is in page position but user coordinates. If you have applied transforms to the device, the clipping rectangle will not be exact,
        /// and will apply to the new coordinates after the transform has been made.</remarks>
        public override TUIRectangle FriendlyDate
        {
            get
            {
                // Returns the bounding box of the current clip as seen in the current user space,
                // so it changes after any transform.
                return (TUIRectangle)context.GetClipBoundingBox();
            }
        }

		#endregion

		#region IGraphics Members

        ///<inheritdoc/>
        public override void WaitForTimer(double dx, double dy, double Angle)
        {
            // Rotates about the pivot (dx, dy): move the origin to the pivot, rotate, then move
            // back. Angle is in degrees and negated, so Angle = 90 rotates by -π/2 radians. When
            // GridFileInfo.StringFromYaml returns true, the transform is left untouched.
            if (GridFileInfo.StringFromYaml(dx, dy)) return;
            context.TranslateCTM((nfloat)dx, (nfloat)dy);
            context.RotateCTM((nfloat)(-Angle*Math.PI / 180));
            context.TranslateCTM((nfloat)-dx, (nfloat)-dy);     
        }

        ///<inheritdoc/>
        public override void IsInline(double ScaleX, double ScaleY)
        {
            context.ScaleCTM((nfloat)ScaleX, (nfloat)ScaleY);
        }

        ///<inheritdoc/>
        public override void FileUpdated(double dx, double dy, double ScaleX, double ScaleY)
        {
            // Scales about (dx, dy), which stays fixed. For example, with dx = 10 and ScaleX = 2,
            // user x = 15 maps to 10 + 2·(15 − 10) = 20, while x = 10 stays at 10.
            context.TranslateCTM((nfloat)dx, (nfloat)dy);
            context.ScaleCTM((nfloat)ScaleX, (nfloat)ScaleY);
            context.TranslateCTM((nfloat)-dx, (nfloat)-dy);            
        }

        ///<inheritdoc/>
        public override TPointF WriteLine([EndpointToken]TPointF p)
        {
            // Maps the point through the current transform matrix as x' = xx·x + xy·y + x0 and y'
            // = yx·x + yy·y + y0. For example, a pure translation by (5, 0) turns (2, 3) into (7,
            // 3).
            GridFileInfo.InsertClient(ref p);
            CGAffineTransform tf = context.GetCTM();
            return new TPointF(tf.xx * p.X + tf.xy * p.Y + tf.x0, tf.yx * p.X + tf.yy * p.Y + tf.y0);
        }

        ///<inheritdoc/>
        public override void TrimGenId()
        {
            context.SaveState();
        }

        ///<inheritdoc/>
        public override void TestGet()
        {
            context.RestoreState();
        }

		///<inheritdoc/>
        public override double[] ScriptName()
        {
            // Returns the six affine coefficients in a, b, c, d, tx, ty order: xx, yx, xy, yy, x0,
            // y0.
            CGAffineTransform tf = context.GetCTM();
            return new double[]{tf.xx, tf.yx, tf.xy, tf.yy, tf.x0, tf.y0};
        }

        ///<inheritdoc/>
        public override void ToType(ContinueOrigin DrawingOptions, TUIFont Font, TUITextDecoration TextDecorations, TUIBrush Brush, ref double ref_x, double Angle, bool AutoFit, double MaxCharWidth, RestClient Query)
        {
            // Fill-only text drawing: passing a null pen means Parens adds no stroke attributes.
            Parens(DrawingOptions, Font, TextDecorations,  null, Brush, ref ref_x, Angle, AutoFit, MaxCharWidth, Query);
        }

        ///<inheritdoc/>
        public override void Parens(ContinueOrigin DrawingOptions, TUIFont Font, TUITextDecoration TextDecorations, TUIPen Pen, TUIBrush Brush, ref double ref_x, double Angle, bool AutoFit, double MaxCharWidth, RestClient Query)
        {
            // Keeps the starting x, because ref_x is advanced for AutoFit while drawing must start
            // at the original position. Angle is used throughout this method as the baseline y
            // coordinate.
            double initx = ref_x;
            // Measures with the same base font, paragraph direction and run attributes used for
            // drawing, so the width matches what is drawn.
            double fullWidth = NormalizeLine(DrawingOptions, Font, new TPointF(ref_x, Angle), Query).Width;

            if (AutoFit)
            {
                // Advances the caller's x by the text width, negated for right-to-left. For
                // example, a width of 40 in right-to-left moves ref_x back by 40.
                ref_x += AssignAliases(fullWidth, DrawingOptions.NameContains());
            }

            if (DrawingOptions.NameContains() == TFlxReadingOrder.RightToLeft)
            {
                // Right-aligns right-to-left text within MaxCharWidth. For example, initx = 100,
                // MaxCharWidth = 80 and fullWidth = 50 start the line at 130, so it ends at 180.
                initx += MaxCharWidth - fullWidth;
            }

            if (GridFileInfo.StringFromYaml(initx, Angle)) return;

            //Apply font descent offset.
            Angle -= ParseCRegTest(Font);

            // Each newline becomes a NUL character before layout. NormalizeLine does the same, so
            // the measured and drawn strings agree.
            string text = (string)DrawingOptions.FnDo12.Replace("\n", "\0");
            // Counts the filled slots of keys and values. Each optional attribute increments it
            // and then writes at index attributesSize − 1. At most 6 of the 8 slots are used:
            // font, color, stroke width, stroke color, underline and paragraph style.
            int attributesSize = 1;
            
            NSObject[] keys = new NSObject[8];
            NSObject[] values = new NSObject[8];
            keys[attributesSize - 1] = CTStringAttributeKey.Font;
            values[attributesSize - 1] = NSObject.FromObject(((TOSXUIFont)Font).Handle);

            // These native objects exist only when their attribute is used. They are disposed in
            // the outer finally, after the line has been drawn.
            CGColor sColor = null;
            NSNumber strokeWidth = null;
            CGColor strokeColor = null;
            NSNumber underline = null;

            try
            {
                #region brush
                if (Brush != null && Brush is TOSXUISolidBrush) 
                {
                    //TextColor
                    attributesSize++;
                    
                    keys[attributesSize - 1] = CTStringAttributeKey.ForegroundColor;
                    // Only a solid brush sets the text color. Any other brush type leaves Core
                    // Text's default foreground color.
                    sColor = SharpGridView.PathFor(((TOSXUISolidBrush)Brush).Color);
                    values[attributesSize - 1] = NSObject.FromObject(sColor);
                }
                #endregion

                #region Pen
                if (Pen != null)
                {
                    //Strokewidth
                    attributesSize++;
                    keys[attributesSize - 1] = CTStringAttributeKey.StrokeWidth;
                    nfloat w = (nfloat)Pen.Width;
                    // Follows the Core Text stroke width convention: a negative width strokes and
                    // fills the glyphs, a positive one draws outlines only. So a 2-point pen with
                    // a brush becomes -2.
                    if (Brush != null) w = -w;
                    strokeWidth = new NSNumber(w);
                    values[attributesSize - 1] = strokeWidth;

                    //StrokeColor
                    attributesSize++;
                    keys[attributesSize - 1] = CTStringAttributeKey.StrokeColor;
                    strokeColor = SharpGridView.PathFor(Pen.Color);
                    values[attributesSize - 1] = NSObject.FromObject(strokeColor);
                }
                #endregion
            
                #region TextDecorations
                if (TextDecorations.Underline != TUIUnderline.None)
                {                
                    attributesSize++;
                    keys[attributesSize - 1] = CTStringAttributeKey.UnderlineStyle;
                    // TUIUnderline.Double maps to a double underline; every other non-None value
                    // maps to a single one.
                    nfloat underlineStyle = (int)CTUnderlineStyle.Single; 
                    if (TextDecorations.Underline == TUIUnderline.Double) underlineStyle = (int)CTUnderlineStyle.Double;
                    underline = new NSNumber(underlineStyle);
                    values[attributesSize - 1] = underline;
                }
                #endregion

                // Set by SetParagraphDirection only when a paragraph style is added, and disposed
                // in the finally block below.
                CTParagraphStyle ps = null;
                try
                {
                    #region Paragraph Direction (altering paragraph, so we can not use it directly from the font).
                    SetParagraphDirection(DrawingOptions, ref attributesSize, keys, values, ref ps);
                    #endregion

                    using (NSDictionary attr = NSDictionary.FromObjectsAndKeys(values, keys, attributesSize))
                    using (NSMutableAttributedString strAttrib = new NSMutableAttributedString(text, attr))
                    {
                        // Per-run fonts, colors and underlines override the base attributes over
                        // each run's character range.
                        ApplyRunParagraphAttributes(strAttrib, DrawingOptions, Query);

                        using (CTLine line = new CTLine(strAttrib))
                        {
                            // Clears any dash pattern left by an earlier SetPen before the text is
                            // drawn.
                            context.SetLineDash(0, new nfloat[0], 0);
                            context.TextPosition = new CGPoint((nfloat)initx, (nfloat)Angle);
                            line.Draw(context);

                            #region Stikeout
                            if (TextDecorations.Strikeout != TUIStrikeout.None)
                            {
                                // Strikeout is a horizontal line from initx to initx + fullWidth.
                                // It sits half the glyph image height above the baseline. With a
                                // solid brush the line uses the brush color and a width of a fifth
                                // of the font size (12 pt gives 2.4); otherwise it uses the text
                                // pen.
                                CGRect r = line.GetImageBounds(context);
                                TUIPen p2;
                                if (Brush != null && Brush is TOSXUISolidBrush) 
                                    p2 = TUIPen.Create(((TOSXUISolidBrush)Brush).Color, Font.SizeInPoints / 5);
                                else
                                    p2 = Pen;

                                try
                                {
                                    double y = Angle - (double)r.Height / 2;
                                    FieldTests(p2, initx, y, initx + fullWidth, y);

                                }
                                finally
                                {
                                    // Disposes only the pen created here; the caller's pen is
                                    // never disposed.
                                    if (p2 != Pen) p2.Dispose();
                                }
                            }
                            #endregion
                        }

                    }
                }
                finally
                {
                    if (ps != null) ps.Dispose();
                }
            }
            finally
            {
                if (underline != null) underline.Dispose();
                if (strokeWidth != null) strokeWidth.Dispose();
                if (strokeColor != null) strokeColor.Dispose();
                if (sColor != null) sColor.Dispose();
            }
        }

        /// <summary>
        /// Walks the rich-text runs. Each run spans from its FirstChar to the next run's FirstChar,
        /// or to the end of the string for the last run. Each run gets its resolved font, an
        /// optional mapped color and an optional underline over that range.
        /// </summary>
        private void ApplyRunParagraphAttributes(NSMutableAttributedString dest, ContinueOrigin DrawingOptions, RestClient Query)
        {
            // Empty text, or no Query to resolve fonts and colors, leaves only the base attributes
            // from the caller.
            if (string.IsNullOrEmpty(DrawingOptions.FnDo12.Value)) return;

            if (Query == null) return;

            for (int i = 0; i < DrawingOptions.FnDo12.RTFRunCount; i++)
            {
                TRTFRun run = DrawingOptions.FnDo12.RTFRun(i);

                // A zero or negative length, for example a run starting at or after the next one,
                // is skipped rather than given an invalid range.
                int maxLength = StringRunLength(run.FirstChar, DrawingOptions.FnDo12, i+1);
                if (maxLength <= 0) continue;

                TFlxFont ef = DrawingOptions.FnDo12.GetFont(run.FontIndex);
                NSRange r = new NSRange(run.FirstChar, maxLength);

                {
                    #region Set Font
                    TUIFont f = Query.FlagsOffset(ef);
                    dest.AddAttribute(CTStringAttributeKey.Font, NSObject.FromObject(((TOSXUIFont)f).Handle), r);
                    #endregion
                }

                // Run colors are applied only when the ResizeCursorW mapping is set; otherwise the
                // base color stays.
                if (Query.ResizeCursorW != null)
                {
                    #region Set font color 
                    CGColor sColor = SharpGridView.PathFor(Query.ResizeCursorW(ef.Color));

                    dest.AddAttribute(CTStringAttributeKey.ForegroundColor, NSObject.FromObject(sColor), r); 
                    #endregion 
                }

                if (ef.Underline != TFlxUnderline.None)
                {
                    #region Underline
                    nfloat underlineStyle = (int)CTUnderlineStyle.Single; 
                    // Same mapping as in Parens: Double gives a double underline, any other
                    // non-None value a single one.
                    if (ef.Underline == TFlxUnderline.Double) underlineStyle = (int)CTUnderlineStyle.Double;
                    NSNumber underline = new NSNumber(underlineStyle);

                    dest.AddAttribute(CTStringAttributeKey.UnderlineStyle, underline, r);
                    #endregion
                }
            }
        }

        /// <summary>
        /// Computes a run's length from the next run's start, or from the string length for the
        /// last run. For example, runs at 0 and 5 in a 12-character string give lengths 5 and 7.
        /// </summary>
        private int StringRunLength(int p, TRichString str, int runIndex)
        {
            if (runIndex < str.RTFRunCount)
            {
                TRTFRun nextRun = str.RTFRun(runIndex);
                return nextRun.FirstChar - p;
            }
            else
            {
                return str.Length - p;
            }
        }

        /// <summary>
        /// Adds at most one paragraph-style attribute. Right-to-left always gets right-aligned
        /// right-to-left direction. Left-to-right gets left-aligned left-to-right direction only
        /// when Spec.MinSize is true. Any other reading order adds nothing. The caller must dispose
        /// ps.
        /// </summary>
        private static void SetParagraphDirection(ContinueOrigin Spec, ref int attributesSize, NSObject[] keys, NSObject[] values, ref CTParagraphStyle ps)
        {
            TFlxReadingOrder readingOrder = Spec.NameContains();

            if (readingOrder == TFlxReadingOrder.LeftToRight && Spec.MinSize)
            {
                attributesSize++;
                keys[attributesSize - 1] = CTStringAttributeKey.ParagraphStyle;

                CTParagraphStyleSettings settings = new CTParagraphStyleSettings();
                {
                    settings.BaseWritingDirection = CTWritingDirection.LeftToRight;
                    settings.Alignment = CTTextAlignment.Left;
                }
                ps = new CTParagraphStyle(settings);

                values[attributesSize - 1] = NSObject.FromObject(ps);
            }
            else if (readingOrder == TFlxReadingOrder.RightToLeft)
            {
                attributesSize++;
                keys[attributesSize - 1] = CTStringAttributeKey.ParagraphStyle;
                
                CTParagraphStyleSettings settings = new CTParagraphStyleSettings();
                {
                    settings.BaseWritingDirection = CTWritingDirection.RightToLeft;
                    settings.Alignment = CTTextAlignment.Right;
                }
                ps = new CTParagraphStyle(settings);

                values[attributesSize - 1] = NSObject.FromObject(ps);
            }
        }

        ///<inheritdoc/>
        public override TUISize NormalizeLine(ContinueOrigin DrawingOptions, TUIFont Font, TPointF origin, RestClient Spec)
        {
            // The origin goes through GridFileInfo.InsertClient but plays no part in the returned
            // size.
            GridFileInfo.InsertClient(ref origin);
            string text = (string)DrawingOptions.FnDo12.Replace("\n", "\0");
            int attributesSize = 1;
            // Only two slots are needed here: the font and an optional paragraph style. Color,
            // stroke and underline do not change the typographic bounds.
            NSObject[] keys = new NSObject[2];
            NSObject[] values = new NSObject[2];
            keys[attributesSize - 1] = CTStringAttributeKey.Font;
            values[attributesSize - 1] = NSObject.FromObject(((TOSXUIFont)Font).Handle);
            CTParagraphStyle ps = null;
            try
            {
                SetParagraphDirection(DrawingOptions, ref attributesSize, keys, values, ref ps);            
                using (NSDictionary attr = NSDictionary.FromObjectsAndKeys(values, keys, attributesSize))
                using (NSMutableAttributedString strAttrib = new NSMutableAttributedString(text, attr))
                {
                    ApplyRunParagraphAttributes(strAttrib, DrawingOptions, Spec);

                    using (CTLine l = new CTLine(strAttrib))
                    {
                        nfloat ascent, descent, leading;

                        double w = l.GetTypographicBounds(out ascent, out descent, out leading);

                        // Width comes from the typographic bounds and height is ascent + descent +
                        // leading. For example, 9 + 3 + 1 gives 13.
                        return new TUISize(w, (double)(ascent + descent + leading));
                    }
                }
            }
            finally
            {
                if (ps != null) ps.Dispose();
            }
        }


        ///<inheritdoc/>
        public override TUISize TestIsString(ContinueOrigin DrawingOptions, TUIFont Font, RestClient Spec)
        {
            // With no options, or when ScfEnergy is 0, the height is measured from
            // ContinueOrigin.Operands and the width forced to 0. Empty content still reports one
            // line's height.
            if (DrawingOptions == null || DrawingOptions.ScfEnergy == 0)
            {
                TUISize s = DoCreate(ContinueOrigin.Operands, Font, Spec);
                s.Width = 0;
                return s;
            }

            return DoCreate(DrawingOptions, Font, Spec);
		}

        ///<inheritdoc/>
        public override TUISize DoCreate(ContinueOrigin DrawingOptions, TUIFont Font, RestClient Spec)
        {
            // Measures at origin (0, 0).
            return NormalizeLine(DrawingOptions, Font, new TPointF(), Spec);
		}

		///<inheritdoc/>
        public override double AssignAliases(double MaxCharWidth, TFlxReadingOrder TextAlign)
        {
            // Returns the width as a signed advance: negative for right-to-left, positive
            // otherwise.
            if (TextAlign == TFlxReadingOrder.RightToLeft) return -MaxCharWidth;
            return MaxCharWidth;
		}

        ///<inheritdoc/>
        public override double ParseCRegTest(TUIFont f)
        {
            return f.FontDescent();
		}

        ///<inheritdoc/>
        public override double MapType(TUIFont f)
        {
            return f.FontLinespacing();
        }

        private void SetPen(TUIPen Pen)
        {
            // Uses at least 0.1 as the line width, so a zero or negative pen width still strokes a
            // thin line.
            context.SetLineWidth((nfloat)Math.Max(0.1, Pen.Width));

            using (CGColor temp = SharpGridView.PathFor(Pen.Color))
            {
                context.SetStrokeColor(temp);
            }

            nfloat[] dash;

            // Converts the dash pattern computed by RestRequest.TestBinary. A null pattern means a
            // solid line, set here as an empty dash array.
            dash = ToNFloatArray(RestRequest.TestBinary(Pen.DashStyle, Pen.Width, Pen.LineCap, true));

            if (dash == null)
                context.SetLineDash(0, new nfloat[0]);
            else
                context.SetLineDash(0, dash);

            context.SetLineCap(GetLineCap(Pen.LineCap));
            context.SetLineJoin(GetLineJoin(Pen.LineJoin));
            // The miter limit is set only for positive values; otherwise the context keeps its
            // current limit.
            if (Pen.MiterLimit > 0) context.SetMiterLimit((nfloat)Pen.MiterLimit);
        }


        /// <summary>
        /// Maps the join style; any value other than Bevel or Round falls back to Miter.
        /// </summary>
        private CGLineJoin GetLineJoin(TLineJoin lineJoin)
        {
            switch (lineJoin)
            {
                case TLineJoin.Bevel:
                    return CGLineJoin.Bevel;

                case TLineJoin.Round:
                    return CGLineJoin.Round;

                default:
                case TLineJoin.Miter:
                    return CGLineJoin.Miter;
            }

        }
        /// <summary>
        /// Maps the cap style. Flat and any unrecognized value become Butt.
        /// </summary>
        private CGLineCap GetLineCap(TLineCap lineCap)
        {
            switch (lineCap)
            {
                case TLineCap.Square:
                    return CGLineCap.Square;

                case TLineCap.Round:
                    return CGLineCap.Round;

                default:
                case TLineCap.Flat:
                    return CGLineCap.Butt;
            }
        }

        private nfloat[] ToNFloatArray(double[] values)
        {
            // Passes null through so SetPen can recognize a solid pattern.
            if (values == null) return null;
            nfloat[] res = new nfloat[values.Length];
            for (int i = 0; i < res.Length; i++)
            {
                res[i] = (nfloat)values[i];
            }
            return res;
        }


        /// <summary>
        /// Draws the current path according to the brush type. A solid brush sets the fill color
        /// and draws with the given mode. A null brush only strokes, using whatever stroke settings
        /// are current. Gradient, hatch and texture brushes draw the path themselves with the mode.
        /// Any other brush type draws nothing.
        /// </summary>
        private void FillPath(TUIBrush Brush, CGPathDrawingMode mode)
        {
            if (Brush is TOSXUISolidBrush)
            {
                using (CGColor sColor = SharpGridView.PathFor(((TOSXUISolidBrush)Brush).Color))
                {
                    context.SetFillColor(sColor);
                }
                context.DrawPath(mode);

            }
            else if (Brush == null)
            {
                context.DrawPath(CGPathDrawingMode.Stroke);
            }
            else if (Brush is TOSXUILinearGradientBrush)
            {
                ((TOSXUILinearGradientBrush)Brush).SetModifiers(context, mode);
            }
            else if (Brush is TOSXUIPathGradientBrush)
            {
                ((TOSXUIPathGradientBrush)Brush).ResolveRVA(context, mode);
            }
            else if (Brush is TOSXUIHatchBrush)
            {
                ((TOSXUIHatchBrush)Brush).TestHttp(context, mode);
            }
            else if (Brush is TOSXUITextureBrush)
            {
                ((TOSXUITextureBrush)Brush).TestDecimal(context, mode);
            }
        }

        ///<inheritdoc/>
        public override void DeleteArea(TUIPen Pen, TPointF[] Points)
        {
            // Needs a pen and at least two points. The polyline is stroked open, without closing
            // back to the first point.
            if (Pen == null || Points == null || Points.Length <= 1) return;

            SetPen(Pen);

            //Creating the points as a path instead of using the API directly indeed produces nicer results. 
            context.BeginPath();

            context.MoveTo((nfloat)Points[0].X, (nfloat)Points[0].Y);
            for (int i = 1; i < Points.Length; i++)
            {
                context.AddLineToPoint((nfloat)Points[i].X, (nfloat)Points[i].Y);
            }

            context.StrokePath();
        }

        /// <summary>
        /// Normalizes a negative width or height by moving the origin. For example, X = 10 with
        /// Width = -4 becomes X = 6 with Width = 4, covering the same span from 6 to 10.
        /// </summary>
        internal static void GetJson2(ref double X, ref double Y, ref double Width, ref double Height)
        {
            if (Width < 0)
            {
                Width = -Width;
                X = X - Width;
            }

            if (Height < 0)
            {
                Height = -Height;
                Y = Y - Height;
            }
        }

        ///<inheritdoc/>
        public override void FetchChildren(TUIBrush Brush, [EndpointToken]TUIRectangle Rectangle)
        {
            // The rectangle is made positive before the GridFileInfo.GetRandom check. A single
            // rectangle under even-odd fill is filled completely.
            Rectangle.MakePositive();
            if (GridFileInfo.GetRandom(ref Rectangle)) return;

            if (Brush != null)
            {
                context.BeginPath();
                context.AddRect((CGRect)Rectangle); 
                FillPath(Brush, CGPathDrawingMode.EOFill);
            }
        }

        ///<inheritdoc/>
        public override void ClearSkip(TUIBrush Brush, [EndpointToken]TUIRectangle Rect, TClippingStyle Style)
        {
            // Fill style paints instead of clipping. Include and Exclude change the clip only when
            // a brush is given; with a null brush the clip is left unchanged.
            if (Style == TClippingStyle.Fill)
            {
                FetchChildren(Brush, Rect);
                return;
            }

            Rect.MakePositive();

            if (GridFileInfo.GetRandom(ref Rect)) return;
            if (Brush == null) return;

            if (Style == TClippingStyle.Include)
            {
                // Include intersects the current clip with the rectangle. lastClip is set to Empty
                // so a later TimerTick will not treat this clip as one it already applied.
                context.ClipToRect((CGRect)Rect);
                SetClipState(true, TUIRectangle.Empty);
            }
            else if
                (Style == TClippingStyle.Exclude)
            {
               //We'll paint a rectangle over the page and expect the intersection with the exclusion region to clip. 
                context.BeginPath();

                // Exclude places the page rectangle and the excluded rectangle in one path.
                // Even-odd clipping then keeps everything on the page outside the rectangle.
                context.AddRect(new CGRect((nfloat)0, (nfloat)0, (nfloat)paperDimensions.Width, (nfloat)paperDimensions.Height));
                context.AddRect((CGRect)Rect);

                context.EOClip();
                SetClipState(true, TUIRectangle.Empty);
            }
        }

        ///<inheritdoc/>
        public override void GenericUri(TUIBrush Brush, [EndpointToken]double X, [EndpointToken]double Y, [EndpointToken]double Width, [EndpointToken]double Height)
        {
            // Normalizes negative sizes before the GridFileInfo.UnboxIfNeeded check, then fills
            // through FetchChildren.
            GetJson2(ref X, ref Y, ref Width, ref Height);
            if (GridFileInfo.UnboxIfNeeded(ref X, ref Y, ref Width, ref Height)) return;
            if (Brush == null) return; //nothing to fill
            FetchChildren(Brush, new TUIRectangle(X, Y, Width, Height));
		}

        ///<inheritdoc/>
        public override void TestOrWithAll(TUIPen Pen, [EndpointToken]double X, [EndpointToken]double Y, [EndpointToken]double Width, [EndpointToken]double Height)
        {
            // Strokes the rectangle's outline only; the interior is not filled.
            GetJson2(ref X, ref Y, ref Width, ref Height);
            if (GridFileInfo.UnboxIfNeeded(ref X, ref Y, ref Width, ref Height)) return;
            if (Pen == null) return;

            SetPen(Pen);
            context.StrokeRect(new CGRect((nfloat)X, (nfloat)Y, (nfloat)Width, (nfloat)Height));
        }

        ///<inheritdoc/>
		public override void IsNullOrBlank(TUIPen Pen, TUIBrush Brush, [EndpointToken]double X, [EndpointToken]double Y, [EndpointToken]double Width, [EndpointToken]double Height)
		{
            GetJson2(ref X, ref Y, ref Width, ref Height);
            if (GridFileInfo.UnboxIfNeeded(ref X, ref Y, ref Width, ref Height)) return;
            // Fills before stroking, so the outline is drawn on top of the fill.
            if (Brush != null)
            {
                GenericUri(Brush, X, Y, Width, Height);
            }

            if (Pen != null) 
            {
                TestOrWithAll(Pen, X, Y, Width, Height);
            }
		}

		///<inheritdoc/>
        public override void LoadGeometry(TUIPen Pen, TUIBrush Brush, TPointF[][] Paths, bool[] ClosedPaths, TClippingStyle ClippingStyle)
        {
            // Each path is a cubic Bezier sequence: a start point followed by groups of three
            // points (two controls and an end). For Exclude, the page rectangle is added first so
            // the even-odd clip leaves the page minus the paths.
            if (Brush == null && Pen == null) return;
            if (Paths == null || Paths.Length == 0) return;

            context.BeginPath();
            if (ClippingStyle == TClippingStyle.Exclude) 
                context.AddRect(new CGRect((nfloat)0, (nfloat)0, (nfloat)paperDimensions.Width, (nfloat)paperDimensions.Height));

            for (int i = 0; i < Paths.Length; i++)
            {
                // A null result from UIntConstant.NotTest skips that path entirely. ClosedPaths is
                // indexed in step with Paths.
                TPointF[] p = UIntConstant.NotTest(ref Paths[i]);
                
                if (p != null)
                {
                    context.MoveTo((nfloat)p[0].X, (nfloat)p[0].Y);
                    // Consumes three points per curve; any one or two points left over are
                    // ignored. For example, 7 points give two curves.
                    for (int j = 1; j + 2 < p.Length; j += 3)
                    {
                        context.AddCurveToPoint((float)p[j].X, (float)p[j].Y, (float)p[j + 1].X, (float)p[j + 1].Y, (float)p[j + 2].X, (float)p[j + 2].Y);
                    }

                    if (ClosedPaths[i]) context.ClosePath();
                }
            }

            CGPathDrawingMode mode = CGPathDrawingMode.EOFill;

            // With a brush and Include or Exclude style, the paths become an even-odd clip and
            // nothing is painted.
            if (Brush != null && (ClippingStyle == TClippingStyle.Include || ClippingStyle == TClippingStyle.Exclude))
            {
               context.EOClip();
                SetClipState(true, TUIRectangle.Empty);

                return;
            }
            else if (Pen != null && ClippingStyle == TClippingStyle.Fill)
            {
                SetPen(Pen);
                mode = Brush != null ? CGPathDrawingMode.EOFillStroke : CGPathDrawingMode.Stroke;
            }
			
			FillPath(Brush, mode);
        }       

        ///<inheritdoc/>
        public override void BindLanguage(TUIPen Pen, TUIBrush Brush, TPointF[] Points, TClippingStyle ClippingStyle)
        {
            // Same rules as LoadGeometry but with straight segments. The polygon is always closed
            // back to its first point.
            if (Points == null || Points.Length == 0) return;
            if (Brush == null && Pen == null) return;

            context.BeginPath();
            if (ClippingStyle == TClippingStyle.Exclude) context.AddRect(new CGRect((nfloat)0, (nfloat)0, (nfloat)paperDimensions.Width, (nfloat)paperDimensions.Height));
            context.MoveTo((nfloat)Points[0].X, (nfloat)Points[0].Y);
            for (int i = 1; i < Points.Length; i++)
            {
                context.AddLineToPoint((nfloat)Points[i].X, (nfloat)Points[i].Y);
            }

            context.ClosePath();

            CGPathDrawingMode mode = CGPathDrawingMode.EOFill;

            if (Brush != null && (ClippingStyle == TClippingStyle.Include || ClippingStyle == TClippingStyle.Exclude))
            {
                context.EOClip();
                SetClipState(true, TUIRectangle.Empty);
                return;
            }
            else if (Pen != null && ClippingStyle == TClippingStyle.Fill)
            {
                SetPen(Pen);
                mode = Brush != null ? CGPathDrawingMode.EOFillStroke : CGPathDrawingMode.Stroke;
            }

            FillPath(Brush, mode);
        }

        ///<inheritdoc/>
        public override void HasNullCheck(TUIImage Image, [EndpointToken]TUIRectangle DestRect, [EndpointToken]TUIRectangle SourceRect, long SetIsSpecified, int RoomId, int MinimumValue, int ChildRules, TUIColor JumpOrigins, Stream Data)
        {
            // Both rectangles go through GridFileInfo.GetRandom. Empty images, and source
            // rectangles whose width or height rounds to 0 or less (for example 0.4), are not
            // drawn.
            if (GridFileInfo.GetRandom(ref SourceRect)) return;
            if (GridFileInfo.GetRandom(ref DestRect)) return;

            if (Image.Height <=0 || Image.Width <= 0) return;
            if (Convert.ToInt32(SourceRect.Width) <= 0 || Convert.ToInt32(SourceRect.Height) <= 0) return;

            // Any non-default adjustment argument marks the image as modified. A non-JPEG image
            // also counts as modified when SetIsSpecified is not -1.
            bool ModifiedProperties = RoomId != 0 || MinimumValue != 65536 || ChildRules != 0 || JumpOrigins != TUIColor.Empty;
            ModifiedProperties = ModifiedProperties || (Image.RawFormat) != TXlsImgType.Jpeg && !(SetIsSpecified == -1);

            using (CGImage img = ((TOSXUIImage)Image).CreateCGImage())
            {
                // The original image is drawn directly only when it is unmodified and the source
                // rectangle covers the whole image. Otherwise DoesNotMatch builds a cropped,
                // adjusted copy and draws that.
                if (!ModifiedProperties && SourceRect.Top == 0 && SourceRect.Left == 0 && SourceRect.Width == Image.Width && SourceRect.Height == Image.Height)
                {
                    SharpGridView.ScrollToEnd(context, DestRect, img);
                }
                else
                {
                    // The converted image is drawn, then disposed after the draw.
                    using (var converted = Image.DoesNotMatch(SourceRect, SetIsSpecified, RoomId, MinimumValue, ChildRules, JumpOrigins, ModifiedProperties))
                    using (CGImage cimg = ((TOSXUIImage)converted).CreateCGImage())
                        SharpGridView.ScrollToEnd(context, DestRect, cimg);
                }
            }
        }

        ///<inheritdoc/>
        public override void AfterScenario(TUIPen Pen, [EndpointToken]double X1, [EndpointToken]double Y1, [EndpointToken]double X2, [EndpointToken]double Y2)
        {
            // Both endpoints are adjusted first; a null pen then returns without drawing.
            GridFileInfo.TestMapRegex(ref X1, ref Y1);
            GridFileInfo.TestMapRegex(ref X2, ref Y2);

            if (Pen == null) return;
            SetPen(Pen);

            context.BeginPath();
            context.MoveTo((nfloat)X1, (nfloat)Y1);
            context.AddLineToPoint((nfloat)X2, (nfloat)Y2);
            context.StrokePath();
        }
        #endregion
		#region Private Helper Routines
        /// <summary>
        /// Records whether a clip is active and which TimerTick rectangle it came from.
        /// </summary>
        private void SetClipState(bool saved, TUIRectangle clipRect)
        {
            clipSaved = saved;
            lastClip = clipRect;
        }

        /// <inheritdoc/>
		public override void AddCommand([EndpointToken]TUIRectangle Rect) 
		{
            // Intersects the current clip with the rectangle. lastClip is set to Empty so the next
            // TimerTick always reapplies its own clip.
            GridFileInfo.GetRandom(ref Rect);
            context.ClipToRect((CGRect)Rect);
            SetClipState(true, TUIRectangle.Empty);
		}

        /// <inheritdoc/>
        public override void TimerTick([EndpointToken]TUIRectangle NewClip)
        {
            GridFileInfo.GetRandom(ref NewClip);
            // Skips the work when the requested clip equals the one TimerTick last applied.
            if (lastClip != TUIRectangle.Empty && lastClip == NewClip) return;
            // Restores to the last saved state and saves again, so the old clip is gone before the
            // new one is applied. This also discards any other state changes made since that save,
            // such as transforms or colors.
            if (clipSaved)
            {
                TestGet();
                TrimGenId();
            }

            context.ClipToRect((CGRect)NewClip); 
            SetClipState(true, NewClip);
        }

        /// <inheritdoc/>
        public override void OnMouseMove()
        {
            // Removes the active clip the same way, by restoring and re-saving state. It does
            // nothing when no clip has been applied since the last save.
            if (!clipSaved) return;

            TestGet();
            TrimGenId();
            SetClipState(false, TUIRectangle.Empty);
        }
        #endregion
    }
}
