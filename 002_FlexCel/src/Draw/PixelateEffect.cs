/*
 * Draws text, rectangles, polygons, Bézier shapes, lines and images onto a System.Drawing Graphics
 * passed to the constructor, as the GDI+ implementation of ScaleFactor's abstract drawing
 * operations. GetConverter and FormatDocument bracket use through a reference count: the first
 * GetConverter creates the shared brushes, pen and string formats, and the matching last
 * FormatDocument disposes them, so text drawing needs an open bracket. Failure and EndExecute
 * (also reached through SwitchMode6 and GetForeground) save and restore Graphics states on a stack
 * and must be paired. Rotation, scaling and clip changes alter the Graphics directly and last
 * until a saved state is restored. Most drawing calls first pass their coordinates through
 * ByteEnum helpers and draw nothing when those return true.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.IO;

namespace FlexCel.Draw
{
	sealed class PixelateEffect: ScaleFactor
	{
		/// <summary>
		/// Target of every drawing, transform and clip call in this class; it is never disposed
		/// here.
		/// </summary>
		private Graphics FgdipGraphics;
		private StringFormat FStringFormat;
		private StringFormat FStringFormatRTL;
		/// <summary>
		/// Saved Graphics states in LIFO order: Failure pushes and EndExecute pops, so an
		/// EndExecute without a prior Failure makes Stack.Pop throw InvalidOperationException.
		/// </summary>
		private Stack<GraphicsState> MemMap;
		private TUIBrush FForeBrush;
		private TUIBrush FFillBrush;
		private TUIPen FBlackPen;
		/// <summary>
		/// Number of GetConverter calls not yet matched by FormatDocument; the brushes, pen and
		/// string formats exist only while it is above zero.
		/// </summary>
		private int FInUse;

		internal PixelateEffect(Graphics gdipGraphics)
		{
			FgdipGraphics = gdipGraphics;
			MemMap = new Stack<GraphicsState>();
		}

		/// <summary>
		/// Returns one of the two cached formats rather than a new one, so callers must not dispose
		/// it; outside a GetConverter/FormatDocument bracket the result is null.
		/// </summary>
		private StringFormat CreateStringFormat(TFlxReadingOrder aReadingOrder)
		{
			switch (aReadingOrder)
			{
				case TFlxReadingOrder.Context: return FStringFormat;
				case TFlxReadingOrder.LeftToRight: return FStringFormat;
				case TFlxReadingOrder.RightToLeft: return FStringFormatRTL;
				default: return FStringFormat; //never reachs here;
			}
		}

		public override void GetConverter() 
		{
			// Post-increment: only the call that raises the count from 0 to 1 builds the
			// resources; nested calls just count.
			if (FInUse++ > 0) return;
			
			FForeBrush = TUISolidBrush.Create(Colors.Black);
			FFillBrush = TUISolidBrush.Create(Colors.White);
			FBlackPen = TUIPen.Create(Colors.Black);

			// The typographic template is disposed when the using block ends; only its clones are
			// kept.
			using (StringFormat Typographic = StringFormat.GenericTypographic)
			{
				FStringFormat = (StringFormat)Typographic.Clone();
				try
				{
					FStringFormat.Alignment = StringAlignment.Near;
					FStringFormat.Trimming = StringTrimming.None;
					// Trailing spaces count toward measured widths, and NoClip lets glyphs extend
					// beyond the layout area instead of being cut off.
					FStringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
					FStringFormat.FormatFlags &= ~StringFormatFlags.LineLimit;
					// Far line alignment anchors the line at its bottom, so the Y given to text
					// calls is the bottom of the text rather than its top.
					FStringFormat.LineAlignment = StringAlignment.Far;
				}
				catch
				{
					// The half-configured format is disposed and set to null so FormatDocument
					// does not dispose it a second time; the exception is then rethrown.
					FStringFormat.Dispose();
					FStringFormat = null;
					throw;
				}

				// Cloned from the finished left-to-right format, so the two differ only in the
				// direction flag.
				FStringFormatRTL = (StringFormat)FStringFormat.Clone();

				try
				{
					FStringFormatRTL.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
				}
				catch
				{
					FStringFormatRTL.Dispose();
					FStringFormatRTL = null;
					throw;
				}
			}
		}

		public override  void FormatDocument() 
		{
			// Pre-decrement: resources are released only when the count falls to zero or below;
			// each field is set to null after disposal.
			if (--FInUse > 0) return;
			if (FForeBrush != null) FForeBrush.Dispose();
			FForeBrush = null;
			if (FFillBrush != null) FFillBrush.Dispose();
			FFillBrush = null;
			if (FBlackPen != null) FBlackPen.Dispose();
			FBlackPen = null;
			if (FStringFormat != null) FStringFormat.Dispose();
			FStringFormat = null;
			if (FStringFormatRTL != null) FStringFormatRTL.Dispose();
			FStringFormatRTL = null;
		}

		public override TUIRectangle CausesDirty
		{
			get
			{
				// ClipBounds is measured in the current world coordinates, so it changes with any
				// rotation or scale applied.
				return (TUIRectangle) FgdipGraphics.ClipBounds;
			}
		}

		public override void CacheInMemory(double X, double Y, double Angle)
		{
			if (ByteEnum.NodesInserted(X, Y)) return;
			using(Matrix Transform = FgdipGraphics.Transform)
			{
				// Prepending applies the rotation in current world coordinates around (X, Y); GDI+
				// turns clockwise for positive angles with y pointing down, so negating makes a
				// positive Angle turn counterclockwise on screen.
				Transform.RotateAt((float)-Angle, new PointF((float)X, (float)Y), MatrixOrder.Prepend);
				// The Transform getter returns a copy; the change takes effect only once it is
				// assigned back, and the copy is disposed by the using block.
				FgdipGraphics.Transform = Transform;
			}
		}

		/// <summary>
		/// Maps a point through the current transform by hand; Elements are [m11, m12, m21, m22,
		/// dx, dy], so {2,0,0,2,10,5} maps (3,4) to (2·3+10, 2·4+5) = (16,13).
		/// </summary>
		public override TPointF PartialCycle(TPointF P)
		{
			// The point is first adjusted by ByteEnum.AddObject; the matrix is applied to the
			// adjusted value.
			ByteEnum.AddObject(ref P);
			using (Matrix Transform = FgdipGraphics.Transform)
			{
				float[] Elements = Transform.Elements;
				return new TPointF(Elements[0] * P.X + Elements[2] * P.Y + Elements[4],
					Elements[1] * P.X + Elements[3] * P.Y + Elements[5]);
			}
		}

		/// <summary>
		/// Applies the same affine formula as PartialCycle, but with caller-supplied elements such
		/// as those returned by Successful.
		/// </summary>
		public override TPointF HasEvents(TPointF P, double[] Elements)
		{
			return new TPointF(Elements[0] * P.X + Elements[2] * P.Y + Elements[4],
				Elements[1] * P.X + Elements[3] * P.Y + Elements[5]);
		}

		public override double[] Successful()
		{
			using (Matrix Transform = FgdipGraphics.Transform)
			{
				// The matrix elements are passed to DynamicErasure.MultiModules to produce the
				// double[] form that HasEvents accepts.
				return DynamicErasure.MultiModules(Transform.Elements);
			}
		}

		public override void ParseDateTime(double X, double Y)
		{
			using (Matrix Transform = FgdipGraphics.Transform)
			{
				// Prepending scales in current coordinates: X = 2 doubles every later horizontal
				// length drawn.
				Transform.Scale((float)X, (float)Y, MatrixOrder.Prepend);
				FgdipGraphics.Transform = Transform;
			}
		}

		public override void SwitchMode6()
		{
			Failure();
		}

		public override void GetForeground()
		{
			EndExecute();
		}

		public override void Failure()
		{
			// Save captures the transform, clip and other Graphics settings, so clip changes made
			// by the fill methods can be undone with EndExecute.
			MemMap.Push(FgdipGraphics.Save());
		}

		public override void EndExecute()
		{
			FgdipGraphics.Restore(MemMap.Pop());
		}

		public override void ReadCss(Core.CV_PMFR32_NVMA SRichString, TUIFont Font, TUITextDecoration TextDecoration, TUIBrush Brush, ref double X, double Y, bool RightToLeft, double NoClipWidth, CompiledMethod Cmd)
		{
			if (ByteEnum.NodesInserted(X, Y)) return;
			// Newlines become '\0' so GDI+ does not break the string into several lines.
			string Text = SRichString.Attempt2.Value.Replace('\n', '\0');
			TFlxReadingOrder ReadingOrder = SRichString.WriteAclRoles();
			// GetCutX may move X through its ref parameter, and that shifted X is returned to the
			// caller.
			double CutX = GetCutX(Text, Font, ref X, Y, RightToLeft, NoClipWidth, ReadingOrder, Cmd);

			FinalText(Font, TextDecoration, Brush, Y, Text, ReadingOrder, CutX);
		}

		private Font ApplyDecoration(Font AFont, TUITextDecoration TextDecoration)
		{
			// Returning the same instance lets FinalText skip disposing it by using a reference
			// comparison.
			if (TextDecoration.IsEmpty) return AFont; //Fast path;
			return new Font(AFont, AFont.Style | DecorationToStyle(TextDecoration));
		}

		private FontStyle DecorationToStyle(TUITextDecoration TextDecoration)
		{
			FontStyle Result = FontStyle.Regular;
			if (TextDecoration.Underline != TUnderlineType.None) Result |= FontStyle.Underline;
			if (TextDecoration.Strikeout != TStrikeOutType.None) Result |= FontStyle.Strikeout;
			return Result;
		}

		/// <summary>
		/// When RightToLeft is set, measures the whole text and moves X past it: left for
		/// right-to-left reading order, right otherwise. The return value is the draw origin, taken
		/// from X before the move. Example: X=100, width 30, NoClipWidth 50, reading order
		/// right-to-left gives X=70 and a return of 150.
		/// </summary>
		private double GetCutX(string Text, TUIFont Font, ref double X, double Y, bool RightToLeft, double NoClipWidth, TFlxReadingOrder ReadingOrder, CompiledMethod Cmd)
		{
			double CutX = X;
			if (RightToLeft)
			{
				// The measurement uses a new rich string built from the processed text, with the
				// same reading order.
				CV_PMFR32_NVMA TextCriteria = new CV_PMFR32_NVMA((TRichString)Text, ReadingOrder);
				double CompleteWidth = TryFindColumn(TextCriteria, Font, new TPointF(X, Y), Cmd).Width;
				if (ReadingOrder == TFlxReadingOrder.RightToLeft) X -= CompleteWidth; else X += CompleteWidth;
			}

			// With DirectionRightToLeft, near alignment anchors the text at its right end, so the
			// origin is moved to the right edge of the NoClipWidth span.
			if (ReadingOrder == TFlxReadingOrder.RightToLeft)
				return CutX + NoClipWidth;
			else 
				return CutX;
		}

		public override double AtomHat1(double CutX, TFlxReadingOrder ReadingOrder)
		{
			// Mirrors an offset for right-to-left reading: 12 becomes -12, while other orders
			// return it unchanged.
			return ReadingOrder == TFlxReadingOrder.RightToLeft? -CutX : CutX;
		}

		public override void OperatorNN(CV_PMFR32_NVMA SRichString, TUIFont Font, TUITextDecoration TextDecoration, TUIPen Pen, TUIBrush Brush, ref double X, double Y, bool RightToLeft, double NoClipWidth, CompiledMethod Cmd)
		{
			if (ByteEnum.NodesInserted(X, Y)) return;
			string Text = SRichString.Attempt2.Value.Replace('\n', '\0');
			TFlxReadingOrder ReadingOrder = SRichString.WriteAclRoles();
			double CutX = GetCutX(Text, Font, ref X, Y, RightToLeft, NoClipWidth, ReadingOrder, Cmd);

			// The fill is drawn before the outline so the outline stays visible on top.
			if (Brush != null) FinalText(Font, TextDecoration, Brush, Y, Text, ReadingOrder, CutX);
			if (Pen != null) OutlineText(Font, TextDecoration, Pen, Y, Text, ReadingOrder, CutX);
		}

		private void OutlineText(TUIFont Font, TUITextDecoration TextDecoration, TUIPen Pen, double Y, string Text, TFlxReadingOrder ReadingOrder, double CutX)
		{
			using (GraphicsPath TextPath = new GraphicsPath())
			{
				// The path takes the font family and the font style combined with the underline
				// and strikeout bits, because a path has no Font object to carry decorations.
				TextPath.AddString(Text,
					((TGdipUIFont)Font).FontFamily,
					(int)Font.Style | (int)DecorationToStyle(TextDecoration),
					(float)Font.SizeInPoints,
					new PointF((float)CutX, (float)Y), CreateStringFormat(ReadingOrder));

				FgdipGraphics.DrawPath(((TGdipUIPen)Pen).Handle, TextPath);
			}
		}

		private void FinalText(TUIFont Font, TUITextDecoration TextDecoration, TUIBrush Brush, double Y, string Text, TFlxReadingOrder ReadingOrder, double X)
		{
			Font AlteredFont = null;
			Font OriginalFont = ((TGdipUIFont)Font).Handle;
			try
			{
				AlteredFont = ApplyDecoration(OriginalFont, TextDecoration);
				FgdipGraphics.DrawString(Text,
					AlteredFont,
					((IGdipUIBrush)Brush).Handle,
					(float)X, (float)Y, CreateStringFormat(ReadingOrder));
			}
			finally
			{
				// Only a font created by ApplyDecoration is disposed; the caller's font is left
				// alone.
				if (AlteredFont != null && !ReferenceEquals(AlteredFont, OriginalFont)) AlteredFont.Dispose();
			}
		}

		public override TUISize TryFindColumn(CV_PMFR32_NVMA SRichString, TUIFont Font, TPointF Origin, CompiledMethod Cmd)
		{
			// The origin is adjusted by ByteEnum.AddObject before measuring, and the processed
			// text is measured with the format for its reading order.
			ByteEnum.AddObject(ref Origin);
			string Text = SRichString.Attempt2.Value.Replace('\n', '\0');
			return (TUISize) FgdipGraphics.MeasureString(Text, ((TGdipUIFont)Font).Handle, 
				new PointF((float)Origin.X, (float)Origin.Y), 
				CreateStringFormat(SRichString.WriteAclRoles()));
		}

		public override TUISize RotateImageCCW(CV_PMFR32_NVMA SRichText, TUIFont Font, CompiledMethod Cmd)
		{
			// For empty text the StopOnEof value is measured instead and only its height is kept;
			// the width is forced to 0.
			if (string.IsNullOrEmpty((string)SRichText.Attempt2))
			{
				TUISize LeftAndRight = GetNextFolding(CV_PMFR32_NVMA.StopOnEof, Font, Cmd);
				LeftAndRight.Width = 0;
				return LeftAndRight;
			}
			else
			{
				return GetNextFolding(SRichText, Font, Cmd);
			}
		}

		public override TUISize GetNextFolding(CV_PMFR32_NVMA SRichString, TUIFont Font, CompiledMethod Cmd)
		{
			string Text = SRichString.Attempt2.Value.Replace('\n', '\0');
			// Measures at origin (0,0), so the size does not depend on where the text would be
			// drawn.
			return (TUISize) FgdipGraphics.MeasureString(Text, ((TGdipUIFont)Font).Handle, 
				new PointF(0,0),
				CreateStringFormat(SRichString.WriteAclRoles()));
		}

		public override double Combinator(TUIFont Font)
		{
			return Font.FontDescent();
		}

		public override double FindHandle(TUIFont Font)
		{
			return Font.FontLinespacing();
		}

		public override void WithHeaders(TUIPen Pen, TPointF[] Points)
		{
			if (Pen == null) return;
			// DrawLines needs at least two points, so shorter arrays draw nothing.
			if (Points == null || Points.Length <= 1) return;
			PointF[] FloatPoints = DynamicErasure.TestAsDateTime(Points);
			if (FloatPoints == null) return;
			FgdipGraphics.DrawLines(((TGdipUIPen)Pen).Handle, FloatPoints);
		}

		/// <summary>
		/// Normalizes negative sizes by moving the origin: X=10, W=-4 becomes X=6, W=4, and the
		/// same applies to Y and H.
		/// </summary>
		internal static void ExtensionTest4(ref double X, ref double Y, ref double W, ref double H)
		{

			if (W < 0)
			{
				W = -W;
				X -= W;
			}
			if (H < 0)
			{
				H = -H;
				Y -= H;
			}
		}

		public override void ReplaceSelect(TUIBrush Brush, TUIRectangle RectF)
		{
			// MakePositive runs first so GetResponse sees a normalized rectangle; a true result
			// skips drawing.
			RectF.MakePositive();
			if (ByteEnum.GetResponse(ref RectF)) return;

			if (Brush == null) return;
			FgdipGraphics.FillRectangle(((IGdipUIBrush)Brush).Handle, (RectangleF) RectF);
		}

		public override void ShouldBeSelect(TUIBrush Brush, TUIRectangle RectF, TClippingStyle ClipStyle)
		{
			RectF.MakePositive();
			if (ByteEnum.GetResponse(ref RectF)) return;
			if (Brush == null) return;

			// Only the None style paints; Include and Exclude only change the Graphics clip, which
			// stays until it is reset or a saved state is restored.
			if (ClipStyle == TClippingStyle.None)
			{
				FgdipGraphics.FillRectangle(((IGdipUIBrush)Brush).Handle, (RectangleF) RectF);
			}
			else
			{
				using (GraphicsPath ClipPath = new GraphicsPath())
				{
					ClipPath.AddRectangle((RectangleF) RectF);

					switch (ClipStyle)
					{
						case TClippingStyle.Exclude:
							// Exclude removes the rectangle from the current clip, while Intersect
							// limits the clip to it.
							FgdipGraphics.SetClip(ClipPath, CombineMode.Exclude);
							break;
						case TClippingStyle.Include:
							FgdipGraphics.SetClip(ClipPath, CombineMode.Intersect);
							break;
					}
				}
			}
		}

		public override void ParameterDesc(TUIBrush Brush, double X, double Y, double W, double H)
		{
			ExtensionTest4(ref X, ref Y, ref W, ref H);
			// SeatRow receives the normalized values and can change them or stop the drawing.
			if (ByteEnum.SeatRow(ref X, ref Y, ref W, ref H)) return;
			if (Brush == null) return;
			FgdipGraphics.FillRectangle(((IGdipUIBrush)Brush).Handle, (float)X, (float)Y, (float)W, (float)H);
		}

		public override void NewString(TUIPen Pen, double X, double Y, double W, double H)
		{
			ExtensionTest4(ref X, ref Y, ref W, ref H);
			if (ByteEnum.SeatRow(ref X, ref Y, ref W, ref H)) return;
			if (Pen == null) return;
			FgdipGraphics.DrawRectangle(((TGdipUIPen)Pen).Handle, (float)X, (float)Y, (float)W, (float)H);
		}

		public override void AddEntry(TUIPen Pen, TUIBrush Brush, double X, double Y, double W, double H)
		{
			ExtensionTest4(ref X, ref Y, ref W, ref H);
			if (ByteEnum.SeatRow(ref X, ref Y, ref W, ref H)) return;

			// The fill comes before the border so the border is not painted over.
			if (Brush != null) FgdipGraphics.FillRectangle(((IGdipUIBrush)Brush).Handle, (float)X, (float)Y, (float)W, (float)H);
			if (Pen != null) FgdipGraphics.DrawRectangle(((TGdipUIPen)Pen).Handle, (float)X, (float)Y, (float)W, (float)H);
		}

		public override void ReadContents(TUIPen Pen, TUIBrush Brush, TPointF[] Points)
		{
			AsFound(Pen, Brush, Points, TClippingStyle.None);
		}

		public override void AsFound(TUIPen Pen, TUIBrush Brush, TPointF[] Points, TClippingStyle ClipStyle)
		{
			// Wraps the single shape as a one-element array of shapes.
			CheckModifier(Pen, Brush, new TPointF[][]{Points}, ClipStyle);
		}

		public override void CheckModifier(TUIPen Pen, TUIBrush Brush, TPointF[][] Points, TClippingStyle ClipStyle)
		{
			if (Points == null || Points.Length < 1) return;
			if (Brush != null)
			{
				using (GraphicsPath AreaPath = new GraphicsPath())
				{
					// Every shape becomes its own closed figure in one path, so with the default
					// alternate fill mode overlapping shapes leave holes.
					for (int i = 0; i < Points.Length; i++)
					{
						PointF[] Curve = GetBeziers(ref Points[i]);
						if ( Curve != null)
						{
							AreaPath.StartFigure();
							AreaPath.AddBeziers(Curve);
							AreaPath.CloseFigure();
						}
					}

					// If no shape gave usable points, the method returns here, so the pen outline
					// is skipped too.
					if (AreaPath.PointCount == 0) return;

					switch(ClipStyle)
					{
						case TClippingStyle.Include:
						{
							FgdipGraphics.SetClip(AreaPath, CombineMode.Intersect);
							break;
						}
						case TClippingStyle.Exclude:
						{
							FgdipGraphics.SetClip(AreaPath, CombineMode.Exclude);
							break;
						}
						default: 
						{
							FgdipGraphics.FillPath(((IGdipUIBrush)Brush).Handle, AreaPath);
							break;
						}
					}
				}
			}
			// Outlines are drawn only for the None style; clip styles never paint.
			if (Pen != null && ClipStyle == TClippingStyle.None)
				for (int i = 0; i < Points.Length; i++)
				{
					PointF[] Curve = GetBeziers(ref Points[i]);
					if (Curve != null)
						FgdipGraphics.DrawBeziers(((TGdipUIPen)Pen).Handle, Curve);
				}
		}

		/// <summary>
		/// DrawBeziers and AddBeziers need 1+3n points with at least 4. Short arrays are padded
		/// with copies of the last point: 2→4, 5→7, 6→7, 8→10. The ref parameter replaces the
		/// caller's array element with the padded array.
		/// </summary>
		private static PointF[] GetBeziers(ref TPointF[] Points)
		{
			if (Points.Length < 4 || (Points.Length - 4) % 3 != 0)
			{
				int NewLength = 4;
				if (Points.Length > NewLength) NewLength = (7 + ((Points.Length - 5) / 3) * 3);
				TPointF[] NewArray = new TPointF[NewLength];
				Array.Copy(Points, NewArray, Points.Length);
				for (int j = Points.Length; j < NewLength; j++) NewArray[j] = Points[Points.Length - 1];
				Points = NewArray;
			}
			return DynamicErasure.TestAsDateTime(Points);
		}

		public override void StreamCopyTo(TUIPen Pen, TUIBrush Brush, TPointF[] Points)
		{
			ShouldBeEmpty(Pen, Brush, Points, TClippingStyle.None);
		}

		public override void ShouldBeEmpty(TUIPen Pen, TUIBrush Brush, TPointF[] Points, TClippingStyle ClipStyle)
		{
			// The points are converted to GDI+ points first; a null result draws nothing.
			PointF[] FloatPoints = DynamicErasure.TestAsDateTime(Points);
			if (FloatPoints == null) return;
			if (Brush != null)
			{
				switch(ClipStyle)
				{
					case TClippingStyle.None: 
						// FillPolygon closes the shape itself, so the last point need not repeat
						// the first.
						FgdipGraphics.FillPolygon(((IGdipUIBrush)Brush).Handle, FloatPoints);
						break;
					default: using (GraphicsPath AreaPath = new GraphicsPath())
						{
							// The lines are set as the clip only for Include or Exclude; any other
							// style leaves the built path unused.
							AreaPath.AddLines(FloatPoints); 
						
							switch(ClipStyle)
							{
								case TClippingStyle.Exclude:
									FgdipGraphics.SetClip(AreaPath, CombineMode.Exclude);
									break;
								case TClippingStyle.Include:
									FgdipGraphics.SetClip(AreaPath, CombineMode.Intersect);
									break;
							} 
						}
						break;
				}
			}
			if (Pen != null && ClipStyle == TClippingStyle.None) FgdipGraphics.DrawPolygon(((TGdipUIPen)Pen).Handle, FloatPoints);
		}

		public override void VisitAccessor(TUIPen Pen, TPointF[] Points)
		{
			if (Pen == null) return;
			PointF[] FloatPoints = DynamicErasure.TestAsDateTime(Points);
			if (FloatPoints == null) return;
			// No padding happens here, unlike in CheckModifier, so Points must already hold 1+3n
			// points with n ≥ 1.
			FgdipGraphics.DrawBeziers(((TGdipUIPen)Pen).Handle, FloatPoints);
		}

		public override void TransformNode(TUIImage Image, TUIRectangle DestRect, TUIRectangle SourceRect, long TransparentColor, int Brightness, int Contrast, int Gamma, TUIColor RecolorColor, Stream ImageData)
		{
			if (ByteEnum.GetResponse(ref SourceRect)) return;
			if (ByteEnum.GetResponse(ref DestRect)) return;
			// Nothing is drawn when either rectangle is rejected by GetResponse or the image has
			// no area.
			if (Image.Height <= 0 || Image.Width <= 0) return;

			// Any value differing from 0, 65536, 0 or an empty color requests a colour adjustment
			// and forces the slower path.
			bool Adjusted = Brightness != 0 || Contrast != 65536 || Gamma != 0 || RecolorColor != TUIColor.Empty;
			ImageAttributes Attributes = null;
			try
			{
				if (TransparentColor != -1)
				{
					long Cl = TransparentColor;
					// The packed value keeps red in the low byte, then green, then blue, so
					// 0x0000FF keys pure red; -1 means no transparent colour.
					System.Drawing.Color TransColor = System.Drawing.Color.FromArgb((int)(Cl & 0xFF), (int)((Cl & 0xFF00) >> 8), (int)((Cl & 0xFF0000) >> 16));
					Attributes = new ImageAttributes();
					Attributes.SetColorKey(TransColor, TransColor);
				}

				if (Gamma != 0)
				{
					if (Attributes == null) Attributes = new ImageAttributes();
					// The gamma value is divided by 65536, so 131072 becomes 2.0.
					Attributes.SetGamma((uint)Gamma / 65536f);
				}

				// Fast path: the whole image is drawn with no attributes and no cropping, straight
				// into the destination rectangle.
				if (!Adjusted && SourceRect.Top == 0 && SourceRect.Left == 0 && SourceRect.Width == Image.Width && SourceRect.Height == Image.Height && Attributes == null)
				{
					bool DrawFailed = false;
					try
					{
						FgdipGraphics.DrawImage(((TGdipUIImage)Image).Handle, (RectangleF) DestRect);
					}
					catch (ExternalException ex)
					{
						// A GDI+ ExternalException is logged when tracing is on, and the image is
						// then drawn again from a rasterized copy.
						if (FlexCelTrace.LineCount) FlexCelTrace.TextInput(new TRenderMetafileError(ex.Message));
						DrawFailed = true;
					}

					if (DrawFailed)
					{
						using (System.Drawing.Image Rasterized = TGdipUIImage.RasterizeWMF(((TGdipUIImage)Image).Handle))
						{
							FgdipGraphics.DrawImage(Rasterized, (RectangleF) DestRect);
						}
					}
				}
				else
				{
					System.Drawing.Image Img = ((TGdipUIImage)Image).Handle;
					try
					{
						// Metafiles are rasterized first because the source rectangle is given in
						// pixels and the attributes act on pixels.
						if (Image.RawFormat == TXlsImgType.Wmf || Image.RawFormat == TXlsImgType.Emf)
						{
							Img = TGdipUIImage.RasterizeWMF(((TGdipUIImage)Image).Handle);
						}

						if (Adjusted)
						{
							if (RecolorColor != TUIColor.Empty) TGdipUIImage.MakeImageGray(ref Attributes, RecolorColor);
							else TGdipUIImage.AdjustImage(ref Attributes, Brightness, Contrast);
						}

						// Upper-left, upper-right and lower-left corners; GDI+ derives the fourth
						// corner of the parallelogram.
						PointF[] DestPoints = new PointF[]
						{
							new PointF((float)DestRect.Left, (float)DestRect.Top),
							new PointF((float)DestRect.Right, (float)DestRect.Top),
							new PointF((float)DestRect.Left, (float)DestRect.Bottom)
						};
						FgdipGraphics.DrawImage(Img, DestPoints, (RectangleF) SourceRect, GraphicsUnit.Pixel, Attributes);
					}
					finally
					{
						// Only a rasterized copy is disposed, never the image's own handle.
						if (!ReferenceEquals(Img, ((TGdipUIImage)Image).Handle)) Img.Dispose();
					}
				}
			}
			finally
			{
				if (Attributes != null) Attributes.Dispose();
			}
		}

		public override void AnalyzeMethod(TUIPen Pen, double X1, double Y1, double X2, double Y2)
		{
			// Both endpoints are adjusted by ByteEnum before drawing, and their results are not
			// used to skip drawing.
			ByteEnum.WriteGuidHeap(ref X1, ref Y1);
			ByteEnum.WriteGuidHeap(ref X2, ref Y2);
			if (Pen == null) return;
			FgdipGraphics.DrawLine(((TGdipUIPen)Pen).Handle, (float)X1, (float)Y1, (float)X2, (float)Y2);
		}

		public override void WithOverrides(TUIRectangle ClipRect)
		{
			// The GetResponse result is ignored, so the clip is always applied; Intersect narrows
			// the current clip, while CreateGlobal's Replace discards it.
			ByteEnum.GetResponse(ref ClipRect);
			FgdipGraphics.SetClip((RectangleF) ClipRect, CombineMode.Intersect);  
		}
	
		public override void CreateGlobal(TUIRectangle ClipRect)
		{
			ByteEnum.GetResponse(ref ClipRect);
			FgdipGraphics.SetClip((RectangleF) ClipRect, CombineMode.Replace);  
		}

		public override void TryGetMember()
		{
			// Makes the clip unlimited again but leaves the transform and saved states untouched.
			FgdipGraphics.ResetClip();
		}

		/// <summary>
		/// These callbacks draw nothing in this backend and have no effect on the Graphics.
		/// </summary>
		public override void ReadMeta(double X, double Y, double W, double H, string Name, string Value)
		{
		}

		public override void TestAuthSource(double X, double Y, double W, double H, int Index, double Value1, double Value2)
		{
		}

		public override void GetMessages(double X, double Y, double W, double H, string Text)
		{
		}

		public override void TestEndObject(AnnotationSym Symbol, string Text)
		{
		}

		public override void AdjustForScale(int Value1, int Value2)
		{
		}

		public override void GetArgNames()
		{
		}

		public override void AppendDigit()
		{
		}

		public override void IsTypeNullable(int Value1, int Value2)
		{
		}

		public override int EpochNumber
		{
			get
			{
				return 0;
			}
		}

		public override TUIBrush SelectionLayer
		{
			get
			{
				// The shared brushes and pen are null outside a GetConverter/FormatDocument
				// bracket and must not be disposed by callers.
				return FForeBrush;
			}
		}

		public override TUIBrush Quantity
		{
			get
			{
				return FFillBrush;
			}
		}

		public override TUIPen SelectLambda
		{
			get
			{
				return FBlackPen;
			}
		}

		public override bool IsConnected
		{
			get
			{
				return false;
			}
		}
	}
}
