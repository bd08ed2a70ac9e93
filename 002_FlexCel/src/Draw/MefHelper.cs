/*
 * Draws lines, shapes, images and single-line text onto one CoreGraphics context, and measures
 * text with CoreText. Process32First and GetMethodProps bracket a rendering pass through a nesting
 * counter: the outermost start saves the state twice, flips the text matrix and creates default
 * brushes and a pen, and the matching outermost end restores both saves and disposes them.
 * Clipping members record in FNeedsRestore and FCurrentClip whether a clip is active, so EmitMain
 * and WithUsingScope can restore and re-save the state to drop it. Text drawing builds an
 * attribute dictionary, overlays rich-text runs and draws one CTLine.
 */
using CoreGraphics;
using CoreText;
using FlexCel.Core;

using System;
using System.IO;
using Foundation;


namespace FlexCel.Draw
{
	/// <summary>
	/// Every drawing member dereferences FContext, so they need it to be non-null, which holds from
	/// construction until OnInlineNone clears it.
	/// </summary>
	internal class MefHelper: StopHost
    {
		#region Variables

		/// <summary>
		/// Target context. OnInlineNone disposes it only when FDisposeFContext is set; otherwise
		/// the caller keeps ownership.
		/// </summary>
		CGContext FContext;
		/// <summary>
		/// FBackBrush, FForeBrush and FBackPen exist only between the outermost Process32First and
		/// its matching GetMethodProps, and are null outside that pass.
		/// </summary>
		TUIBrush FBackBrush;
		TUIBrush FForeBrush;
		TUIPen FBackPen;
		/// <summary>
		/// Size of the whole drawing area. Exclude clipping adds a rectangle from the origin to
		/// this size, so an even-odd clip keeps everything except the given shape.
		/// </summary>
		private TPaperDimensions FEditBoxSize;

		private bool FDisposeFContext;
		/// <summary>
		/// Nesting depth of Process32First calls. Setup runs only when it goes from 0 to 1, and
		/// teardown runs only when it drops back to 0 or below.
		/// </summary>
		private int FRenderingLevel;
		/// <summary>
		/// Set once a clip has been applied since the last restore. A CoreGraphics clip can only be
		/// removed by RestoreState, so this tells EmitMain and WithUsingScope when a restore is
		/// needed.
		/// </summary>
		bool FNeedsRestore;
		/// <summary>
		/// Rectangle last applied by EmitMain. Other clipping paths store Empty, so they never
		/// match a later EmitMain request.
		/// </summary>
		TUIRectangle FCurrentClip;

		#endregion

		/// <summary>
		/// DisposeFContext transfers ownership of aContext to this instance. The two-argument
		/// overload passes false and leaves the context with the caller.
		/// </summary>
		internal MefHelper(CGContext aContext, TPaperDimensions FEditBoxSize,  bool DisposeFContext)
		{
			FContext = aContext;
            this.FEditBoxSize = FEditBoxSize;
            this.FDisposeFContext = DisposeFContext;
			FNeedsRestore = false;
			FCurrentClip = TUIRectangle.Empty;
		}

		internal MefHelper(CGContext aContext, TPaperDimensions FEditBoxSize): this(aContext, FEditBoxSize, false)
		{
		}

		/// <summary>
		/// Releases the context only when this instance owns it. FContext is then null, so no
		/// drawing member may be called afterwards.
		/// </summary>
		public void OnInlineNone()
		{
			if (FDisposeFContext && FContext != null)
			{
				FContext.Dispose();
			}

			FContext = null;
		}

		public bool IsBase
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Nested calls only bump the counter. Two SaveState calls surround the text matrix change:
		/// the outer save keeps the caller's state, and the inner one keeps the flipped matrix. A
		/// later restore-then-save in EmitMain or WithUsingScope therefore returns to the flipped
		/// state and not to the caller's.
		/// </summary>
		public void Process32First()
        {
            FRenderingLevel++;
			if (FRenderingLevel > 1) return;

            ParseType();
            // The negated y scale mirrors glyphs vertically. It is set between the two saves, so
            // the inner saved state carries it.
            FContext.TextMatrix = new CGAffineTransform(1, 0, 0, -1, 0, 0);
            ParseType();

            FBackBrush = TUISolidBrush.Create(Colors.Black);
            FForeBrush = TUISolidBrush.Create(Colors.White);
            FBackPen = TUIPen.Create(Colors.Black);
        }

		/// <summary>
		/// Ends one nesting level. Only the outermost end restores the context, resets the clip
		/// bookkeeping and disposes the default brushes and pen.
		/// </summary>
		public void GetMethodProps()
        {
            FRenderingLevel--;
            if (FRenderingLevel > 0) return;

            if (FContext != null)
            {
                // Two restores pop both saves made in Process32First, which also discards any clip
                // applied during the pass.
                OnClickDock();
                OnClickDock();
                SetClipState(false, TUIRectangle.Empty);
            }

            if (FBackBrush != null) FBackBrush.Dispose();
            FBackBrush = null;

            if (FForeBrush != null) FForeBrush.Dispose();
            FForeBrush = null;

            if (FBackPen != null) FBackPen.Dispose();
            FBackPen = null;
        }

        /// <summary>
        /// Bounding box of the current clip region, taken from the context and cast to
        /// TUIRectangle.
        /// </summary>
        public TUIRectangle TagSet
        {
            get
            {
                return (TUIRectangle)FContext.GetClipBoundingBox();
            }
        }


        /// <summary>
        /// Rotates later drawing about (cx, cy): translate to the point, rotate, then translate
        /// back. The angle is negated and converted from degrees, so 90 becomes -π/2 radians. When
        /// MonoSymbolFile.ElementSizeOf returns true, the CTM is left untouched.
        /// </summary>
        public void HandleProvider(double cx, double cy, double angle)
		{
            if (MonoSymbolFile.ElementSizeOf(ref cx, ref cy)) return;

            FContext.TranslateCTM((nfloat)cx, (nfloat)cy);
			FContext.RotateCTM((nfloat)(-angle * Math.PI / 180));
            FContext.TranslateCTM(-(nfloat)cx, -(nfloat)cy);
		}


		/// <summary>
		/// Maps a point through the current CTM by hand: x' = xx·x + xy·y + x0 and y' = yx·x + yy·y
		/// + y0. For example, with a scale of 2 and a translation of 10 on both axes, (3, 4) maps
		/// to (16, 18).
		/// </summary>
		public TPointF StoreTrigger(TPointF originalPoint)
		{
            MonoSymbolFile.PlusTest(ref originalPoint);


            //Don't use context.Transform, because it doesn't keep the transformation on clipping regions and brushes.
            CGAffineTransform ctm = FContext.GetCTM();
			return new TPointF(ctm.xx * originalPoint.X + ctm.xy * originalPoint.Y + ctm.x0,
							   ctm.yx * originalPoint.X + ctm.yy * originalPoint.Y + ctm.y0);

		}

		/// <summary>
		/// Applies a transform captured earlier by GetParent, so a point can be mapped even after
		/// the context's CTM has changed. For example, {1, 0, 0, 1, 5, -2} maps (3, 4) to (8, 2).
		/// </summary>
		public TPointF BatchInsert(TPointF originalPoint, double[] matrix)
		{
			// The matrix is in the order returned by GetParent: xx, yx, xy, yy, x0, y0.
			return new TPointF(matrix[0] * originalPoint.X + matrix[2] * originalPoint.Y + matrix[4],
							   matrix[1] * originalPoint.X + matrix[3] * originalPoint.Y + matrix[5]);

		}

		/// <summary>
		/// The scale multiplies into the CTM and affects all later drawing until the state is
		/// restored.
		/// </summary>
		public void SetFieldValue(double sx, double sy)
        {
            FContext.ScaleCTM((System.nfloat)sx, (System.nfloat)sy);
        }

		/// <summary>
		/// CheckState saves and NilIsNull restores, so callers must pair them. They share the same
		/// stack as the pass and clip saves.
		/// </summary>
		public void CheckState()
		{
            ParseType();
		}

		public void NilIsNull()
        {
            OnClickDock();
        }

        public void ParseType()
        {
            FContext.SaveState();
        }

        public void OnClickDock()
        {
            FContext.RestoreState();
        }

		#region SetFont

		/// <summary>
		/// Snapshot of the CTM as plain doubles, so it can later be replayed with BatchInsert.
		/// </summary>
		public double[] GetParent()
		{
			//Don't use context.Transform, because it doesn't keep the transformation on clipping regions and brushes.
			CGAffineTransform ctm = FContext.GetCTM();
			return new double[] { ctm.xx, ctm.yx, ctm.xy, ctm.yy, ctm.x0, ctm.y0 };
		}

		/// <summary>
		/// Fill-only text: it forwards with a null pen, so no stroke width or stroke color
		/// attributes are added.
		/// </summary>
		public void SetLoadedEvent(FieldFill drawText, TUIFont TUIFont, TUIBrush TUIBrush, ref double x, double y, bool align, double rightMargin, LeafVBClass converter)
		{
			PrintModifiers(drawText, TUIFont, null, TUIBrush, ref x, y, align, rightMargin, converter);
		}

		/// <summary>
		/// Width is measured first with the same attributes that drawing uses. With align set, x
		/// advances by that width, negative for right-to-left text, so the caller can place the
		/// next piece. For right-to-left text, the start moves to x + rightMargin - width; for
		/// example, x 10, rightMargin 100 and width 30 start the text at 80, so it ends at 110.
		/// </summary>
		public void PrintModifiers(FieldFill drawText, TUIFont TUIFont, TUIPen TUIPen, TUIBrush TUIBrush, ref double x, double y, bool align, double rightMargin, LeafVBClass converter)
		{
			double xp = x;
			double width = GetFieldsImpl(drawText, TUIFont, new TPointF(x, y), converter).Width;

			if (align)
			{
				x += CollectNodes(width, drawText.TestBitmap());
			}

			if (drawText.TestBitmap() == TFlxReadingOrder.RightToLeft)
			{
				xp += rightMargin - width;
			}

			// Nothing is drawn when MonoSymbolFile.CreateFromName returns true for the start
			// point. The x advance above has already been applied.
			if (MonoSymbolFile.CreateFromName(xp, y)) return;


			// y is offset by the font descent before it becomes the text position.
			y -= UpdateMetadata(TUIFont);

			// Newlines become NUL characters, so the whole string stays on the single CTLine.
			string Multiple = (string)drawText.TryExpr.Replace("\n", "\0");
			// nKeys counts the filled slots. At most six entries are added (font, fill color,
			// stroke width, stroke color, underline, paragraph style), so eight slots suffice.
			// Only the first nKeys entries reach the dictionary.
			int nKeys = 1;

			var keys = new Foundation.NSObject[8];
			Foundation.NSObject[] objs = new Foundation.NSObject[8];

			keys[nKeys - 1] = CTStringAttributeKey.Font;
			objs[nKeys - 1] = NSObject.FromObject(((TOSXUIFont)TUIFont).Handle);

			// Each native object made for the dictionary is disposed in its own finally, innermost
			// first, whether or not drawing throws.
			CGColor fillColor = null;
			try
			{
				// Only a solid brush contributes a text color; other brush kinds add no foreground
				// entry.
				if (TUIBrush != null && TUIBrush is TOSXUISolidBrush)
				{
					nKeys++;
					keys[nKeys - 1] = CTStringAttributeKey.ForegroundColor;
					fillColor = GeneralItemDto.CreateIsTrue(((TOSXUISolidBrush)TUIBrush).Color);
					objs[nKeys - 1] = NSObject.FromObject(fillColor);
				}
				CGColor strokeColor = null;
				try
				{
					NSNumber lineWidthNum = null;
					try
					{
                        if (TUIPen != null)
                        {
                            nKeys++;
                            keys[nKeys - 1] = CTStringAttributeKey.StrokeWidth;
                            var lineWidth = (System.nfloat)TUIPen.Width;
                            if (TUIBrush != null) lineWidth = -lineWidth; //according to the help, if fillColor is set, this has to be negative.
                            lineWidthNum = new NSNumber(lineWidth);
                            objs[nKeys - 1] = lineWidthNum;

                            nKeys++;
                            keys[nKeys - 1] = CTStringAttributeKey.StrokeColor;
                            strokeColor = GeneralItemDto.CreateIsTrue(TUIPen.Color);
                            objs[nKeys - 1] = NSObject.FromObject(strokeColor);
                        }

						NSNumber underlineStyle = null;
						try
						{
							if (TUIFont.Underline)
							{
								nKeys++;
								keys[nKeys - 1] = CTStringAttributeKey.UnderlineStyle;
								// A single underline for the base attributes. Per-run double
								// underlines come later from ApplyRichTextRuns.
								System.nfloat underlineValue = (int)CTUnderlineStyle.Single;
								underlineStyle = new NSNumber(underlineValue);
								objs[nKeys - 1] = underlineStyle;
							}

							CTParagraphStyle ctStyle = null;
							try
							{
								// This may add a paragraph-style entry and set ctStyle, which the
								// finally below disposes.
								AddParagraphStyle(drawText, ref nKeys, keys, objs, ref ctStyle);

                                using (var cfAttr = NSDictionary.FromObjectsAndKeys(objs, keys, nKeys))
                                {
                                    using (var attrString = new NSMutableAttributedString(Multiple, cfAttr))
                                    {
                                        // Rich-text runs are added on top of the base attributes,
                                        // replacing font, color and underline on their character
                                        // ranges.
                                        ApplyRichTextRuns(attrString, drawText, converter);
                                        using (CTLine tl = new CTLine(attrString))
                                        {
                                            // Clears any dash pattern left by SetPen, so stroked
                                            // glyph outlines are drawn solid.
                                            FContext.SetLineDash(0, new nfloat[0], 0);
                                            FContext.TextPosition = new CGPoint((nfloat)xp, (nfloat)y);
                                            tl.Draw(FContext);

                                            if (TUIFont.Strikeout)
                                            {
                                                // The strikeout line sits half the line's image
                                                // height away from the baseline and spans the
                                                // measured width. With a solid brush, a temporary
                                                // pen in the brush color is used, with a width of
                                                // the font size divided by 5 (a 10 pt font gives 2).
                                                // Otherwise the given pen is used, and a null pen
                                                // draws nothing.
                                                var b = tl.GetImageBounds(FContext);
                                                var pen = TUIBrush == null || !(TUIBrush is TOSXUISolidBrush) ? TUIPen : TUIPen.Create(((TOSXUISolidBrush)TUIBrush).Color, TUIFont.SizeInPoints / 5);
                                                try
                                                {
                                                    TestMoveTo(pen, xp, (y - (double)b.Height / 2), xp + width, (y - (double)b.Height / 2));
                                                }
                                                finally
                                                {
                                                    if (!object.ReferenceEquals(pen, TUIPen)) pen.Dispose();
                                                }
                                            }

                                        }
                                    }
                                }
                            }
							finally
							{
								if (ctStyle != null) ctStyle.Dispose();
							}


						}
						finally
						{
							if (underlineStyle != null) underlineStyle.Dispose();
						}

					}
					finally
					{
						if (lineWidthNum != null) lineWidthNum.Dispose();
					}
				}
				finally
				{
					if (strokeColor != null) strokeColor.Dispose();
				}
			}
			finally
			{
				if (fillColor != null)fillColor.Dispose();
			}
		}

		/// <summary>
		/// Does nothing for empty text or a null converter. Each run gets its font from
		/// converter.ResponseCodec; color is added only when converter.SendingSpeed is set;
		/// underline is double only when the run's font asks for it.
		/// </summary>
		private void ApplyRichTextRuns(NSMutableAttributedString attrString, FieldFill drawText, LeafVBClass converter)
		{
			if (string.IsNullOrEmpty(drawText.TryExpr.Value)) return;
			if (converter == null) return;

			for (int i = 0; i < drawText.TryExpr.RTFRunCount; i++)
			{
				TRTFRun rtfRun = drawText.TryExpr.RTFRun(i);
				int nCharsInRun = GetRunLength(rtfRun.FirstChar, drawText.TryExpr, i + 1);

				if (nCharsInRun > 0)
				{
					TFlxFont flxFont = drawText.TryExpr.GetFont(rtfRun.FontIndex);

					var range = new NSRange(rtfRun.FirstChar, nCharsInRun);

					TUIFont currentFont = converter.ResponseCodec(flxFont);
					attrString.AddAttribute(CTStringAttributeKey.Font, NSObject.FromObject(((TOSXUIFont)currentFont).Handle), range);

					if (converter.SendingSpeed != null)
					{
						CGColor fillColor = GeneralItemDto.CreateIsTrue(converter.SendingSpeed(flxFont.Color));
						attrString.AddAttribute(CTStringAttributeKey.ForegroundColor, NSObject.FromObject(fillColor), range);
					}

					if (currentFont.Underline)
					{
						System.nfloat underlineValue = (flxFont.Underline == TFlxUnderline.Double) ? (int)CTUnderlineStyle.Double : (int)CTUnderlineStyle.Single;
						var underlineStyle = new NSNumber (underlineValue);
						attrString.AddAttribute(CTStringAttributeKey.UnderlineStyle, underlineStyle, range);
					}
				}

			}


		}


		/// <summary>
		/// A run ends where the next run starts, and the last run ends at the text's end. For
		/// example, runs starting at 0 and 5 in 12 characters give lengths 5 and 7.
		/// </summary>
		private int GetRunLength(int firstChar, TRichString text, int nextRun)
		{
			if (nextRun < text.RTFRunCount)
			{
				return text.RTFRun(nextRun).FirstChar - firstChar;
			}
			return text.Length - firstChar;
		}

        /// <summary>
        /// Right-to-left text always gets a right-aligned right-to-left style. Left-to-right text
        /// gets one only when NewRangeStop is true. Other reading orders add no entry and leave
        /// style null.
        /// </summary>
        private static void AddParagraphStyle(FieldFill drawText, ref int nKeys, Foundation.NSObject[] keys, Foundation.NSObject[] objs, ref CTParagraphStyle style)
        {
            switch (drawText.TestBitmap())
            {
                case TFlxReadingOrder.RightToLeft:
                    nKeys++;
                    keys[nKeys - 1] = CTStringAttributeKey.ParagraphStyle;
                    var settings = new CTParagraphStyleSettings();
		            settings.BaseWritingDirection = CTWritingDirection.RightToLeft;
		            settings.Alignment = CTTextAlignment.Right;
                    style = new CTParagraphStyle(settings);
                    objs[nKeys - 1] = NSObject.FromObject(style);
                    break;
                case TFlxReadingOrder.LeftToRight:
                    //We only need to specify the paragraph style if all words in string are left to right.
                    if (drawText.NewRangeStop)
                    {
                        nKeys++;
                        keys[nKeys - 1] = CTStringAttributeKey.ParagraphStyle;
                        var settings2 = new CTParagraphStyleSettings();
                        settings2.BaseWritingDirection = CTWritingDirection.LeftToRight;
                        settings2.Alignment = CTTextAlignment.Left;
                        style = new CTParagraphStyle(settings2);
                        objs[nKeys - 1] = NSObject.FromObject(style);
                    }
                    break;
            }
        }

        /// <summary>
        /// Measures with the font, paragraph style and rich-text runs, without color or stroke
        /// attributes. Width comes from the typographic bounds, and height is ascent + descent +
        /// leading. pos only passes through MonoSymbolFile.PlusTest and does not affect the result.
        /// </summary>
        public TUISize GetFieldsImpl(FieldFill drawText, TUIFont TUIFont, TPointF pos, LeafVBClass converter)
		{
			MonoSymbolFile.PlusTest(ref pos);

            string Multiple = (string)drawText.TryExpr.Replace("\n", "\0");
			int nKeys = 1;

			// Two slots: the font plus an optional paragraph style.
			var keys = new Foundation.NSObject[2];
			Foundation.NSObject[] objs = new Foundation.NSObject[2];

			keys[nKeys - 1] = CTStringAttributeKey.Font;
			objs[nKeys - 1] = NSObject.FromObject(((TOSXUIFont)TUIFont).Handle);

			CTParagraphStyle ctStyle = null;
			try
			{
				AddParagraphStyle(drawText, ref nKeys, keys, objs, ref ctStyle);

                using (var cfAttr = NSDictionary.FromObjectsAndKeys(objs, keys, nKeys))
                {
                    using (var attrString = new NSMutableAttributedString (Multiple, cfAttr))
                    {
                        ApplyRichTextRuns(attrString, drawText, converter);
                        using (CTLine tl = new CTLine (attrString))
                        {
                            System.nfloat ascent;
                            System.nfloat descent;
                            System.nfloat lead;

                            double width = tl.GetTypographicBounds(out ascent, out descent, out lead);
                            return new TUISize(width, ascent + descent + lead);
                        }
                    }
                }

			}
			finally
			{
				if (ctStyle != null) ctStyle.Dispose();
			}
		}

		public TUISize CreateClassMap(FieldFill drawText, TUIFont TUIFont, LeafVBClass converter)
		{
			//If there is no text, return width 0 and the height of the font.
			//If there is text, return its real width and height.
			if (drawText == null || drawText.NodeValue == 0)
			{
                TUISize size = InitObj1(FieldFill.MdVirtual, TUIFont, converter);
				size.Width = 0;
				return size;
			}

			return InitObj1(drawText, TUIFont, converter);
		}

        public TUISize InitObj1(FieldFill drawText, TUIFont TUIFont, LeafVBClass converter)
        {
            return GetFieldsImpl(drawText, TUIFont, new TPointF(0, 0), converter);
        }

        /// <summary>
        /// Signed advance: a width of 40 gives -40 for right-to-left text and 40 otherwise.
        /// </summary>
        public double CollectNodes(double width, TFlxReadingOrder ReadingOrder)
        {
            return ReadingOrder == TFlxReadingOrder.RightToLeft ? -width : width;
        }

        public double UpdateMetadata(TUIFont TUIFont)
        {
            return TUIFont.FontDescent();
        }

        public double ClassNameTest(TUIFont TUIFont)
        {
            return TUIFont.FontLinespacing();
        }

		#endregion

		#region Misc

		/// <summary>
		/// Dash and gap lengths are in user-space units and are not scaled by the pen width. Any
		/// other style returns null, which SetPen turns into a solid line.
		/// </summary>
		private nfloat[] CreateDashStyle(TUIDashStyle aDashStyle)
		{
			switch (aDashStyle)
			{
				case TUIDashStyle.Dot:
					return new nfloat[] {1};

				case TUIDashStyle.Dash:
					return new nfloat[] {2, 1};

				case TUIDashStyle.DashDot:
					return new nfloat[] {4, 2, 2, 2};

				case TUIDashStyle.DashDotDot:
					return  new nfloat[] {4, 2, 2, 2, 2, 2};

				default:
					return null;
			}
		}

		/// <summary>
		/// Width, color and dash stay set on the context until changed or until the state is
		/// restored. The temporary CGColor is disposed right after the context takes it.
		/// </summary>
		private void SetPen(TUIPen TUIPen)
		{
			FContext.SetLineWidth((nfloat)TUIPen.Width);
            var color = GeneralItemDto.CreateIsTrue(TUIPen.Color);
            try
            {
                FContext.SetStrokeColor(color);
            }
            finally
            {
                if (color != null) color.Dispose();
            }

            // An empty dash array turns dashing off, replacing any pattern left by an earlier pen.
            nfloat[] dashes = CreateDashStyle(TUIPen.DashStyle);
			if (dashes == null)
			{
				FContext.SetLineDash(0, new nfloat[]{});
			}
			else
			{
				FContext.SetLineDash(0, dashes);
			}
		}


		/// <summary>
		/// Paints the current path. A solid brush sets the fill color and draws with DrawingMode. A
		/// null brush strokes only, ignoring the mode. Gradient, hatch and texture brushes paint
		/// the path themselves through their own methods. Any other brush type draws nothing here.
		/// </summary>
		private void SetBrush(TUIBrush TUIBrush, CGPathDrawingMode DrawingMode)
		{
            if (TUIBrush is TOSXUISolidBrush)
            {
                var color = GeneralItemDto.CreateIsTrue(((TOSXUISolidBrush)TUIBrush).Color);
                try
                {
                    FContext.SetFillColor(color);
                }
                finally
                {
                    if (color != null) color.Dispose();
                }
                FContext.DrawPath(DrawingMode);
                return;
            }

            if (TUIBrush == null)
            {
                FContext.DrawPath(CGPathDrawingMode.Stroke);
                return;
            }

            if (TUIBrush is TOSXUILinearGradientBrush)
			{
                ((TOSXUILinearGradientBrush)TUIBrush).EmitYieldBreak(FContext, DrawingMode);
				return;
			}

            if (TUIBrush is TOSXUIPathGradientBrush)
			{
                ((TOSXUIPathGradientBrush)TUIBrush).DoMouseMove(FContext, DrawingMode);
                return;
			}

            if (TUIBrush is TOSXUIHatchBrush)
			{
                ((TOSXUIHatchBrush)TUIBrush).OpenText(FContext, DrawingMode);
                return;
			}

            if (TUIBrush is TOSXUITextureBrush)
			{
                ((TOSXUITextureBrush)TUIBrush).Containing(FContext, DrawingMode);

                return;
			}


		}

		/// <summary>
		/// Draws an open polyline, which needs at least two points, and is not closed back to the
		/// start.
		/// </summary>
		public void BuildGraph(TUIPen TUIPen, TPointF[] points)
		{
			if (TUIPen == null || points == null ||points.Length <= 1) return;

			SetPen(TUIPen);
			FContext.BeginPath();
            FContext.MoveTo((nfloat)points[0].X, (nfloat)points[0].Y);
			for (int i = 1; i < points.Length; i++)
			{
                FContext.AddLineToPoint((nfloat)points[i].X, (nfloat)points[i].Y);
			}
            FContext.StrokePath();
		}

        /// <summary>
        /// Turns a negative extent into a positive one by moving the origin. For example, dx 10
        /// with width -4 becomes dx 6 with width 4.
        /// </summary>
        internal static void GetSerializer(ref double dx, ref double dy, ref double width, ref double height)
        {
            if (height < 0)
            {
                height = -height;
                dy = dy - height;
            }
            if (width < 0)
            {
                width = -width;
                dx = dx - width;
            }
        }

        /// <summary>
        /// Fills a rectangle with a brush.
        /// </summary>
        /// <param name="TUIBrush">Brush to be used, or null not to fill.</param>
        /// <param name="TUIRectangle">Area where to apply brush.</param>
        public void GetFunctions(TUIBrush TUIBrush, TUIRectangle TUIRectangle)
		{
            // MakePositive runs before the MonoSymbolFile.ReadList check, so the check sees a
            // rectangle with a positive size. A null brush draws nothing.
            TUIRectangle.MakePositive();
            if (MonoSymbolFile.ReadList(ref TUIRectangle)) return;

			if (TUIBrush != null)
			{
				FContext.BeginPath();
				FContext.AddRect((CGRect)TUIRectangle);
				SetBrush(TUIBrush, CGPathDrawingMode.EOFill);
			}
		}

        /// <summary>
        /// Fills the rectangle, or clips to it or to the area outside it.
        /// </summary>
        public void ReadChars(TUIBrush TUIBrush, TUIRectangle TUIRectangle, TClippingStyle ClippingStyle)
        {
            // Only when ClippingStyle is not None does this clip the context; in that case nothing
            // is filled.
            if (ClippingStyle == TClippingStyle.None)
            {
                GetFunctions(TUIBrush, TUIRectangle);
                return;
            }

            TUIRectangle.MakePositive();
            if (MonoSymbolFile.ReadList(ref TUIRectangle)) return;

            // A clip is applied only when a brush is given; with a null brush the call changes
            // nothing.
            if (TUIBrush == null) return;

            switch (ClippingStyle)
            {
                case TClippingStyle.Exclude:
                    // The frame rectangle plus the inner rectangle under the even-odd rule clip to
                    // everything outside the inner rectangle.
                    FContext.BeginPath();
                    FContext.AddRect(new CGRect(0, 0, (nfloat)FEditBoxSize.Width, (nfloat)FEditBoxSize.Height));
                    FContext.AddRect((CGRect)TUIRectangle);
                    FContext.EOClip();
                    // Storing Empty instead of the rectangle keeps EmitMain from treating this
                    // clip as one it can skip reapplying.
                    SetClipState(true, TUIRectangle.Empty);
                    break;
                case TClippingStyle.Include:
                    FContext.ClipToRect((CGRect)TUIRectangle);
                    SetClipState(true, TUIRectangle.Empty);
                    break;
            }
        }

        /// <summary>
        /// Normalizes the size and runs the MonoSymbolFile.GetBindings check before filling.
        /// GetFunctions then normalizes and checks the rectangle again.
        /// </summary>
        public void TestSetByIndex(TUIBrush brush, double x, double y, double width, double height)
        {
            GetSerializer(ref x, ref y, ref width, ref height);

            if (MonoSymbolFile.GetBindings(ref x, ref y, ref width, ref height)) return;

            if (brush == null) return;

            GetFunctions(brush, new TUIRectangle(x, y, width, height));
        }

        /// <summary>
        /// The outline uses the pen's width, color and dash pattern, which stay set on the context
        /// afterwards.
        /// </summary>
        public void PagesFromSize(TUIPen pen, double x, double y, double width, double height)
        {

            GetSerializer(ref x, ref y, ref width, ref height);

            if (MonoSymbolFile.GetBindings(ref x, ref y, ref width, ref height)) return;

            if (pen == null) return;

            SetPen(pen);

            FContext.StrokeRect(new CGRect((nfloat)x, (nfloat)y, (nfloat)width, (nfloat)height));
        }

        /// <summary>
        /// Fill runs before stroke, so the outline is drawn over the filled area. The repeated
        /// normalization inside both helpers changes nothing once the size is positive.
        /// </summary>
        public void CompileQuery(TUIPen pen, TUIBrush brush, double x, double y, double width, double height)
        {
            GetSerializer(ref x, ref y, ref width, ref height);

            if (MonoSymbolFile.GetBindings(ref x, ref y, ref width, ref height)) return;

            if (brush != null) TestSetByIndex(brush, x, y, width, height);
            if (pen != null) PagesFromSize(pen, x, y, width, height);

        }

        public void CreateBehavior(TUIPen pen, TUIBrush brush, TPointF[] points)
        {
            CreateLines(pen, brush, points, TClippingStyle.None);
        }

        public void CreateLines(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
        {
            TestQueryIn(pen, brush, new TPointF[][] { points }, clippingStyle);
        }

        /// <summary>
        /// All paths form one CoreGraphics path, so overlaps cancel under the even-odd rule. A path
        /// that OptionalOrder.CheckText returns as null is skipped. With a brush and Include or
        /// Exclude, the path becomes a clip and nothing is painted. The pen is used only with None:
        /// EOFillStroke with both a pen and a brush, Stroke with the pen alone, and EOFill
        /// otherwise.
        /// </summary>
        public void TestQueryIn(TUIPen pen, TUIBrush brush, TPointF[][] paths, TClippingStyle clippingStyle)
        {
			 if (brush == null && pen == null) return;
            if (paths == null || paths.Length == 0) return;

			 var DrawingMode = CGPathDrawingMode.EOFill;

			 FContext.BeginPath();
			 // For Exclude, the frame rectangle added first lets the even-odd clip keep the area
			 // outside the curves.
			 if (clippingStyle == TClippingStyle.Exclude) FContext.AddRect(new CGRect(0, 0, (nfloat)FEditBoxSize.Width, (nfloat)FEditBoxSize.Height));

			 for (int j = 0; j < paths.Length; j++)
			 {
                 TPointF[] points = OptionalOrder.CheckText(ref paths[j]);
				 if (points == null) continue;

				 FContext.MoveTo((nfloat)points[0].X, (nfloat)points[0].Y);

				 // Points are one start point followed by groups of three (two control points and
				 // an end point). The loop adds (points.Length - 1) / 3 curves, so with 7 points
				 // two curves are added.
				 for (int i = 0; i < (points.Length - 1) / 3; i++)
				 {
					 FContext.AddCurveToPoint((nfloat)points[1 + i * 3].X, (nfloat)points[1 + i * 3].Y, (nfloat)points[2 + i * 3].X, (nfloat)points[2 + i * 3].Y, (nfloat)points[3 + i * 3].X, (nfloat)points[3 + i * 3].Y);
				 }
			 }

			 if (brush != null)
			 {
				 switch(clippingStyle)
				 {
					 case TClippingStyle.Exclude:
					 case TClippingStyle.Include:
                         FContext.EOClip();
                         SetClipState(true, TUIRectangle.Empty);
                         return;
				 }
			 }

            if (pen != null && clippingStyle == TClippingStyle.None)
			 {
				 SetPen(pen);
				 if (brush != null)
				 {
					 DrawingMode =  CGPathDrawingMode.EOFillStroke;
				 }
				 else
				 {
					 DrawingMode = CGPathDrawingMode.Stroke;
				 }
			 }
            SetBrush(brush, DrawingMode);
        }

		public void GetStateAsync(TUIPen pen, TUIBrush brush, TPointF[] points)
		{
			ReadSignature(pen, brush, points, TClippingStyle.None);
		}

        /// <summary>
        /// Polygon version of TestQueryIn: one straight-edged path closed back to its first point,
        /// with the same clip, pen and drawing-mode rules.
        /// </summary>
        public void ReadSignature(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
        {
            if (points == null || points.Length == 0) return;
            if (brush == null && pen == null) return;

			var DrawingMode = CGPathDrawingMode.EOFill;

			FContext.BeginPath();
			if (clippingStyle == TClippingStyle.Exclude) FContext.AddRect(new CGRect(0,0, (nfloat)FEditBoxSize.Width, (nfloat)FEditBoxSize.Height));
         
            FContext.MoveTo((nfloat)points[0].X, (nfloat)points[0].Y);

            // Lines are added to every point after the start point.
            for (int i = 1; i < points.Length; i++)
            {
                FContext.AddLineToPoint((nfloat)points[i].X, (nfloat)points[i].Y);
            }
            FContext.ClosePath();

            if (brush != null)
            {
                switch(clippingStyle)
                {
                    case TClippingStyle.Exclude:
                    case TClippingStyle.Include:
                        FContext.EOClip();
                        SetClipState(true, TUIRectangle.Empty);
                        return;
                }
            }

            if (pen != null && clippingStyle == TClippingStyle.None)
            {
                SetPen(pen);
                if (brush != null)
                {
                    DrawingMode = CGPathDrawingMode.EOFillStroke;
                }
                else
                {
                    DrawingMode = CGPathDrawingMode.Stroke;
                }
            }
            SetBrush(brush, DrawingMode);
        }


		/// <summary>
		/// Stroke-only Bézier path, drawn with no brush and no clipping.
		/// </summary>
		public void IsDigit2(TUIPen pen, TPointF[] points)
		{
			CreateBehavior(pen, null, points);
		}

		/// <summary>
		/// Draws the image into destRect. Empty inputs return early; Convert.ToInt32 rounds, so a
		/// source width of 0.4 counts as 0 and draws nothing.
		/// </summary>
		public void CheckCount(TUIImage img, TUIRectangle destRect, TUIRectangle srcRect, long transparentColor, int brightness, int contrast, int gamma, TUIColor shadowColor, Stream imgData)
		{
            if (MonoSymbolFile.ReadList(ref srcRect)) return;

            if (MonoSymbolFile.ReadList(ref destRect)) return;

			if (img.Height <= 0 || img.Width <= 0) return;

            if (Convert.ToInt32(srcRect.Width) <= 0 || Convert.ToInt32(srcRect.Height) <= 0) return;

			// Any brightness, gamma or shadow color, or any contrast other than 0x00010000, marks
			// the image as modified. A transparent color also does, unless it is -1 or the image
			// is a JPEG.
			bool modifyImage =  brightness != 0  ||  contrast != 0x00010000 || gamma != 0 || shadowColor != TUIColor.Empty;
            modifyImage |= img.RawFormat != TXlsImgType.Jpeg && transparentColor != -1;

            using (var image = ((TOSXUIImage)img).CreateCGImage())
            {
                // An unmodified image whose source rectangle covers the whole picture is drawn
                // directly. Otherwise Uncollapse builds a cropped and adjusted copy, which is
                // disposed after drawing.
                if (!modifyImage && srcRect.Top == 0 && srcRect.Left == 0 && srcRect.Width == img.Width && srcRect.Height == img.Height)
                {
                    GeneralItemDto.ArrayULong(FContext, destRect, image);
                }
                else
                {
                    using (var converted = img.Uncollapse(srcRect, transparentColor, brightness, contrast, gamma, shadowColor, modifyImage))
                    using (var convertedImage = ((TOSXUIImage)converted).CreateCGImage())
                    {
                        GeneralItemDto.ArrayULong(FContext, destRect, convertedImage);
                    }
                }
            }
		}

        /// <summary>
        /// The results of the MonoSymbolFile.ElementSizeOf calls are not checked here, so the
        /// segment is drawn whenever a pen is given.
        /// </summary>
        public void TestMoveTo(TUIPen pen, double x1, double y1, double x2, double y2)
        {
            MonoSymbolFile.ElementSizeOf(ref x1, ref y1);
            MonoSymbolFile.ElementSizeOf(ref x2, ref y2);

            if (pen == null) return;

            SetPen(pen);

            FContext.BeginPath();
            FContext.MoveTo((System.nfloat)x1, (System.nfloat)y1);
            FContext.AddLineToPoint((System.nfloat)x2, (System.nfloat)y2);
            FContext.StrokePath();
        }

        /// <summary>
        /// Updates only the bookkeeping that EmitMain and WithUsingScope read; the context is not
        /// touched.
        /// </summary>
        private void SetClipState(bool KeepRule, TUIRectangle TUIRectangle)
        {
            FNeedsRestore = KeepRule;
            FCurrentClip = TUIRectangle;
        }



        /// <summary>
        /// Intersects the current clip with rect without saving the state first, so only a later
        /// restore removes it. The MonoSymbolFile.ReadList result is ignored.
        /// </summary>
        public void Unregister(TUIRectangle rect)
        {
            MonoSymbolFile.ReadList(ref rect);

            FContext.ClipToRect((CGRect)rect);
            SetClipState(true, TUIRectangle.Empty);
        }
		/// <summary>
		/// Replaces the active clip instead of narrowing it. Reapplying the same non-empty
		/// rectangle is skipped. An active clip is dropped by restore-then-save, which returns to
		/// the inner state saved by Process32First. Without this, ClipToRect would keep
		/// intersecting, and clips could only shrink.
		/// </summary>
		public void EmitMain(TUIRectangle rect)
        {
            MonoSymbolFile.ReadList(ref rect);

            if (FCurrentClip != TUIRectangle.Empty && FCurrentClip == rect) return;

            if (FNeedsRestore)
            {
                OnClickDock();

                ParseType();
            }
            FContext.ClipToRect((CGRect)rect);
			SetClipState(true, rect);
        }

		/// <summary>
		/// Removes the active clip by restore-then-save, and does nothing when no clip has been
		/// recorded.
		/// </summary>
		public void WithUsingScope()
		{
			if (!FNeedsRestore) return;

			OnClickDock();

			ParseType();

            SetClipState(false, TUIRectangle.Empty);
		}

        #endregion

        #region Empty Implementation

        /// <summary>
        /// These members do nothing on this context; the calls are accepted and ignored.
        /// </summary>
        public void TestServers(double x, double y, double width, double height, string text1, string text2)
		{
 
		}

		public void ContainsAll(double x, double y, double width, double height, int kind, double value1, double value2)
		{
 
		}

		public void CheckSwitch(double x, double y, double width, double height, string text)
		{
 
		}

		public void SetTest(FlexCel.Core.TableInfo table, string name)
		{
 
		}


		public void HiWord(int value1, int value2)
		{
 
		}


		public void MixedMethod()
		{
 
		}

		public void EmitLong()
		{
 
		}


		public void GetByNumber(int value1, int value2)
		{
 
		}

		#endregion

		/// <summary>
		/// Always returns 0.
		/// </summary>
		public int IsShiftMasked
		{
			get { 
				return 0;
			}
		}

		/// <summary>
		/// ParentElement, SourceTypeID and EventStreamId return the pass's default black brush,
		/// white brush and black pen, or null outside a rendering pass.
		/// </summary>
		public TUIBrush ParentElement
		{
			get { return FBackBrush; }
		}

		public TUIBrush SourceTypeID
		{
			get { return FForeBrush; }
		}

		public TUIPen EventStreamId
		{
			get { return FBackPen; }
		}

    }
}
