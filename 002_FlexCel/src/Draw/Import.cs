/*
 * Adapts a GDI+ Graphics canvas to drawing calls made with FlexCel core types: text, lines,
 * rectangles, closed Bezier figures, polygons, images, clipping and transform changes. Each call
 * converts points or rectangles and casts the brush, pen, font or image wrappers to their GDI+
 * handles. The shared state is the canvas, a stack of saved graphics states, and reference-counted
 * default brushes, pen and string formats. TestNotEmpty creates those resources and a balanced
 * TextBoxLoaded disposes them, so text drawing and measuring must happen between the two calls.
 * NullIdentifier holds array, color and blend conversions, and MvxTraceTrace builds a color blend
 * from a GDI+ Blend by interpolating between two colors.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

namespace FlexCel.Draw
{
	internal class Import:FlexCel.Core.SourceWithList
	{
		#region Variables
		/// <summary>
		/// Filled by TestReIndex and emptied by ToTextRun in last-in, first-out order; popping an
		/// empty stack throws InvalidOperationException.
		/// </summary>
		private System.Collections.Generic.Stack<System.Drawing.Drawing2D.GraphicsState> SavedStates;
		private System.Drawing.StringFormat DefaultFormat;
		private System.Drawing.StringFormat RightToLeftFormat;
		private System.Drawing.Graphics Canvas;
		private FlexCel.Core.TUIBrush WhiteBrush;
		private	FlexCel.Core.TUIBrush BlackBrush;
		private FlexCel.Core.TUIPen BlackPen;
		/// <summary>
		/// Nesting count: the call that raises it to 1 creates the shared brushes, pen and formats,
		/// and the call that lowers it to 0 or below disposes them.
		/// </summary>
		private int InitCount = 0;
		#endregion

		#region constructor

		internal Import(Graphics aCanvas)
            : base()
		{
            Canvas = aCanvas;
			SavedStates = new Stack<GraphicsState>();
		}

		#endregion

		#region Font
		/// <summary>
		/// Both formats are null before the first TestNotEmpty and after the last TextBoxLoaded, so
		/// text calls outside that window pass a null format.
		/// </summary>
		private StringFormat GetStringFormat(FlexCel.Core.TFlxReadingOrder ReadingOrder)
		{
			// Right-to-left reading order uses the right-to-left format; anything else uses the default format.
			if (ReadingOrder == FlexCel.Core.TFlxReadingOrder.RightToLeft) return RightToLeftFormat;
			return DefaultFormat;
		}
		#endregion

		#region Init/Restore
		/// <summary>
		/// Calls nest: two calls followed by one TextBoxLoaded leave the count at 1, so the
		/// resources stay alive.
		/// </summary>
		public void TestNotEmpty()
		{
			InitCount++;
			if (InitCount > 1)
				return;

			BlackBrush = FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.Colors.Black);
			WhiteBrush  = FlexCel.Core.TUISolidBrush.Create(FlexCel.Core.Colors.White);
			BlackPen = FlexCel.Core.TUIPen.Create(FlexCel.Core.Colors.Black);

			// The generic format is cloned, so disposing it at the end of the using block leaves
			// DefaultFormat usable.
			using (StringFormat DefaultStringFormat = StringFormat.GenericTypographic)
			{
				DefaultFormat = (StringFormat)DefaultStringFormat.Clone();
				// If configuration fails, the clone is disposed and the field cleared before
				// rethrowing, so no half-built format is kept.
				try
				{
					DefaultFormat.Alignment = StringAlignment.Near;
					DefaultFormat.Trimming = StringTrimming.None;
					// MeasureTrailingSpaces makes spaces count in measured widths, and NoClip
					// stops text from being cut at its layout box.
					DefaultFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
					DefaultFormat.FormatFlags &= ~StringFormatFlags.LineLimit; //Otherwise MeasureTrailingSpaces won't work.
					// With a point origin and Far line alignment, the y passed to DrawString marks
					// the bottom of the text line, not its top.
					DefaultFormat.LineAlignment = StringAlignment.Far;
				}
				catch
				{
					DefaultFormat.Dispose();
					DefaultFormat = null;
					throw;
				}

				// Cloned after the default is fully set up, so it inherits every setting and only
				// adds the right-to-left direction flag.
				RightToLeftFormat = (StringFormat)DefaultFormat.Clone();
				try
				{
					RightToLeftFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
				}
				catch
				{
					RightToLeftFormat.Dispose();
					RightToLeftFormat = null;
					throw;
				}
			}
		}


		/// <summary>
		/// Fields are nulled after disposal so that a later TestNotEmpty, which raises the count
		/// back to 1, rebuilds them.
		/// </summary>
		public void TextBoxLoaded()
		{
			InitCount--;
			if (InitCount > 0) return;

			if (BlackBrush != null) BlackBrush.Dispose();
			BlackBrush = null;
			if (WhiteBrush != null) WhiteBrush.Dispose();
			WhiteBrush = null;
			if (BlackPen != null) BlackPen.Dispose();
			BlackPen = null;
			if (DefaultFormat != null) DefaultFormat.Dispose();
			DefaultFormat = null;
			if (RightToLeftFormat != null) RightToLeftFormat.Dispose();
			RightToLeftFormat = null;

		}
		#endregion

		#region Misc

        public FlexCel.Core.TUIRectangle FileNames
        {get  {return (FlexCel.Core.TUIRectangle)Canvas.ClipBounds;}}

		#endregion

		#region Scale/Rotate/Translate
		/// <summary>
		/// Canvas.Transform returns a copy, so the rotated matrix must be assigned back. Prepend
		/// applies the rotation of -Angle degrees about (x, y) in the current coordinate space. If
		/// ReadFileLines returns true, nothing changes.
		/// </summary>
		public void IsMemberMatch(double x, double y, double Angle)
		{
			if (FlexCel.Core.XmlBamlNode.ReadFileLines(ref x, ref y)) {return;} 
			using (Matrix RotMatrix = Canvas.Transform)
			{
				RotMatrix.RotateAt((float)-Angle, new PointF((float)x, (float)y), MatrixOrder.Prepend);
				Canvas.Transform = RotMatrix;
			}
		}

		/// <summary>
		/// Elements are [m11, m12, m21, m22, dx, dy]. With scale 2 and offset (10, 0) the elements
		/// are [2,0,0,2,10,0], so point (3, 4) maps to (2*3+0*4+10, 0*3+2*4+0) = (16, 8).
		/// </summary>
		public FlexCel.Core.TPointF Test3x1(FlexCel.Core.TPointF Point)
		{
			FlexCel.Core.XmlBamlNode.VisitGetItem(ref Point);
			using (Matrix CurrentTransform = Canvas.Transform)
			{
				float[] Elements = CurrentTransform.Elements;

				return new FlexCel.Core.TPointF(Elements[0] * Point.X +  Elements[2] * Point.Y + Elements[4], Elements[1] * Point.X +  Elements[3] * Point.Y + Elements[5]);
			}
		}

		/// <summary>
		/// Returns the six matrix elements of the current transform widened to double.
		/// </summary>
		public double[] LoggerTest()
		{
			using (Matrix CurrentTransform = Canvas.Transform)
			{
				return NullIdentifier.IsValidUrl(CurrentTransform.Elements);
			}
		}

		/// <summary>
		/// Prepended, so the scale acts in the current user space before the existing transform.
		/// </summary>
		public void OnCommit(double ScaleX, double ScaleY)
		{
			using (Matrix ScaleMatrix = Canvas.Transform)
			{
				ScaleMatrix.Scale((float)ScaleX, (float)ScaleY, MatrixOrder.Prepend);
				Canvas.Transform = ScaleMatrix;
			}
		}
		#endregion

		#region Clip
		/// <summary>
		/// FindNodes and CreateBindData must be called in balanced pairs, because they push and pop
		/// the same state stack.
		/// </summary>
		public void FindNodes()
		{
			TestReIndex();
		}

		public void CreateBindData()
		{
			ToTextRun();
		}

		public void TestReIndex()
		{
			// Canvas.Save captures the transform and clip, which ToTextRun later restores.
			SavedStates.Push(Canvas.Save());
		}
		public void ToTextRun()
		{
			Canvas.Restore(SavedStates.Pop());
		}

		#endregion

		#region Text
        /// <summary>
        /// Text must not be null, because Replace is called on it. The returned format decides
        /// whether the text runs left-to-right or right-to-left.
        /// </summary>
        public void TryMasterJoin(string Text, FlexCel.Core.TUIFont Font, FlexCel.Core.TUIBrush Brush, double x, double y, FlexCel.Core.TFlxReadingOrder ReadingOrder)
		{
			if (FlexCel.Core.XmlBamlNode.ReadFileLines(ref x, ref y)) {return;} 
			Text = Text.Replace('\n', (char)0);
			Canvas.DrawString(Text,((TGdipUIFont)Font).Handle, ((IGdipUIBrush)Brush).Handle,  (float)x, (float)y, GetStringFormat(ReadingOrder));
		}

		/// <summary>
		/// Fills the glyphs with Brush and then outlines them with Pen through a path built from
		/// the same text, origin and format. Either one may be null to skip that pass.
		/// </summary>
		public void RefType(string Text, FlexCel.Core.TUIFont Font, FlexCel.Core.TUIPen Pen, FlexCel.Core.TUIBrush Brush, double x, double y, FlexCel.Core.TFlxReadingOrder ReadingOrder)
		{
			if (FlexCel.Core.XmlBamlNode.ReadFileLines(ref x, ref y)) {return;} 
			Text = Text.Replace('\n', (char)0);

			if (Brush != null) Canvas.DrawString(Text,((TGdipUIFont)Font).Handle, ((IGdipUIBrush)Brush).Handle,  (float)x, (float)y, GetStringFormat(ReadingOrder));
				
			if (Pen != null)
			{
				using (GraphicsPath TextDataPath = new GraphicsPath())
				{
					TextDataPath.AddString(Text, ((TGdipUIFont)Font).FontFamily, (int)Font.Style, (float)Font.SizeInPoints, new PointF((float)x, (float)y), GetStringFormat(ReadingOrder));
					Canvas.DrawPath(((TGdipUIPen)Pen).Handle, TextDataPath);
				}
			}
			
		}

        /// <summary>
        /// VisitGetItem may adjust Origin before measuring, and measurement uses the default format
        /// so trailing spaces count.
        /// </summary>
        public FlexCel.Core.TUISize ProcessBuffers(string Text, FlexCel.Core.TUIFont Font, FlexCel.Core.TPointF Origin)
		{	
			FlexCel.Core.XmlBamlNode.VisitGetItem(ref Origin);
			return (FlexCel.Core.TUISize)Canvas.MeasureString(Text, ((TGdipUIFont)Font).Handle, new System.Drawing.PointF ((float)Origin.X, (float)Origin.Y), DefaultFormat);
		}

        /// <summary>
        /// For null or empty text, "Mg" is measured to get a line height for the font, and the
        /// width is set to 0, so an empty line still has height.
        /// </summary>
        public FlexCel.Core.TUISize WithOverrides(string Text, FlexCel.Core.TUIFont Font)
		{
			if (string.IsNullOrEmpty(Text))
			{
				FlexCel.Core.TUISize Result = NumberTest("Mg", Font);
				Result.Width = 0;
				return Result;
			}

			return NumberTest(Text, Font);
		}

        public FlexCel.Core.TUISize NumberTest(string Text, FlexCel.Core.TUIFont Font)
		{
			return (FlexCel.Core.TUISize)Canvas.MeasureString(Text, ((TGdipUIFont)Font).Handle, new System.Drawing.PointF(0,0), DefaultFormat);
		}

		public double   EscapeTest(FlexCel.Core.TUIFont Font)
		{
			return Font.FontDescent();
		}

		public double GetVariables(FlexCel.Core.TUIFont Font)
		{
			return Font.FontLinespacing();
		}
        #endregion
 
		#region Draw Line Polyline Curve CurveJoined
		/// <summary>
		/// At least two points and a pen are needed. Nothing is drawn when ChangeFile returns null.
		/// </summary>
		public void LayoutWidgets(FlexCel.Core.TUIPen Pen, FlexCel.Core.TPointF[] OriginalPoints)
		{

			if (Pen == null || OriginalPoints == null || OriginalPoints.Length <= 1) return;
			PointF[] ConvPoints = NullIdentifier.ChangeFile(OriginalPoints);
			if (ConvPoints == null) return;

			Canvas.DrawLines(((TGdipUIPen)Pen).Handle, ConvPoints);
		}



		#endregion

		#region draw rect and FillRect
		/// <summary>
		/// Turns a negative size into a positive one by moving the origin. For example, x = 10 and
		/// Width = -4 become x = 6 and Width = 4.
		/// </summary>
		internal static void CheckCount(ref double x, ref double y, ref double Width, ref double Height)
		{
			if (Width < 0)
			{
				Width = -Width;
				x -= Width;
			}
			if (Height < 0)
			{
				Height = -Height;
				y -= Height ;
			}
		}

		/// <summary>
		/// If TestParseDates returns true after normalizing the rectangle, nothing is filled.
		/// </summary>
		public void ReplyUpdated(FlexCel.Core.TUIBrush Brush, FlexCel.Core.TUIRectangle Rect)
		{
			Rect.MakePositive();
			if (FlexCel.Core.XmlBamlNode.TestParseDates(ref Rect)) { return; }

			if (Brush == null)
			{
				return;
			}
			Canvas.FillRectangle(((IGdipUIBrush)Brush).Handle, (RectangleF)Rect);			

		}

		/// <summary>
		/// With clipping None the rectangle is filled. Exclude and Include instead change the
		/// canvas clip and draw nothing, though a non-null brush is still required. Any other style
		/// leaves the clip unchanged.
		/// </summary>
		public void Keypad2(FlexCel.Core.TUIBrush Brush, FlexCel.Core.TUIRectangle Rect, FlexCel.Core.TClippingStyle Clipping)
		{
			Rect.MakePositive();
			if (FlexCel.Core.XmlBamlNode.TestParseDates(ref Rect)) { return; }

			if (Brush == null)
			{
				return;
			}

			if (Clipping == FlexCel.Core.TClippingStyle.None)
			{
				Canvas.FillRectangle(((IGdipUIBrush)Brush).Handle, (RectangleF)Rect);				
			}
			else
			{
				using (GraphicsPath ClipPath = new GraphicsPath())
				{
					ClipPath.AddRectangle((RectangleF)Rect);
					switch (Clipping)
					{
						case FlexCel.Core.TClippingStyle.Exclude:
							Canvas.SetClip(ClipPath, CombineMode.Exclude);
							break;							
						case FlexCel.Core.TClippingStyle.Include:
							Canvas.SetClip(ClipPath, CombineMode.Intersect);
							break;
					}
				}
			}
		}		

		public void VisitIndented(FlexCel.Core.TUIBrush Brush, double x, double y, double Width, double Height)
		{
			CheckCount(ref x, ref y, ref Width, ref Height);
			if (FlexCel.Core.XmlBamlNode.CreateComboBox(ref x, ref y, ref Width, ref Height)) { return; }
			if (Brush == null)
			{
				return;
			}
			Canvas.FillRectangle(((IGdipUIBrush)Brush).Handle, (float)x, (float)y, (float)Width, (float)Height);						
		}

		public void UpdateRotation(FlexCel.Core.TUIPen Pen, double x, double y, double Width, double Height)
		{
			CheckCount(ref x, ref y, ref Width, ref Height);
			if (FlexCel.Core.XmlBamlNode.CreateComboBox(ref x, ref y, ref Width, ref Height)) { return; }
			if (Pen == null)
			{
				return;
			}
		    Canvas.DrawRectangle(((TGdipUIPen)Pen).Handle, (float)x, (float)y, (float)Width, (float)Height);						
		}

		/// <summary>
		/// The fill is drawn before the outline, so the outline stays on top.
		/// </summary>
		public void IDString(FlexCel.Core.TUIPen Pen, FlexCel.Core.TUIBrush Brush, double x, double y, double Width, double Height)
		{
			CheckCount(ref x, ref y, ref Width, ref Height);
			if (FlexCel.Core.XmlBamlNode.CreateComboBox(ref x, ref y, ref Width, ref Height)) { return; }
			if (Brush != null)
			{
				Canvas.FillRectangle(((IGdipUIBrush)Brush).Handle, (float)x, (float)y, (float)Width, (float)Height);
			}
			if (Pen != null)
			{
				Canvas.DrawRectangle(((TGdipUIPen)Pen).Handle, (float)x, (float)y, (float)Width, (float)Height);			
			}
		}

		public void GroupBy(FlexCel.Core.TUIPen Pen, FlexCel.Core.TUIBrush Brush, FlexCel.Core.TPointF[] Points)
		{
			ReadOnly(Pen, Brush, Points, FlexCel.Core.TClippingStyle.None);
		}


		#endregion

		#region Draw closedCurve / FillCLosedCurve

		/// <summary>
		/// Wraps the single point array as a one-figure set.
		/// </summary>
		public void ReadOnly(FlexCel.Core.TUIPen Pen, FlexCel.Core.TUIBrush Brush, FlexCel.Core.TPointF[] Points, FlexCel.Core.TClippingStyle Clipping)
		{
			TestPercentage(Pen, Brush, new FlexCel.Core.TPointF[][]{Points}, Clipping);
		}

		/// <summary>
		/// All figures go into one path, each started and closed separately. The brush is needed
		/// for either filling or clipping, and the pen strokes only when clipping is None.
		/// </summary>
		public void TestPercentage(FlexCel.Core.TUIPen Pen, FlexCel.Core.TUIBrush Brush, FlexCel.Core.TPointF[][] Figures, FlexCel.Core.TClippingStyle Clipping)
		{
			if (Figures == null || Figures.Length < 1) return;

			if (Brush != null)
			{
                using (GraphicsPath Path = new GraphicsPath())
				{
					for (int i = 0; i < Figures.Length; i++)
					{
						// ToBezierPoints may replace Figures[i] with a padded array through ref,
						// so the caller's array is changed and the pen loop below sees the padded
						// figure.
						PointF[] ConvPoints = ToBezierPoints(ref Figures[i]);
						if (ConvPoints != null)
						{
							Path.StartFigure();
							Path.AddBeziers(ConvPoints);
							Path.CloseFigure();
						}
					}
					
					// An empty path returns before the pen loop as well, so no outline is drawn
					// either.
					if (Path.PointCount == 0) { return; }

					switch (Clipping)
					{
							
						case FlexCel.Core.TClippingStyle.Exclude:
							Canvas.SetClip(Path, CombineMode.Exclude);
							break;							
						case FlexCel.Core.TClippingStyle.Include:
							Canvas.SetClip(Path, CombineMode.Intersect);
							break;
						default:
							Canvas.FillPath(((IGdipUIBrush)Brush).Handle, Path);
							break;
					}
				}
			}

			if (Pen == null || Clipping != FlexCel.Core.TClippingStyle.None) return;

			for (int i = 0; i < Figures.Length; i++)
			{
				PointF[] ConvPoints = ToBezierPoints(ref Figures[i]);
				if (ConvPoints != null)
				{
					Canvas.DrawBeziers(((TGdipUIPen)Pen).Handle, ConvPoints);
				}
			}
		}

		/// <summary>
		/// Bezier runs need 4 + 3k points, so short or uneven arrays are padded by repeating the
		/// last point. For example, 3 points become 4, 5 or 6 become 7, and 8 become 7 + (3/3)*3 =
		/// 10. At least one point is required, because the last point is read.
		/// </summary>
		private static PointF[] ToBezierPoints(ref FlexCel.Core.TPointF[] Points)
		{
			if (Points.Length <4 || (Points.Length - 4) % 3 !=0)
			{
				int newLength = 4;
				if (Points.Length > 4){newLength = 7 + ((Points.Length - 5)/ 3) * 3;}

				FlexCel.Core.TPointF[] newPoints = new FlexCel.Core.TPointF[newLength];
				Array.Copy(Points, newPoints, Points.Length);
				for (int i = Points.Length; i < newLength; i++)
				{
					newPoints[i] = Points[Points.Length - 1];
				}
				Points = newPoints;
			}
            System.Drawing.PointF[] ConvPoints = NullIdentifier.ChangeFile(Points);
			return ConvPoints;
		}
		#endregion

		#region draw Polygon / FillPolygon
		public void OnInlineNone(FlexCel.Core.TUIPen Pen, FlexCel.Core.TUIBrush Brush, FlexCel.Core.TPointF[] Points)
		{
			TestPullAll(Pen, Brush, Points, FlexCel.Core.TClippingStyle.None);
		}

		/// <summary>
		/// The points are converted once and shared by the fill or clip step and the outline, and
		/// the outline is drawn only when clipping is None.
		/// </summary>
		public void TestPullAll(FlexCel.Core.TUIPen Pen, FlexCel.Core.TUIBrush Brush, FlexCel.Core.TPointF[] Points, FlexCel.Core.TClippingStyle Clipping)
		{
			PointF[] ConvPoints = NullIdentifier.ChangeFile(Points);
			if (ConvPoints == null) return;

			if (Brush != null)
			{
				if (Clipping == FlexCel.Core.TClippingStyle.None)
					Canvas.FillPolygon(((IGdipUIBrush)Brush).Handle, ConvPoints);

				else
				{
					using (GraphicsPath ClipPath = new GraphicsPath())
					{
						ClipPath.AddLines(ConvPoints);
						switch (Clipping)
						{
								
							case FlexCel.Core.TClippingStyle.Exclude:
								Canvas.SetClip(ClipPath, CombineMode.Exclude);
								break;							
							case FlexCel.Core.TClippingStyle.Include:
								Canvas.SetClip(ClipPath, CombineMode.Intersect);
								break;							
						}
					}
				}
			}

			if (Pen != null && Clipping == FlexCel.Core.TClippingStyle.None)
			{
				Canvas.DrawPolygon(((TGdipUIPen)Pen).Handle, ConvPoints);			
			}

		}
		#endregion

		#region DrawBeziers
		/// <summary>
		/// Unlike the closed-curve path, no padding is done here, so the point count must already
		/// be 4 + 3k for DrawBeziers.
		/// </summary>
		public void ShowUsage(FlexCel.Core.TUIPen Pen, FlexCel.Core.TPointF[] Points)
		{
			if (Pen == null) return;
			PointF[] ConvPoints = NullIdentifier.ChangeFile(Points);
			if (ConvPoints == null) return;
			Canvas.DrawBeziers(((TGdipUIPen)Pen).Handle, ConvPoints);
		}
		#endregion

		#region drawImage
		/// <summary>
		/// Draws the source rectangle of Image into DestRect. A TransparentColor of -1 means no
		/// color key, a Gamma of 0 means no gamma change, and a Contrast of 65536 is treated as
		/// neutral.
		/// </summary>
		public void AddInstruction(FlexCel.Core.TUIImage Image, FlexCel.Core.TUIRectangle DestRect, FlexCel.Core.TUIRectangle SrcRect, long TransparentColor, int Brightness, int Contrast, int Gamma, FlexCel.Core.TUIColor GrayColor, System.IO.Stream ImageData)
		{
			if (FlexCel.Core.XmlBamlNode.TestParseDates(ref SrcRect)) { return; }
			if (FlexCel.Core.XmlBamlNode.TestParseDates(ref DestRect)) { return; }
			if (Image.Height <= 0 || Image.Width <= 0) return ;

			bool HasAdjust = Brightness != 0 || Contrast != 65536 || Gamma != 0 || GrayColor != FlexCel.Core.TUIColor.Empty;

            System.Drawing.Imaging.ImageAttributes ImgAttr = null;
			try
			{
				if (TransparentColor != -1)
				{
					long tcolor = TransparentColor;
					// The low byte is red, the next byte green and the third byte blue, so
					// 0x0000FF gives pure red.
					Color Key = Color.FromArgb((int)(tcolor & 0xFF), (int)((tcolor & 0xFF00) >> 8), (int)((tcolor & 0xFF0000) >> 16));
					ImgAttr = new System.Drawing.Imaging.ImageAttributes();
					ImgAttr.SetColorKey(Key, Key);
				}

				if (Gamma != 0)
				{
					if (ImgAttr == null) ImgAttr = new System.Drawing.Imaging.ImageAttributes();
					// Gamma is 16.16 fixed point: 65536 gives 1.0 and 131072 gives 2.0.
					ImgAttr.SetGamma((float)(uint)Gamma / 65536F);
				}


				// The fast path draws the whole image directly when there are no adjustments, no
				// attributes and the source rectangle covers the full image.
				if (!HasAdjust && SrcRect.Top == 0 && SrcRect.Left == 0 && SrcRect.Width == Image.Width && SrcRect.Height == Image.Height && ImgAttr == null)
				{
					bool DoNotConvert = false;
					try
					{
						Canvas.DrawImage(((TGdipUIImage)Image).Handle, (RectangleF)DestRect);
					}
					catch (System.Runtime.InteropServices.ExternalException ex)
					{
						if (FlexCel.Core.FlexCelTrace.TitlebarHeight)
						{
							Core.FlexCelTrace.EchoValue(new FlexCel.Core.TRenderMetafileError(ex.Message));
						}
						DoNotConvert = true;
					}

					if (DoNotConvert)
					{
						// If GDI+ throws while drawing, the image is rasterized and drawn again.
						// The rasterized copy is disposed right after use.
						using (System.Drawing.Image RasterizedImg = TGdipUIImage.RasterizeWMF(((TGdipUIImage)Image).Handle))
						{
							Canvas.DrawImage(RasterizedImg, (RectangleF)DestRect);
						}
					}
				}
				else
				{
					System.Drawing.Image TheImg = ((TGdipUIImage)Image).Handle;
					try
					{
						// Wmf and Unknown formats are rasterized before drawing with attributes
						// and a source rectangle.
						if (Image.RawFormat == FlexCel.Core.TXlsImgType.Wmf || Image.RawFormat == FlexCel.Core.TXlsImgType.Unknown)
						{
							TheImg = TGdipUIImage.RasterizeWMF(((TGdipUIImage)Image).Handle);
						}

						if (HasAdjust)
						{
                            // A gray color takes priority: brightness and contrast are ignored
                            // when it is set.
                            if (GrayColor != FlexCel.Core.TUIColor.Empty)
							{
								TGdipUIImage.MakeImageGray(ref ImgAttr, GrayColor);
							}
							else
							{
								TGdipUIImage.AdjustImage(ref ImgAttr, Brightness, Contrast);
							}
						}


						// The three points are the destination's upper-left, upper-right and
						// lower-left corners.
						PointF[] DestPoints = new PointF[]{new PointF((float)DestRect.Left,(float)DestRect.Top),new PointF((float)DestRect.Right,(float)DestRect.Top),new PointF((float)DestRect.Left,(float)DestRect.Bottom)};
						Canvas.DrawImage(TheImg,  DestPoints, (RectangleF)SrcRect, GraphicsUnit.Pixel,ImgAttr );
					}
					finally
					{
						// Only a rasterized copy is disposed here. The handle owned by Image is
						// left alone.
						if (!Object.ReferenceEquals(TheImg, ((TGdipUIImage)Image).Handle))
						{
							TheImg.Dispose();
						}
					}	
				}
			}
			finally
			{
				if (ImgAttr != null) ImgAttr.Dispose();
			}

		}
		#endregion

		#region Debug
        /// <summary>
        /// The results of ReadFileLines are not checked, so the line is drawn whenever a pen is
        /// given.
        /// </summary>
        public void AddUsageVector(FlexCel.Core.TUIPen Pen, double x1, double y1, double x2, double y2)
        {
            FlexCel.Core.XmlBamlNode.ReadFileLines(ref x1, ref y1);
            FlexCel.Core.XmlBamlNode.ReadFileLines(ref x2, ref y2);

			if (Pen != null)
			{
				Canvas.DrawLine(((TGdipUIPen)Pen).Handle, (float)x1, (float)y1, (float)x2, (float)y2);
			}
        }
		#endregion

		#region Clipping

		/// <summary>
		/// Intersects the current clip with Rect, so clipping can only shrink. MinAggregate below
		/// replaces the clip instead.
		/// </summary>
		public void MakeVisible(FlexCel.Core.TUIRectangle Rect)
		{
			FlexCel.Core.XmlBamlNode.TestParseDates(ref Rect);

			Canvas.SetClip((RectangleF)Rect, CombineMode.Intersect);
		}

		public void MinAggregate(FlexCel.Core.TUIRectangle Rect)
		{		
			FlexCel.Core.XmlBamlNode.TestParseDates(ref Rect);
			Canvas.SetClip((RectangleF)Rect, CombineMode.Replace);
		}

		public void CustomIndex()
		{
			Canvas.ResetClip();
		}		
		#endregion

        #region No op
        /// <summary>
        /// These members do nothing on this canvas: their calls are accepted and ignored.
        /// </summary>
        public void NodesRemoved(double x, double y, double Width, double Height, string Text1, string Text2)
        {
        }

        public void BuildPath(double x, double y, double Width, double Height, int Kind, double Value1, double Value2)
        {
        }

        public void ReferenceClass(double x, double y, double Width, double Height, string Text)
        {
        }

        public void AddFilter(FlexCel.Core.SystemSettings Settings, string Name)
        {
        }

        public void BoundingBox(int Value1, int Value2)
        {
        }		
		#endregion

		#region Conversion
        public void ConnectSslTo()
        {
        }

        public void OrderBy()
        {
        }

        public void CastNegation(int Value1, int Value2)
        {
        }
		#endregion

        #region Default brushes and pens

        /// <summary>
        /// Always 0.
        /// </summary>
        public int ImportPaths
        {
            get { return 0; }
        }

        /// <summary>
        /// Returns null outside the TestNotEmpty/TextBoxLoaded window. The same holds for IsWrapper
        /// and MenuBar.
        /// </summary>
        public FlexCel.Core.TUIBrush IsSorted
        {
            get
            {
                return BlackBrush;
            }
        }

        public FlexCel.Core.TUIBrush IsWrapper
        {
            get
            {
                return WhiteBrush ;
            }
        }

        public FlexCel.Core.TUIPen MenuBar
        {
            get
            {
                return BlackPen ;
            }
        }

        #endregion
    }


    internal static class NullIdentifier
    {
		#region Convert Points
        /// <summary>
        /// VisitGetItem may rewrite each caller's point in place before conversion. Null is
        /// returned when every call returns true, including for an empty array, and callers treat
        /// null as nothing to draw.
        /// </summary>
        public static System.Drawing.PointF[] ChangeFile(FlexCel.Core.TPointF[] Points)
		{
			bool AllSkipped = true;
			PointF[] ConvPoints = new PointF[Points.Length];
			for (int i = 0; i < Points.Length; i++)
			{
				if(!FlexCel.Core.XmlBamlNode.VisitGetItem(ref Points[i])) AllSkipped = false;				
				ConvPoints[i] = new PointF((float)Points[i].X, (float)Points[i].Y);

			}

			if (AllSkipped)
				return null;
			return ConvPoints;			
		}
		#endregion

		#region Convert float[]=>double[]
		/// <summary>
		/// Null input gives an empty array, not null.
		/// </summary>
		internal static double[] IsValidUrl(float[] Values)
		{
			if (Values == null) return new double[0];
			double[] Result = new double[Values.Length];
			for (int i = 0 ; i < Values.Length; i++)
			{
				Result[i] = Values[i];
			}

			return Result;
		}
		#endregion

		#region Colors
		internal static System.Drawing.Color[] EmitLeave(FlexCel.Core.TUIColor[] Source)
		{
			if (Source == null) return new System.Drawing.Color[0];
			System.Drawing.Color[] Result = new System.Drawing.Color[Source.Length];
			for (int i = 0 ; i < Source.Length; i++)
			{
			    Result[i] = (System.Drawing.Color)Source[i];
			}

			return Result;
		}

		internal static FlexCel.Core.TUIColor[] GetTimeout(System.Drawing.Color[] Source)
		{
			if (Source == null) return new FlexCel.Core.TUIColor[0];
			FlexCel.Core.TUIColor[] Result = new FlexCel.Core.TUIColor[Source.Length];
			for (int i = 0 ; i < Source.Length; i++)
			{
				Result[i] = (FlexCel.Core.TUIColor)Source[i];
			}

			return Result;
		}

		#endregion

		#region TUIColorBlend
        /// <summary>
        /// The ColorBlend constructor sizes both of its arrays to Source.Count, so the stops copy
        /// across by index.
        /// </summary>
        internal static System.Drawing.Drawing2D.ColorBlend ServerStatus(FlexCel.Core.TUIColorBlend Source)
		{
			ColorBlend Result = new ColorBlend(Source.Count);
			for (int i = 0; i  < Source.Count; i++)
			{
				Result.Positions[i] = (float)Source[i].Position;
				Result.Colors[i] = (System.Drawing.Color)Source[i].Color;
			}
			return Result;
		}

		internal static FlexCel.Core.TUIColorBlend BuildScript(ColorBlend Source)
		{
			FlexCel.Core.TUIColorBlend Result = new FlexCel.Core.TUIColorBlend(Source.Positions.Length);
			for (int i = 0; i  < Source.Positions.Length; i++)
			{
				Result[i] = new FlexCel.Core.TUIGradientStop(Source.Positions[i], (FlexCel.Core.TUIColor)Source.Colors[i]);
			}
			return Result;
		}

		#endregion
    }
	

    internal static class MvxTraceTrace
    {
		/// <summary>
		/// Interpolates each channel linearly, with truncation and no alpha. For example, red from
		/// 0 to 200 at ratio 0.25 gives 50.
		/// </summary>
		private static FlexCel.Core.TUIColor InterpolateColor(FlexCel.Core.TUIColor FromColor, FlexCel.Core.TUIColor ToColor, double Ratio)
		{
			return FlexCel.Core.TUIColor.FromArgb((byte)(FromColor.R + (ToColor.R - FromColor.R) * Ratio), (byte)(FromColor.G + (ToColor.G - FromColor.G) * Ratio), (byte)(FromColor.B + (ToColor.B - FromColor.B) * Ratio));
		}

		/// <summary>
		/// Always yields at least two stops, taking factors and positions only from arrays with
		/// more than one entry. For example, a blend with one factor gives StartColor at position
		/// 0, and then, because both defaults become 1 after the first stop, EndColor at position
		/// 1.
		/// </summary>
		public static FlexCel.Core.TUIColorBlend GetImageSource(Blend GdipBlend, FlexCel.Core.TUIColor StartColor, FlexCel.Core.TUIColor EndColor)
		{
			FlexCel.Core.TUIColorBlend Result = new FlexCel.Core.TUIColorBlend(Math.Max(GdipBlend.Factors.Length, 2));
			double Factor = 0;
			double Position = 0;
			for (int i = 0; i < Result.Count; i++)
			{
				if (GdipBlend.Factors.Length > 1 && i < GdipBlend.Factors.Length) { Factor = GdipBlend.Factors[i]; }
				if (GdipBlend.Positions.Length > 1 && i < GdipBlend.Positions.Length) { Position = GdipBlend.Positions[i]; }

				Result[i] = new FlexCel.Core.TUIGradientStop(Position, InterpolateColor(StartColor, EndColor, Factor));
				Factor = 1;
				Position = 1;
			}

			return Result;
		}
	}

}
