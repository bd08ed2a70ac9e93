/*
 * Draws FlexCel's shapes, text and images onto a CoreGraphics context, using CoreText for text.
 * Callers bracket drawing between TriggerJob and ParseGuid: the outer call saves the state, flips
 * the text matrix and creates default brushes, and the matching end restores the state and
 * releases them. A counter lets these calls nest, so only the outermost pair acts. Shape methods
 * build a path on the context; ApplyWrappers sets the stroke and SerializeCore fills according to
 * brush type. Clips only narrow the context clip, so fSetClip and fClipRect record an active clip
 * that AlreadyTracked and TestParam drop by restoring and re-saving the graphics state.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.IO;
using Foundation;
using CoreGraphics;
using ObjCRuntime;
using CoreText;

#pragma warning disable 0219


namespace FlexCel.Draw
{
	internal class EntryElement: FlexCel.Core.EmittedLinkTo
	{
		/// <summary>
		/// Target context for every drawing call; set to null by RemoveParent, after which only
		/// ParseGuid guards against it.
		/// </summary>
		private CGContext gContext;
		
		/// <summary>
		/// Default brushes and pen exist only between the outermost TriggerJob and its matching
		/// ParseGuid; outside that span they are null.
		/// </summary>
		private FlexCel.Core.TUIBrush fBrush;
		private FlexCel.Core.TUIBrush fFillBrush;
		private FlexCel.Core.TUIPen fPen;
		/// <summary>
		/// Nesting depth of TriggerJob/ParseGuid calls; setup runs when it goes from 0 to 1 and
		/// teardown when it returns to 0.
		/// </summary>
		private int BeginContextCall = 0;
		/// <summary>
		/// When true, RemoveParent disposes the context as well as dropping the reference.
		/// </summary>
		private bool disposeContext;
		/// <summary>
		/// Page size, used to build the whole-page rectangle that exclusion clips subtract from.
		/// </summary>
		private FlexCel.Core.TPaperDimensions fPaperDimensions;
		/// <summary>
		/// True while a clip applied by this class is active, so it must be undone by restoring the
		/// saved state rather than by clipping again.
		/// </summary>
		private bool fSetClip = false;
		/// <summary>
		/// Last rectangle set by AlreadyTracked; Empty when the active clip came from a path or
		/// from CloseContainer, so it can't be matched and skipped.
		/// </summary>
		private FlexCel.Core.TUIRectangle fClipRect = FlexCel.Core.TUIRectangle.Empty;

		internal EntryElement(CGContext Context, FlexCel.Core.TPaperDimensions PaperDimensions, bool DisposeContext)
		{
			gContext = Context;
			fPaperDimensions = PaperDimensions;
			disposeContext = DisposeContext;
		}

		/// <summary>
		/// Leaves the context owned by the caller, so RemoveParent won't dispose it.
		/// </summary>
		internal EntryElement(CGContext Context, FlexCel.Core.TPaperDimensions PaperDimensions): this(Context, PaperDimensions, false)
		{

		}

		/// <summary>
		/// Disposes the context only if this object owns it; the reference is cleared either way,
		/// and a second call does nothing.
		/// </summary>
		public void RemoveParent()
		{
			if (gContext != null)
			{
				if (disposeContext)
				gContext.Dispose();
				gContext = null;
			}
		}

		public bool OptionValues
		{
			get {return false;}
		}


		/// <summary>
		/// The first SaveState protects the caller's state for ParseGuid's first restore. The text
		/// matrix is flipped vertically (d = -1) so glyphs come out upright in the page's flipped y
		/// axis. The second SaveState is the base level that clip resets go back to via
		/// FormatType/EndpointForNew.
		/// </summary>
		public void TriggerJob()
		{
			BeginContextCall++;
			if (BeginContextCall > 1) return;
			EndpointForNew();
			gContext.TextMatrix = new CGAffineTransform(1, 0, 0, -1, 0, 0);

			EndpointForNew();
			fBrush = FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.Colors.Black);
			fFillBrush = FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.Colors.White);
			fPen = FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black);
		}


		/// <summary>
		/// Two restores undo the two saves from TriggerJob. Clip tracking is then cleared because
		/// the clips went with the restored states. If the counter is still above zero, nothing is
		/// released.
		/// </summary>
		public void ParseGuid()
		{
			BeginContextCall--;
			if (BeginContextCall > 0) return;
			if (gContext != null)
			{
				FormatType();
				FormatType();
				FindOrder(false, FlexCel.Core.TUIRectangle.Empty);
			}
			if (fBrush != null) fBrush.Dispose();
			fBrush = null;

			if (fFillBrush != null) fFillBrush.Dispose();
			fFillBrush = null;

			if (fPen != null) fPen.Dispose();
			fPen = null;
		}

		/// <summary>
		/// Bounds of the current clip area, in user space, converted to FlexCel's rectangle type.
		/// </summary>
		public FlexCel.Core.TUIRectangle IsConfigurable
		{
			get
			{
				return (FlexCel.Core.TUIRectangle)gContext.GetClipBoundingBox();
			}
		}

		/// <summary>
		/// Rotates about the point (dx, dy) by translating there, rotating, and translating back.
		/// The angle in degrees is negated: 90 becomes -π/2 radians. When the DataBuffer helper
		/// returns true, the transform is left unchanged.
		/// </summary>
		public void WriteRaw(double dx, double dy, double angle)
		{
			if (FlexCel.Core.DataBuffer.IsType(ref dx, ref dy)) return;
			gContext.TranslateCTM((nfloat)dx, (nfloat)dy);
			gContext.RotateCTM((nfloat)(- angle * Math.PI / 180));
			gContext.TranslateCTM(-(nfloat)dx, -(nfloat)dy);
		}

		/// <summary>
		/// Scales about the origin; ReadAcceptType below scales about a given point instead.
		/// </summary>
		public void FetchPage(double sx, double sy)
		{
			gContext.ScaleCTM((nfloat)sx, (nfloat)sy);
		}

		public void ReadAcceptType(double dx, double dy, double sx, double sy)
		{
			gContext.TranslateCTM((nfloat)dx, (nfloat)dy);
			gContext.ScaleCTM((nfloat)sx, (nfloat)sy);
			gContext.TranslateCTM(-(nfloat)dx, -(nfloat)dy);
		}

		/// <summary>
		/// Applies the current transform to a point: x' = xx·x + xy·y + x0, y' = yx·x + yy·y + y0.
		/// The point first passes through DataBuffer.RunInternal.
		/// </summary>
		public FlexCel.Core.TPointF ConvertTo(FlexCel.Core.TPointF Vertex)
		{
			FlexCel.Core.DataBuffer.RunInternal(ref Vertex);
			CGAffineTransform ctm = gContext.GetCTM();
			return new FlexCel.Core.TPointF(ctm.xx * Vertex.X + ctm.xy * Vertex.Y + ctm.x0, ctm.yx * Vertex.X + ctm.yy * Vertex.Y + ctm.y0);
		}

		/// <summary>
		/// Applies a transform held in the six-number order that ProcessNext returns. For nums
		/// {2,0,0,2,10,5} and point (3,4): x = 2·3 + 0·4 + 10 = 16, y = 0·3 + 2·4 + 5 = 13.
		/// </summary>
		public FlexCel.Core.TPointF PostXml(FlexCel.Core.TPointF Vertex, double[] nums)
		{
			return new FlexCel.Core.TPointF(nums[0] * Vertex.X + nums[2] * Vertex.Y + nums[4], nums[1] * Vertex.X + nums[3] * Vertex.Y + nums[5]);
		}

		/// <summary>
		/// InitCollection and ReadComment are a public save/restore pair; every call to one needs a
		/// matching call to the other, or later restores pop the wrong state.
		/// </summary>
		public void InitCollection()
		{
			EndpointForNew();
		}

		public void ReadComment()
		{
			FormatType();
		}

		public void EndpointForNew()
		{
			gContext.SaveState();
		}

		public void FormatType()
		{
			gContext.RestoreState();
		}

		/// <summary>
		/// Captures the current transform as {xx, yx, xy, yy, x0, y0}, the layout PostXml reads
		/// back.
		/// </summary>
		public double[] ProcessNext()
		{
			CGAffineTransform ct = gContext.GetCTM();
			return new double[]{ct.xx, ct.yx, ct.xy, ct.yy, ct.x0, ct.y0};
		}

		/// <summary>
		/// Draws the text with a fill brush only and no outline pen. The last four values go on to
		/// EndOfWord6's Top, Clip, Width and last parameters.
		/// </summary>
		public void WrapResult(FlexCel.Core.LocalMinima RichText, FlexCel.Core.TUIFont Font, FlexCel.Core.TUITextDecoration TextDecoration, FlexCel.Core.TUIBrush ForeBrush, ref double Left, double BorderOffset, bool NetInterop, double ScrollToFragment, FlexCel.Core.HttpEndSend DisallowedPrincipals)
		{
			EndOfWord6(RichText, Font, TextDecoration, null, ForeBrush, ref Left, BorderOffset, NetInterop, ScrollToFragment, DisallowedPrincipals);
		}

		/// <summary>
		/// Draws one line of rich text with its baseline at Top minus the font descent. When Clip
		/// is true, Left is advanced by the signed text width so the next piece starts after this
		/// one. Right-to-left text is right-aligned inside Width: for x0 = 10, Width = 100 and
		/// textWidth = 30, drawing starts at 80.
		/// </summary>
		public void EndOfWord6(FlexCel.Core.LocalMinima RichText, FlexCel.Core.TUIFont Font, FlexCel.Core.TUITextDecoration TextDecoration, FlexCel.Core.TUIPen WordPen, FlexCel.Core.TUIBrush TextFillBrush, ref double Left, double Top, bool Clip, double Width, FlexCel.Core.HttpEndSend VisitSubroutine)
		{
			double x0 = Left;
			double textWidth = Stopping(RichText, Font, new FlexCel.Core.TPointF(Left,Top), VisitSubroutine).Width;
			if (Clip) Left += TestStructName(textWidth, RichText.OnTokenChanged());
			if (RichText.OnTokenChanged() == FlexCel.Core.TFlxReadingOrder.RightToLeft) x0 += Width - textWidth;

			if (!FlexCel.Core.DataBuffer.EmitTryBody(x0, Top))
			{
				Top -= DeserializeId(Font);
				// One character replaces another, so the rich string's run offsets still line up
				// with the attributed string in DoReplacement.
				string s = (string)RichText.CurrentValue.Replace("\n", "\0");
				// Number of key/value pairs filled so far; slot 0 is the font. The eight slots
				// cover the most this method adds (font, color, stroke width, stroke color,
				// underline and paragraph style).
				int Capacity = 1;
				NSObject[] keys = new NSObject[8];
				NSObject[] nsvalues = new NSObject[keys.Length];

				keys[Capacity - 1] = CTStringAttributeKey.Font;
				nsvalues[Capacity - 1] = Foundation.NSObject.FromObject(((Font as TOSXUIFont).Handle));

				// Native objects created below are released in the finally block once the line has
				// been drawn.
				CGColor fillColor = null;
				CGColor strokeColor = null;
				NSNumber strokeWidth = null;
				NSNumber underline = null;
				CTParagraphStyle ps = null;
				try
				{
					if (TextFillBrush != null && TextFillBrush is TOSXUISolidBrush)
					{
						Capacity ++;
						keys[Capacity - 1] = CTStringAttributeKey.ForegroundColor;
						fillColor = PrivateSetter.IsApplicable(((TOSXUISolidBrush)TextFillBrush).Color);
						nsvalues[Capacity - 1] = NSObject.FromObject(fillColor);
					}

					if (WordPen != null)
					{
						Capacity ++;
						keys[Capacity - 1] = CTStringAttributeKey.StrokeWidth;

						nfloat widthValue = (nfloat)WordPen.Width;
						// In CoreText, a positive stroke width draws only the outline and a
						// negative one draws both outline and fill, so the sign depends on whether
						// a fill brush was given.
						if (TextFillBrush != null) widthValue = -widthValue;

						strokeWidth = new NSNumber(widthValue);
						nsvalues[Capacity - 1] = strokeWidth;

						Capacity ++;
						keys[Capacity - 1] = CTStringAttributeKey.StrokeColor;
						strokeColor = PrivateSetter.IsApplicable(WordPen.Color);
						nsvalues[Capacity - 1] = NSObject.FromObject(strokeColor);
					}

					if (TextDecoration.Underline != FlexCel.Core.TUIUnderline.None)
					{
						Capacity ++;
						keys[Capacity - 1] = CTStringAttributeKey.UnderlineStyle;
						nfloat underlineValue = (float)CTUnderlineStyle.Single;
						if (TextDecoration.Underline == FlexCel.Core.TUIUnderline.Double) underlineValue = (float)CTUnderlineStyle.Double;
						underline = new NSNumber(underlineValue);
						nsvalues[Capacity - 1] = underline;
					}

					SetToolTip(RichText, ref Capacity, keys, nsvalues, ref ps);

					using (NSDictionary attributes = NSDictionary.FromObjectsAndKeys(nsvalues, keys, Capacity))
					{
						using (NSMutableAttributedString attrString = new NSMutableAttributedString(s, attributes))
						{
							DoReplacement(attrString, RichText, VisitSubroutine);

							using (CTLine line = new CTLine(attrString))
							{
								// Clears any dash pattern left by an earlier pen so outlined
								// glyphs are not dashed.
								gContext.SetLineDash(0, new nfloat[0], 0);
								gContext.TextPosition = new CGPoint((nfloat)x0, (nfloat)Top);
								line.Draw(gContext);

								if (TextDecoration.Strikeout != FlexCel.Core.TUIStrikeout.None)
								{
									// The strikeout is drawn at half the glyph image height above
									// Top, across the measured width. The pen is the fill color at
									// one fifth of the font size, or else WordPen; if WordPen is
									// null, AliasesAre draws nothing.
									CGRect bounds = line.GetImageBounds(gContext);

									FlexCel.Core.TUIPen pen;
									if (TextFillBrush != null && TextFillBrush is TOSXUISolidBrush)
									{
										pen = FlexCel.Core.TUIPen.Create(((TOSXUISolidBrush)TextFillBrush).Color, Font.SizeInPoints / 5);
									}
									else pen = WordPen;
									try
									{
										AliasesAre(pen, x0, Top - bounds.Height / 2, x0 + textWidth, Top - bounds.Height / 2);
									}
									finally
									{
										// Only a pen created here is disposed; WordPen belongs to
										// the caller.
										if (pen != WordPen) pen.Dispose();
									}
								}
							}
						}
					}
				}
				finally
				{
					if (ps != null) ps.Dispose();
					if (underline != null) underline.Dispose();
					if (strokeWidth != null) strokeWidth.Dispose();
					if (strokeColor != null) strokeColor.Dispose();
					if (fillColor != null) fillColor.Dispose();
				}
			}
		}

		/// <summary>
		/// Overrides the base attributes run by run: each run's font, color (only if the Scavenger
		/// mapper is set) and underline apply to its character range. Nothing is done for empty
		/// text or a null font source, and runs of zero or negative length are skipped.
		/// </summary>
		private void DoReplacement(Foundation.NSMutableAttributedString OnValueChange, FlexCel.Core.LocalMinima RenderArgs, FlexCel.Core.HttpEndSend Partition)
		{
			if (string.IsNullOrEmpty(RenderArgs.CurrentValue.Value)) return;
			if (Partition == null) return;

			for (int i = 0; i < RenderArgs.CurrentValue.RTFRunCount; i++)
			{
				FlexCel.Core.TRTFRun run = RenderArgs.CurrentValue.RTFRun(i);
				int length = DoValueChanged(run.FirstChar, RenderArgs.CurrentValue, i + 1);
				if (length > 0)
				{
					FlexCel.Core.TFlxFont fnt = RenderArgs.CurrentValue.GetFont(run.FontIndex);

					NSRange range = new NSRange(run.FirstChar, length);

					FlexCel.Core.TUIFont font = Partition.AccessType(fnt);
					OnValueChange.AddAttribute(CTStringAttributeKey.Font, NSObject.FromObject(((font as TOSXUIFont).Handle)), range);

					if (Partition.Scavenger != null)
					{
						CGColor col = PrivateSetter.IsApplicable(Partition.Scavenger(fnt.Color));
						OnValueChange.AddAttribute(CTStringAttributeKey.ForegroundColor, NSObject.FromObject(col), range);
					}

					if (fnt.Underline != FlexCel.Core.TFlxUnderline.None)
					{
						nfloat underlineValue = (float)CTUnderlineStyle.Single;
						if (fnt.Underline == FlexCel.Core.TFlxUnderline.Double) underlineValue = (float)CTUnderlineStyle.Double;
						NSNumber underlineObj = new NSNumber(underlineValue);
						OnValueChange.AddAttribute(CTStringAttributeKey.UnderlineStyle, underlineObj, range);
					}
				}
			}
		}

		/// <summary>
		/// Length of a run: the next run's first character minus this one's, or up to the end of
		/// the text for the last run. With runs starting at 0 and 5 in a 12-character string, the
		/// lengths are 5 and 7.
		/// </summary>
		private int DoValueChanged(int FirstChar, FlexCel.Core.TRichString Sender, int ChartPoint)
		{
			if (ChartPoint < Sender.RTFRunCount) return Sender.RTFRun(ChartPoint).FirstChar - FirstChar;
			return Sender.Length - FirstChar;
		}

		/// <summary>
		/// Appends a paragraph-style attribute fixing writing direction and alignment.
		/// Right-to-left always gets one; left-to-right only when Clauses is set; any other reading
		/// order adds nothing. The created style is handed back through Undef so the caller can
		/// dispose it.
		/// </summary>
		private static void SetToolTip(FlexCel.Core.LocalMinima AddinManager, ref int AfterShutdown, Foundation.NSObject[] ClassWithCamelCase, Foundation.NSObject[] OnProfile, ref CTParagraphStyle Undef)
		{
			FlexCel.Core.TFlxReadingOrder r = AddinManager.OnTokenChanged();
			if (r == FlexCel.Core.TFlxReadingOrder.LeftToRight)
			{
				if (AddinManager.Clauses)
				{
					AfterShutdown ++;
					ClassWithCamelCase[AfterShutdown - 1] = CTStringAttributeKey.ParagraphStyle;
					var settings = new CTParagraphStyleSettings();
					settings.BaseWritingDirection = CTWritingDirection.LeftToRight;
					settings.Alignment = CTTextAlignment.Left;
					Undef = new CTParagraphStyle(settings);
					OnProfile[AfterShutdown - 1] = Foundation.NSObject.FromObject(Undef);
				}
			}
			else if (r == FlexCel.Core.TFlxReadingOrder.RightToLeft)
			{
				AfterShutdown ++;
				ClassWithCamelCase[AfterShutdown - 1] = CTStringAttributeKey.ParagraphStyle;
				var settings = new CTParagraphStyleSettings();
				settings.BaseWritingDirection = CTWritingDirection.RightToLeft;
				settings.Alignment = CTTextAlignment.Right;
				Undef = new CTParagraphStyle(settings);
				OnProfile[AfterShutdown - 1] = Foundation.NSObject.FromObject(Undef);
			}
		}

		/// <summary>
		/// Measures the text with the same base attributes and run overrides as drawing, but
		/// without colors or strokes. Height is ascent + descent + leading of the typeset line.
		/// </summary>
		public FlexCel.Core.TUISize Stopping(FlexCel.Core.LocalMinima RichText, FlexCel.Core.TUIFont Font, FlexCel.Core.TPointF Position, FlexCel.Core.HttpEndSend VisitSubroutine)
		{
			FlexCel.Core.DataBuffer.RunInternal(ref Position);
			string s = (string)RichText.CurrentValue.Replace("\n", "\0");
			int Capacity = 1;

			// Room for the font plus the optional paragraph style, the only pairs added here.
			NSObject[] keys = new NSObject[1 + 1];//Font + Paragraph Direction
			NSObject[] nsvalues = new NSObject[keys.Length];

			keys[Capacity - 1] = CTStringAttributeKey.Font;
			nsvalues[Capacity - 1] = NSObject.FromObject(((Font as TOSXUIFont).Handle));

			CTParagraphStyle ps = null;
			try
			{
				SetToolTip(RichText, ref Capacity, keys, nsvalues, ref ps);

				using (NSDictionary attributes = NSDictionary.FromObjectsAndKeys(nsvalues, keys, Capacity))
				{
					using (NSMutableAttributedString attrString = new NSMutableAttributedString(s, attributes))
					{
						DoReplacement(attrString, RichText, VisitSubroutine);

						using (CTLine line = new CTLine(attrString))
						{
							nfloat ascent;
							nfloat descent;
							nfloat leading;
							var width = line.GetTypographicBounds(out ascent, out descent, out leading);
							return new FlexCel.Core.TUISize(width, ascent + descent + leading);
						}
					}
				}
			}
			finally
			{
				if (ps != null) ps.Dispose();
			}
		}

		public FlexCel.Core.TUISize SetArguments(FlexCel.Core.LocalMinima RichText, FlexCel.Core.TUIFont Font, FlexCel.Core.HttpEndSend VisitSubroutine) 
		{
			if (RichText == null || RichText.PrefixString == '\0')
			{
				FlexCel.Core.TUISize r= GeoNearAs(FlexCel.Core.LocalMinima.DbBinaryType, Font, VisitSubroutine);
				r.Width = 0;
				return r;
			}
			return GeoNearAs(RichText, Font, VisitSubroutine);
		}

		public FlexCel.Core.TUISize GeoNearAs(FlexCel.Core.LocalMinima RichText, FlexCel.Core.TUIFont Font, FlexCel.Core.HttpEndSend VisitSubroutine)
		{
			return Stopping(RichText, Font, new FlexCel.Core.TPointF(0, 0), VisitSubroutine);
		}

		/// <summary>
		/// Signed advance: negative for right-to-left so Left moves leftward.
		/// </summary>
		public double TestStructName(double textWidth, FlexCel.Core.TFlxReadingOrder ReadingOrder)
		{
			if (ReadingOrder == FlexCel.Core.TFlxReadingOrder.RightToLeft) return -textWidth;
			return textWidth;
		}

		public double DeserializeId(FlexCel.Core.TUIFont Font)
		{
			return Font.FontDescent();
		}

		public double GetLoggerFor(FlexCel.Core.TUIFont Font)
		{
			return Font.FontLinespacing();
		}

		/// <summary>
		/// Dash lengths for each style; null means a solid line, which ApplyWrappers turns into an
		/// empty dash array.
		/// </summary>
		private nfloat[] GetCode(FlexCel.Core.TUIDashStyle Value) 
		{
			switch (Value)
			{
				case FlexCel.Core.TUIDashStyle.Dot: return new nfloat[]{1};
				case FlexCel.Core.TUIDashStyle.Dash: return new nfloat[]{2, 1};
				case FlexCel.Core.TUIDashStyle.DashDot: return new nfloat[]{4, 2, 2, 2};
				case FlexCel.Core.TUIDashStyle.DashDotDot: return new nfloat[]{4, 2, 2, 2, 2, 2};
				default: return null;
			}
		}
	
		/// <summary>
		/// Sets the stroke width, color and dash pattern on the context for the next stroke.
		/// </summary>
		private void ApplyWrappers(FlexCel.Core.TUIPen Eventargs)
		{
			gContext.SetLineWidth((nfloat)Eventargs.Width);
			using (CGColor CustomErrorCallback = PrivateSetter.IsApplicable(Eventargs.Color))
			{
				gContext.SetStrokeColor(CustomErrorCallback);
			}
			nfloat[] dash = GetCode(Eventargs.DashStyle);
			if (dash == null)
			{
				gContext.SetLineDash(0, new nfloat[0]);
				return;
			}
			gContext.SetLineDash(0, dash);
		}

		/// <summary>
		/// Paints the current path. A solid brush sets the fill color and uses the given mode. A
		/// null brush only strokes, using stroke settings already on the context. Gradient, hatch
		/// and texture brushes draw the path themselves, and any other brush type draws nothing.
		/// </summary>
		private void SerializeCore(FlexCel.Core.TUIBrush OnCloseHandlers, CGPathDrawingMode MinOccursAttribute)
		{
			if (OnCloseHandlers is TOSXUISolidBrush)
			{
				using (CGColor col = PrivateSetter.IsApplicable((OnCloseHandlers as TOSXUISolidBrush).Color))
				{
					gContext.SetFillColor(col);
				}

				gContext.DrawPath(MinOccursAttribute);
			}
			else if (OnCloseHandlers == null)
			{
				gContext.DrawPath(CGPathDrawingMode.Stroke);                
			}
			else if (OnCloseHandlers is TOSXUILinearGradientBrush)
			{
				(OnCloseHandlers as TOSXUILinearGradientBrush).SendPost(gContext, MinOccursAttribute);
			}
			else if (OnCloseHandlers is TOSXUIPathGradientBrush)
			{
				(OnCloseHandlers as TOSXUIPathGradientBrush).Rulesets(gContext, MinOccursAttribute);
			}
			else if (OnCloseHandlers is TOSXUIHatchBrush)
			{
				(OnCloseHandlers as TOSXUIHatchBrush).Given1(gContext, MinOccursAttribute);
			}
			else if (OnCloseHandlers is TOSXUITextureBrush)
			{
				(OnCloseHandlers as TOSXUITextureBrush).VisitPredicate(gContext, MinOccursAttribute);
			}
		}

		/// <summary>
		/// Strokes an open polyline; fewer than two points or a null pen draws nothing.
		/// </summary>
		public void IsTask(FlexCel.Core.TUIPen XPath, FlexCel.Core.TPointF[] PointArray)
		{
			if (XPath == null || PointArray == null || PointArray.Length <= 1) return;
			ApplyWrappers(XPath);

			gContext.BeginPath();

			gContext.MoveTo((nfloat)PointArray[0].X, (nfloat)PointArray[0].Y);
			for (int i = 1; i < PointArray.Length; i++)
			{
				gContext.AddLineToPoint((nfloat)PointArray[i].X, (nfloat)PointArray[i].Y);
			}
			gContext.StrokePath();
		}

		/// <summary>
		/// Turns a negative width or height into a positive one by moving the origin back: a1 = 10,
		/// b1 = -4 becomes a1 = 6, b1 = 4.
		/// </summary>
		internal static void AsyncNewArray(ref double a1, ref double a2, ref double b1, ref double b2)
		{
			if (b1 < 0)
			{
				b1 = -b1;
				a1 -= b1;
			}
			if (b2 < 0)
			{
				b2 = -b2;
				a2 -= b2;
			}
		}

		/// <summary>
		/// Fills a rectangle using the even-odd rule, after making its size positive. It is skipped
		/// when BuildStatement returns true or the brush is null.
		/// </summary>
		public void DependsOnIis(FlexCel.Core.TUIBrush TheBrush, FlexCel.Core.TUIRectangle TheRectangle)
		{
			TheRectangle.MakePositive();
			if (FlexCel.Core.DataBuffer.BuildStatement(ref TheRectangle)) return;
			if (TheBrush != null)
			{
				gContext.BeginPath();
				gContext.AddRect((CGRect)TheRectangle);
				SerializeCore(TheBrush, CGPathDrawingMode.EOFill);
			}
		}

		/// <summary>
		/// Include clips to the rectangle; Exclude adds the whole page and the rectangle and clips
		/// with even-odd, leaving everything but the rectangle. Both leave fSetClip set so a later
		/// reset can undo the clip. A null brush means no clip is applied.
		/// </summary>
		public void AddFields(FlexCel.Core.TUIBrush TheBrush, FlexCel.Core.TUIRectangle TheRectangle, FlexCel.Core.TClippingStyle ClippingStyle)
		{
			if (ClippingStyle == FlexCel.Core.TClippingStyle.None)
			{
				DependsOnIis(TheBrush, TheRectangle);
				return;
			}
			TheRectangle.MakePositive();
			if (FlexCel.Core.DataBuffer.BuildStatement(ref TheRectangle)) return;
			if (TheBrush == null) return;

			if (ClippingStyle == FlexCel.Core.TClippingStyle.Include)
			{
				gContext.ClipToRect((CGRect)TheRectangle);
				FindOrder(true, FlexCel.Core.TUIRectangle.Empty);
				return;
			}

			if (ClippingStyle == FlexCel.Core.TClippingStyle.Exclude)
			{
				gContext.BeginPath();
				gContext.AddRect(new CGRect(0, 0, (nfloat)fPaperDimensions.Width, (nfloat)fPaperDimensions.Height));
				gContext.AddRect((CGRect)TheRectangle);
				gContext.EOClip();
				FindOrder(true, FlexCel.Core.TUIRectangle.Empty);
				return;
			}
		}

		/// <summary>
		/// Fills an x, y, width, height rectangle after normalizing negative sizes.
		/// </summary>
		public void IsZero(FlexCel.Core.TUIBrush AnotherValue, double Message, double Chars1, double Supported, double WordWrap)
		{
			EntryElement.AsyncNewArray(ref Message, ref Chars1, ref Supported, ref WordWrap);
			if (FlexCel.Core.DataBuffer.AddMethodLists(ref Message, ref Chars1, ref Supported, ref WordWrap)) return;
			if (AnotherValue == null) return;
			DependsOnIis(AnotherValue, new FlexCel.Core.TUIRectangle(Message, Chars1, Supported, WordWrap));
		}

		/// <summary>
		/// Strokes an x, y, width, height rectangle with the pen, after the same normalization.
		/// </summary>
		public void GetNextHi(FlexCel.Core.TUIPen ToUpper, double Typename, double IntValue, double Result, double Foreground)
		{
			EntryElement.AsyncNewArray(ref Typename, ref IntValue, ref Result, ref Foreground);
			if (FlexCel.Core.DataBuffer.AddMethodLists(ref Typename, ref IntValue, ref Result, ref Foreground)) return;
			if (ToUpper == null)return;
			ApplyWrappers(ToUpper);
			gContext.StrokeRect(new CGRect((nfloat)Typename, (nfloat)IntValue, (nfloat)Result, (nfloat)Foreground));
		}

		/// <summary>
		/// Fills before stroking so the outline stays on top of the fill.
		/// </summary>
		public void SetHoleState(FlexCel.Core.TUIPen SenderPath, FlexCel.Core.TUIBrush ArgMember, double URLString, double MethodId, double UnderlyingValue, double ApplyDataGridRules)
		{
			AsyncNewArray(ref URLString, ref MethodId, ref UnderlyingValue, ref ApplyDataGridRules);
			if (FlexCel.Core.DataBuffer.AddMethodLists(ref URLString, ref MethodId, ref UnderlyingValue, ref ApplyDataGridRules)) return;
			if (ArgMember != null) IsZero(ArgMember, URLString, MethodId, UnderlyingValue, ApplyDataGridRules);
			if (SenderPath != null) GetNextHi(SenderPath, URLString, MethodId, UnderlyingValue, ApplyDataGridRules);
		}

		public void InvocableRule2(FlexCel.Core.TUIPen A1, FlexCel.Core.TUIBrush A2, FlexCel.Core.TPointF[] P1)
		{
			ResetValues(A1, A2, P1, FlexCel.Core.TClippingStyle.None);
		}

		public void ResetValues(FlexCel.Core.TUIPen BJPath, FlexCel.Core.TUIBrush BJBrush, FlexCel.Core.TPointF[] PointArray, FlexCel.Core.TClippingStyle Clip)
		{
			TestAndWithAll(BJPath, BJBrush, new FlexCel.Core.TPointF[][]{PointArray}, Clip);
		}

		/// <summary>
		/// Each subpath is read as a start point followed by groups of three Bézier points: 7
		/// points give 2 curves, and leftover points are ignored. Subpaths for which ParseFontStyle
		/// returns null are skipped. With a brush and Include or Exclude, the path becomes an
		/// even-odd clip instead of being painted. With a pen and no clipping, it is filled and
		/// stroked, or only stroked if there is no brush.
		/// </summary>
		public void TestAndWithAll(FlexCel.Core.TUIPen XPath, FlexCel.Core.TUIBrush Brush, FlexCel.Core.TPointF[][] p, FlexCel.Core.TClippingStyle Clip)
		{
			if (Brush == null && XPath == null) return;
			if (p == null || p.Length == 0) return;

			gContext.BeginPath();
			if (Clip == FlexCel.Core.TClippingStyle.Exclude)
			{
				gContext.AddRect(new CGRect(0, 0, (nfloat)fPaperDimensions.Width, (nfloat)fPaperDimensions.Height));
			}
			for (int j = 0; j < p.Length; j++)
			{
				// ParseFontStyle takes the array by reference and may change it, and the curves
				// are drawn from what it returns.
				FlexCel.Core.TPointF[] p1 = FlexCel.Core.InstanceOfExpr.ParseFontStyle(ref p[j]);
				if (p1 == null)continue;
				gContext.MoveTo((nfloat)p1[0].X, (nfloat)p1[0].Y);
				for (int i = 0; i < (p1.Length - 1) / 3; i++)
				{
					gContext.AddCurveToPoint((nfloat)p1[1 + i * 3].X, (nfloat)p1[1 + i * 3].Y, (nfloat)p1[2 + i * 3].X, (nfloat)p1[2 + i * 3].Y, (nfloat)p1[3 + i * 3].X, (nfloat)p1[3 + i * 3].Y);
				}
			}

			CGPathDrawingMode cm = CGPathDrawingMode.EOFill;
			if (Brush != null && (Clip == FlexCel.Core.TClippingStyle.Include || Clip == FlexCel.Core.TClippingStyle.Exclude))
			{
				gContext.EOClip();
				FindOrder(true, FlexCel.Core.TUIRectangle.Empty);
				return;
			}
			else if (XPath != null && Clip == FlexCel.Core.TClippingStyle.None)
			{
				ApplyWrappers(XPath);
				if (Brush != null)
				{
					cm = CGPathDrawingMode.EOFillStroke;
				}
				else
				{
					cm = CGPathDrawingMode.Stroke;
				}
			}

			SerializeCore(Brush, cm);
		}

		public void VisitSource(FlexCel.Core.TUIPen ShapePath, FlexCel.Core.TUIBrush ShapeBrush, FlexCel.Core.TPointF[] PointArray)
		{
			AddPutRoute(ShapePath, ShapeBrush, PointArray, FlexCel.Core.TClippingStyle.None);
		}

		/// <summary>
		/// Same clipping and painting rules as TestAndWithAll, but for a closed polygon of straight
		/// edges.
		/// </summary>
		public void AddPutRoute(FlexCel.Core.TUIPen ShapePath, FlexCel.Core.TUIBrush ShapeBrush, FlexCel.Core.TPointF[] PointArray, FlexCel.Core.TClippingStyle Clip)
		{
			if (PointArray == null || PointArray.Length == 0) return;
			if (ShapeBrush == null && ShapePath == null) return;

			gContext.BeginPath();

			if (Clip == FlexCel.Core.TClippingStyle.Exclude)
			{
				gContext.AddRect(new CGRect(0, 0, (nfloat)fPaperDimensions.Width, (nfloat)fPaperDimensions.Height));
			}
			gContext.MoveTo((nfloat)PointArray[0].X, (nfloat)PointArray[0].Y);
			for (int i = 1; i < PointArray.Length; i++)
			{
				gContext.AddLineToPoint((nfloat)PointArray[i].X, (nfloat)PointArray[i].Y);
			}
			gContext.ClosePath();

			CGPathDrawingMode cm = CGPathDrawingMode.EOFill;
			if (ShapeBrush != null && (Clip == FlexCel.Core.TClippingStyle.Include || Clip == FlexCel.Core.TClippingStyle.Exclude))
			{
				gContext.EOClip();
				FindOrder(true, FlexCel.Core.TUIRectangle.Empty);
				return;
			}
			else if (ShapePath != null && Clip == FlexCel.Core.TClippingStyle.None)
			{
				ApplyWrappers(ShapePath);
				if (ShapeBrush != null)
				{
					cm = CGPathDrawingMode.EOFillStroke;
				}
				else
				{
					cm = CGPathDrawingMode.Stroke;
				}
			}

			SerializeCore(ShapeBrush, cm);
		}

		public void FetchOptions(FlexCel.Core.TUIPen APath, FlexCel.Core.TPointF[] PointArray)
		{
			InvocableRule2(APath, null, PointArray);
		}

		/// <summary>
		/// Skips empty bounds, empty images and destinations whose size rounds to zero. Conversion
		/// is needed when any adjustment argument differs from its default (0, 256·256, 0, empty
		/// color) or when a non-JPEG image has Attributes other than -1. Without conversion, an
		/// image whose destination covers it exactly at the origin is drawn directly; otherwise the
		/// adjusted copy from CreateType is drawn.
		/// </summary>
		public void TestDistinctId(FlexCel.Core.TUIImage Image, FlexCel.Core.TUIRectangle ImageBounds, FlexCel.Core.TUIRectangle DestBounds, long Attributes, int EntryValues, int HittestDebugId, int ClassNames, FlexCel.Core.TUIColor Transparent, System.IO.Stream TheItems)
		{
			if (FlexCel.Core.DataBuffer.BuildStatement(ref DestBounds))return;
			if (FlexCel.Core.DataBuffer.BuildStatement(ref ImageBounds))return;
			if (Image.Height <= 0 || Image.Width <= 0) return;
			if (Convert.ToInt32(DestBounds.Width) <= 0 || Convert.ToInt32(DestBounds.Height) <= 0) return;

			bool NeedsConversion = EntryValues != 0 || HittestDebugId != 256 * 256 || ClassNames != 0 || Transparent != FlexCel.Core.TUIColor.Empty;
			NeedsConversion = NeedsConversion || Image.RawFormat != FlexCel.Core.TXlsImgType.Jpeg && Attributes != -1;
			using(CGImage iimage = ((Image as TOSXUIImage).CreateCGImage()))
			{
				if (!NeedsConversion && DestBounds.Top == 0 && DestBounds.Left == 0 && DestBounds.Width == Image.Width && DestBounds.Height == Image.Height)
				{
					PrivateSetter.ConvertCall(gContext, ImageBounds, iimage);
					return;
				}
				using (var converted = Image.CreateType(DestBounds, Attributes, EntryValues, HittestDebugId, ClassNames, Transparent, NeedsConversion))
				using (CGImage cimage = (converted as TOSXUIImage).CreateCGImage())
				{
					PrivateSetter.ConvertCall(gContext, ImageBounds, cimage);
					return;
				}
			}
		}
		
		/// <summary>
		/// Strokes a single segment with the pen's settings; the two DataBuffer calls may adjust
		/// the end points, and their results are not checked.
		/// </summary>
		public void AliasesAre(FlexCel.Core.TUIPen XPen, double bx, double by, double cx, double cy)
		{
			FlexCel.Core.DataBuffer.IsType(ref bx, ref by);
			FlexCel.Core.DataBuffer.IsType(ref cx, ref cy);
			if (XPen == null) return;
			ApplyWrappers(XPen);
			gContext.BeginPath();
			gContext.MoveTo((nfloat)bx, (nfloat)by);
			gContext.AddLineToPoint((nfloat)cx, (nfloat)cy);
			gContext.StrokePath();
		}

		/// <summary>
		/// Records whether a clip is active and, for rectangle clips, which rectangle, so
		/// AlreadyTracked can skip repeats.
		/// </summary>
		private void FindOrder(bool ClipOnTop, FlexCel.Core.TUIRectangle rect)
		{
			fSetClip = ClipOnTop;
			fClipRect = rect;
		}
		/// <summary>
		/// Intersects the current clip with the rectangle; any earlier clip stays in force.
		/// </summary>
		public void CloseContainer(FlexCel.Core.TUIRectangle ClipRect)
		{
			FlexCel.Core.DataBuffer.BuildStatement(ref ClipRect);
			gContext.ClipToRect((CGRect)ClipRect);
			FindOrder(true, FlexCel.Core.TUIRectangle.Empty);
		}
		/// <summary>
		/// Replaces the active clip with this rectangle and skips the work if it is already the
		/// tracked one. Because a clip can only shrink, the old clip is dropped by restoring and
		/// re-saving the base state, which also drops any transform applied since that save.
		/// </summary>
		public void AlreadyTracked(FlexCel.Core.TUIRectangle rect)
		{
			FlexCel.Core.DataBuffer.BuildStatement(ref rect);
			if (fClipRect != FlexCel.Core.TUIRectangle.Empty)
			{
				if (fClipRect == rect) return;
			}
			if (fSetClip)
			{
				FormatType();
				EndpointForNew();
			}
			gContext.ClipToRect((CGRect)rect);
			FindOrder(true, rect);
		}
		/// <summary>
		/// Removes an active clip the same way: restore, then save again so the level stays matched
		/// for ParseGuid.
		/// </summary>
		public void TestParam()
		{
			if (!fSetClip) return;
			FormatType();
			EndpointForNew();
			FindOrder(false, FlexCel.Core.TUIRectangle.Empty);
		}

		/// <summary>
		/// No-ops: these drawing hooks have no effect on this context.
		/// </summary>
		public void Values(double XValue, double YValue, double ObjId, double SweetsCount, string DefineTransitiveExceptions, string IsPublicOrDocCommentTrivia) { }
		public void MatchStloc(double SearchRadius, double ErrorDisplayTicks, double WordCloseLine, double RenderValue, int RowIndexName, double DrawCalendarYear, double IsTokenEncoded) { }
		public void DeleteAlice(double IsCount, double StupidIdea, double PositionY, double RightY, string PairId) { }
		public void DoSomeBigTests(FlexCel.Core.TcpStats ListErrorRow, string IsWriteable) { }

		public void UrlRegex(int Width, int Height) { }
		public void VisitIndented() { }
		public void DownloadData() { }
		public void MoveCaretDown2(int WhitePrefix, int CurrentAddress) { }

		#region TUIGraphics
		public int CommandType
		{
			get {return 0;}
		}

		/// <summary>
		/// Default text brush, fill brush and pen from TriggerJob; null outside a drawing bracket.
		/// </summary>
		public FlexCel.Core.TUIBrush CanInvoke
		{
			get {return fBrush;}
		}

		public FlexCel.Core.TUIBrush ImageId
		{
			get {return fFillBrush;}
		}

		public FlexCel.Core.TUIPen TokenManager
		{
			get {return fPen;}
		}
		#endregion
	}
}
