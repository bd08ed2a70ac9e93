using FlexCel.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;



namespace FlexCel.Draw
{	
	#region UrlResolver
	/// <summary>
	/// Class to output graphics to a GDI+ graphics object.
	/// </summary>
	internal class UrlResolver: SourceRecorder
	{
		/// <summary>
		/// Strings longer than this many characters are measured and drawn in pieces rather than in
		/// one GDI+ call.
		/// </summary>
		private const int MaxChunkLength = 8192;
        private readonly System.Drawing.Graphics Graphics;
		/// <summary>
		/// Built by StructComplex and disposed by AddDelegate, so it is null outside a
		/// StructComplex/AddDelegate pair.
		/// </summary>
		private StringFormat pdfDemoStringFormat1;
		private StringFormat pdfDemoStringFormatReversed;
		/// <summary>
		/// Holds the GraphicsState tokens from IsDeleted; each PutContentType pops the most recent
		/// one, so saves and restores must pair up in order.
		/// </summary>
		private readonly Stack<GraphicsState> _state;

		internal UrlResolver(System.Drawing.Graphics graphics)
		{
			this.Graphics = graphics;
			_state = new Stack<GraphicsState>();
		}

		/// <summary>
		/// Only RightToLeft gets the reversed format; Context and any unknown value fall back to
		/// left to right.
		/// </summary>
		private StringFormat GetStringFormat(TFlxReadingOrder readingOrder)
		{
			switch (readingOrder)
			{
					
				case TFlxReadingOrder.Context:
					return pdfDemoStringFormat1;

				case TFlxReadingOrder.LeftToRight:
					return pdfDemoStringFormat1;

				case TFlxReadingOrder.RightToLeft:
					return pdfDemoStringFormatReversed;

				default:
                    return pdfDemoStringFormat1;
			}
		}

		/// <summary>
		/// Nesting depth of StructComplex calls; only the outermost call and its matching
		/// AddDelegate do real work.
		/// </summary>
		int saveCount;
		public override void StructComplex()
		{
			saveCount += 1;
			// Nested calls only bump the counter, so the states and string formats are created
			// once per outermost pair.
			if (saveCount > 1) return;

			// Two states are pushed here and AddDelegate pops exactly two, so the stack is
			// balanced across the pair.
			IsDeleted();
			IsDeleted();
			base.StructComplex();

			using(var sf = StringFormat.GenericTypographic)
			{
				// A clone is modified because the shared GenericTypographic instance must not
				// change; the using only disposes the copy it returned.
				pdfDemoStringFormat1 = (StringFormat)sf.Clone();
				try
				{
					pdfDemoStringFormat1.Alignment = StringAlignment.Near; //Justify would lead to wrong positioning when combined with other strings.
					pdfDemoStringFormat1.Trimming = StringTrimming.None;
					pdfDemoStringFormat1.FormatFlags |= StringFormatFlags.NoClip | StringFormatFlags.MeasureTrailingSpaces;
					// Clearing LineLimit together with NoClip lets a partly visible last line
					// still be drawn.
					pdfDemoStringFormat1.FormatFlags &= ~StringFormatFlags.LineLimit;
					// Far line alignment makes the y passed to DrawString the bottom of the text
					// box rather than its top.
					pdfDemoStringFormat1.LineAlignment = StringAlignment.Far;
					
				}
				catch
				{
					pdfDemoStringFormat1.Dispose();
					pdfDemoStringFormat1 = null;
					throw;
				}

				
				// Cloned after the base format is set up, so both formats share every setting
				// except the direction flag.
				pdfDemoStringFormatReversed = (StringFormat)pdfDemoStringFormat1.Clone();
				try
				{
					pdfDemoStringFormatReversed.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
				}
				catch
				{
					pdfDemoStringFormatReversed.Dispose();
					pdfDemoStringFormatReversed = null;
					throw;
				}
			}
		}

		public override void AddDelegate()
		{
			saveCount -= 1;
            // Returns while an outer StructComplex is still open; with unbalanced calls the
            // counter can go negative and the cleanup below runs again.
            if (saveCount > 0) return;

			base.AddDelegate();
			
			if (Graphics != null)
			{
				// Pops the two states pushed in StructComplex, in reverse order.
				PutContentType();
				PutContentType();
			}
			
			if (pdfDemoStringFormat1 != null) pdfDemoStringFormat1.Dispose();
			pdfDemoStringFormat1 = null;

			if (pdfDemoStringFormatReversed != null) pdfDemoStringFormatReversed.Dispose();
			pdfDemoStringFormatReversed = null;
		}


		/// <summary>
		/// Returns the inner clip bounding box of the graphics in pixels.
		/// </summary>
		public override TUIRectangle DebuggerCore
		{
			get { return (TUIRectangle)Graphics.ClipBounds; }
		}

		/// <summary>
		/// Rotates in degrees counterclockwise.
		/// </summary>
		/// <param name="x">X-coordinate of point used for rotation.</param>
		/// <param name="y">Y-coordinate of point used for rotation.</param>
		/// <param name="degrees">Degrees to rotate counterclockwise.</param>
		public override void AllTaskGroups(double x, double y, double degrees)
		{
			// Nothing is rotated when this check reports true for the pivot point.
			if (AnonymousType.NDCTest1(x, y)) return;

			using (Matrix matrix = Graphics.Transform)
			{
				// The angle is negated because GDI+ measures positive angles clockwise with y
				// pointing down, while this method rotates counterclockwise. Prepend applies the
				// rotation in local coordinates, before the existing transform.
				matrix.RotateAt((float)(-degrees), new PointF((float)x, (float)y), MatrixOrder.Prepend);
				Graphics.Transform = matrix;
			}

		}

		/// <summary>
		/// Scales using rotx, roty as the origin.
		/// </summary>
		/// <param name="rotx">X-coordinate of the origin.</param>
		/// <param name="roty">Y-coordinate of the origin.</param>
		/// <param name="x">Scale factor for x-coordinate.</param>
		/// <param name="y">Scale factor for y-coordinate</param>
		public override void SerializeType(double rotx, double roty, double x, double y)
		{
			// Prepended operations run on a point in reverse order: first move by -rot, then
			// scale, then move back by +rot, so (rotx, roty) stays fixed. Example: origin (10,0),
			// scale 2: point (15,0) becomes (5,0), then (10,0), then (20,0).
			using (Matrix matrix = Graphics.Transform)
			{
				matrix.Translate((float) rotx, (float) roty, MatrixOrder.Prepend);
				matrix.Scale((float)x, (float)y, MatrixOrder.Prepend);
				matrix.Translate((float) (-rotx), (float) (-roty), MatrixOrder.Prepend);
                Graphics.Transform = matrix;
			}
		}

		/// <summary>
		/// Scales using 0,0 as the origin.
		/// </summary>
		/// <param name="x">Scale factor for x-coordinate.</param>
		/// <param name="y">Scale factor for y-coordinate</param>
		public override void GetHandler(double x, double y)
		{
			using (Matrix matrix = Graphics.Transform)
			{
				
				matrix.Scale((float)x, (float)y, MatrixOrder.Prepend);
				Graphics.Transform = matrix;
			}
		}

		/// <summary>
		/// Transforms a point using the current transform for this context.
		/// </summary>
		/// <param name="point">Point to transform.</param>
		/// <returns>The transformed point.</returns>
		public override TPointF CreateJObject([DataBag] TPointF point)
		{
			// The point may be adjusted in place by this helper before transforming it.
			AnonymousType.GetIPEndPoint(ref point);
			using (Matrix matrix = Graphics.Transform)
			{
				// Elements are [m11, m12, m21, m22, dx, dy]; x' = m11*x + m21*y + dx and y' =
				// m12*x + m22*y + dy.
				var elements = matrix.Elements;

				return new TPointF(elements[0] * point.X + elements[2] * point.Y + elements[4],
					elements[1] * point.X + elements[3] * point.Y + elements[5]);
			}
		}

		/// <summary>
		/// Returns the current transform.
		/// </summary>
		/// <returns>An array of double elements representing the current world transform.</returns>
		public override double[] CreateIterator()
		{
			using (Matrix matrix = Graphics.Transform)
			{
				return WarpData.AsCombination(matrix.Elements);
			}
		}

		/// <summary>
		/// Saves the context.
		/// </summary>
		public override void IsDeleted()
		{
			// Graphics.Save captures transform and clip; the token is needed to restore that exact
			// state.
			_state.Push(Graphics.Save());
		}

		/// <summary>
		/// Restores the last state saved using Save.
		/// </summary>
		public override void PutContentType()
		{
			// Throws InvalidOperationException if nothing was saved.
			Graphics.Restore(_state.Pop());
		}

	
		public override void AsToggleValue(HomeView sqlString, TUIFont font, TUITextDecoration deco, TUIBrush brush,
            ref double xLeft, double yTop, bool firstLine, double orgLeft, SourceFoo  forCustomProcedure)
		{
			if (AnonymousType.NDCTest1(xLeft, yTop)) return;

            // Newlines become '\0' so GDI+ does not break the text onto a new line, while the
            // string length, and so any chunk offsets, stay the same.
            var replaced = sqlString.SEMICOLON.Value.Replace('\n', '\0');
            var textOrder = sqlString.InsertUser();
			// xLeft is advanced by the text width here, so the caller's position is updated even
			// if nothing is drawn later.
			double startPointOfs = GetStartPoint(replaced, font, ref xLeft, yTop, firstLine, orgLeft, textOrder, forCustomProcedure);

			DrawString(font, deco, brush, yTop, replaced, textOrder, startPointOfs);
		}

		private double GetStartPoint(string value, TUIFont font, ref double xLeft, double yTop, bool firstLine, double orgLeft,
            TFlxReadingOrder textOrder, SourceFoo  forCustomProcedure)
		{
			double ret = xLeft;
			if (firstLine)
			{
				double lastPointOfs;
                HomeView sql = new HomeView((TRichString)value, textOrder);
				
				// Only the first line advances xLeft; other lines leave it unchanged.
				lastPointOfs = TransformFor(sql, font, new TPointF(xLeft, yTop), forCustomProcedure).Width;

				// Right to left text advances toward smaller x.
				if (textOrder == TFlxReadingOrder.RightToLeft) 
					xLeft = xLeft - lastPointOfs;
				else 
					xLeft = xLeft + lastPointOfs;
			}

			// For right to left text the draw start is the original xLeft plus orgLeft; otherwise
			// it is the original xLeft, measured before the advance above.
			if (textOrder == TFlxReadingOrder.RightToLeft)
				return ret + orgLeft;
			else
				return ret;
		}

		/// <summary>
		/// Returns the width signed according to the reading order.
		/// </summary>
		/// <param name="previousWidth">Width to adjust.</param>
		/// <param name="textOrder">Reading order of the text.</param>
		/// <returns>The width, negated for right to left text.</returns>
		public override double ShowAuth(double previousWidth, TFlxReadingOrder textOrder)
		{
			if (textOrder == TFlxReadingOrder.RightToLeft)
				return -previousWidth;
			else
				return previousWidth;
		}
		
		public override void FindType(HomeView text, TUIFont font, TUITextDecoration deco, TUIPen outlinePen, TUIBrush textBrush,
            ref double x, double y, bool firstLine, double orgLeft, SourceFoo  forCustomProcedure)
		{
			if (AnonymousType.NDCTest1(x, y)) return;

            var replaced = text.SEMICOLON.Value.Replace('\n', '\0');
            var textOrder = text.InsertUser();
            double startPointOfs = GetStartPoint(replaced, font, ref x, y, firstLine, orgLeft, textOrder, forCustomProcedure);
			// Fill and outline are independent: either may be null, and with both the outline is
			// drawn over the filled text.
			if (textBrush != null)
			{
				DrawString(font, deco, textBrush, y, replaced, textOrder, startPointOfs);
			}
			if (outlinePen != null)
			{
				using (GraphicsPath path = new GraphicsPath())
				{
					// The outline path takes the decoration styles directly, since AddString has
					// no Font object to carry underline or strikeout.
					path.AddString(replaced,
                        ((TGdipUIFont)font).FontFamily, (int)(font.Style) | (int)GetDecorationStyle(deco), (float)font.SizeInPoints, new PointF((float)startPointOfs, (float)y),
						GetStringFormat(textOrder));
					Graphics.DrawPath(((TGdipUIPen)outlinePen).Handle, path);
				}
			}
		}

		private void DrawString(TUIFont font, TUITextDecoration deco, TUIBrush textBrush, double yTop, string value, TFlxReadingOrder textOrder
            , double startPointOfs)
		{
		    Font modifiedFont = null;
            
            var fontHandle= ((TGdipUIFont)font).Handle;
			try
			{
                // May return the same Font as fontHandle when there is no decoration; the finally
                // block relies on that to avoid disposing a font it does not own.
                modifiedFont = GetDecoratedFont(fontHandle, deco); 

				int strLen = value.Length;
				if (strLen <= MaxChunkLength)
				{
					Graphics.DrawString(value, modifiedFont, ((IGdipUIBrush)textBrush).Handle, (float)startPointOfs, (float)yTop,
						GetStringFormat(textOrder));
				}
				else
				{
					int pos = 0;
					double nextPos = 0;
					// Each chunk is drawn after the summed widths of the earlier chunks, so the
					// pieces read as one string. Widths are measured at origin 0,0, which only the
					// width of the result uses.
					while (pos < strLen)
					{
						int subLen = PowerSetting.BogusOneInput(value, pos, strLen, MaxChunkLength);
						string sub = value.Substring(pos, subLen);
						TUISize size = (TUISize)Graphics.MeasureString(sub, modifiedFont, new PointF(0, 0), GetStringFormat(textOrder));
                        Graphics.DrawString(sub, modifiedFont, ((IGdipUIBrush)textBrush).Handle, (float)(startPointOfs + nextPos), (float)yTop,
						GetStringFormat(textOrder));
						nextPos += size.Width;
						pos += subLen;
					}
				}
			}
			finally
			{
				// Only a font created by GetDecoratedFont is disposed here; the caller's font
				// stays alive.
				if (modifiedFont != null && modifiedFont != fontHandle) modifiedFont.Dispose();
			}
		}

		/// <summary>
		/// Measures the size of a string.
		/// </summary>
		/// <param name="sqlString">String to measure</param>
		/// <param name="font">Font to use when measuring the string.</param>
		/// <param name="point">Coordinates.</param>
		/// <returns>Size of the string.</returns>
		public override TUISize TransformFor(HomeView sqlString, TUIFont font, TPointF point, SourceFoo forCustomProcedure)
		{
			AnonymousType.GetIPEndPoint(ref point);
            
            var replaced = sqlString.SEMICOLON.Value.Replace('\n', '\0');
			return StringSize(Graphics, replaced, ((TGdipUIFont)font).Handle, new PointF((float)point.X, (float)point.Y), GetStringFormat(sqlString.InsertUser())); 
		}
		
		/// <summary>
		/// Measures the size of a string at 0,0.
		/// </summary>
		/// <param name="sqlString">String to measure</param>
		/// <param name="font">Font to use when measuring the string.</param>
		/// <returns>Size of the string.</returns>
		public override TUISize ResolveBase(HomeView sqlString, TUIFont font, SourceFoo forCustomProcedure)
		{
            // Empty text is measured as HomeView.SZARRAY so the height matches a non-empty line;
            // the width is then forced to 0.
            if (string.IsNullOrEmpty((string)sqlString.SEMICOLON)) 
            {
                TUISize ret = SmartFormat(HomeView.SZARRAY, font, forCustomProcedure); //to get more consistent measurements.
                ret.Width = 0;
                return ret;
            }
			return SmartFormat(sqlString, font, forCustomProcedure); 
		}

		public override TUISize SmartFormat(HomeView str, TUIFont font, SourceFoo forCustomProcedure)
		{
            var replaced = str.SEMICOLON.Value.Replace('\n', '\0');
            return StringSize(this.Graphics, replaced, ((TGdipUIFont)font).Handle, new PointF(0,0), GetStringFormat(str.InsertUser()));
		}


		/// <summary>
		/// Measures the size of a string.
		/// </summary>
		/// <param name="graph">Graphics used to measure.</param>
		/// <param name="str">String to measure</param>
		/// <param name="font">Font to use when measuring the string.</param>
		/// <param name="point">Coordinates.</param>
		/// <param name="sf">String format used when measuring.</param>
		/// <returns>Size of the string.</returns>
		public static TUISize StringSize(Graphics graph, string str, Font font, PointF point, StringFormat sf)
		{
			int strLen = str.Length;
			if (strLen <= MaxChunkLength)
			{
				TUISize z = (TUISize)graph.MeasureString(str, font, point, sf);
				return z;
			}
		
			// Chunk widths are summed and the height is the tallest chunk. Example: chunks 400x12
			// and 350x14 give 750x14.
			TUISize ret = new TUISize();
			int pos = 0;
			while (pos < strLen)
			{
				int subLen = PowerSetting.BogusOneInput(str, pos, strLen, MaxChunkLength);
				string sub = str.Substring(pos, subLen);
				TUISize size = (TUISize)graph.MeasureString(sub, font, point, sf);
				ret.Width += size.Width;
				if (size.Height > ret.Height) ret.Height = size.Height;
			
				pos += subLen;
			}

			return ret;
		}
		private Font GetDecoratedFont(Font f, TUITextDecoration deco)
		{
			if (deco.IsEmpty) return f;
			// Adds underline or strikeout to the font's existing style; the new Font must be
			// disposed by the caller.
			return new Font(f, f.Style | GetDecorationStyle(deco));
		}

		private FontStyle GetDecorationStyle(TUITextDecoration deco)
		{
			FontStyle result;
			result = 0;

			if (deco.Underline != 0) result = result | FontStyle.Underline;
			if (deco.Strikeout != 0) result = result | FontStyle.Strikeout;

			return result; 
		}

		/// <summary>
		/// Returns the height of a font below the baseline.
		/// </summary>
		/// <param name="font">Font to get the height of.</param>
		/// <returns>Height of the font below the baseline, in pixels.</returns>
		public override double UpdateFoldings(TUIFont font)
		{
			return font.FontDescent();
		}
		
		/// <summary>
		/// Returns the height of a font (distance between 2 consecutive rows), in pixels
		/// </summary>
		/// <param name="font"></param>
		/// <returns></returns>
		public override double AddUsing(TUIFont font)
		{
			return font.FontLinespacing();
		}

		/// <summary>
		/// Draws a series of line segments that connect an array of points.
		/// </summary>
		/// <param name="pen">A bag containing information about the pen used to draw the lines.</param>
		/// <param name="points">An array of TBPointF structures that represent the vertices of the lines to be drawn.</param>
		public override void DatePartial(TUIPen pen, TPointF[] points)
		{
			// At least two points are needed to draw a line.
			if (pen == null || points == null || points.Length <= 1) return;

			PointF[] pts = WarpData.SetProcedures(points);
			if (pts == null) return;

			Graphics.DrawLines(((TGdipUIPen)pen).Handle, pts);
		}
	

		/// <summary>
		/// Turns negative sizes into positive ones by moving the origin. Example: x=10, width=-4
		/// becomes x=6, width=4.
		/// </summary>
		internal static void TestMySql51(ref double x, ref double y, ref double width, ref double height)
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

		/// <summary>
		/// Fills a rectangle.
		/// </summary>
		/// <param name="brush">A bag containing information about the brush used to fill the rectangle.</param>
		/// <param name="rectangle">Rectangle to fill</param>
		public override void LengthIs2(TUIBrush brush, [DataBag] TUIRectangle rectangle)
		{
			rectangle.MakePositive();
			if (AnonymousType.TestCredential(ref rectangle)) return;

			if (brush != null)
			{
				Graphics.FillRectangle((((IGdipUIBrush)brush).Handle), (RectangleF)rectangle);
			}
		}

		/// <summary>
		/// Fills a rectangle or sets the clipping region, according to the selected clipping style.
		/// </summary>
		/// <param name="brush">Brush used to fill the rectangle. When null, nothing is done.</param>
		/// <param name="rectangle">Rectangle to fill or used to set the clipping region.</param>
		/// <param name="style">Tells if the rectangle must be filled or clipped.</param>
		public override void SelectToken(TUIBrush brush, [DataBag] TUIRectangle rectangle, TClippingStyle style)
		{
			rectangle.MakePositive();
			if (AnonymousType.TestCredential(ref rectangle)) return;
			
			if (brush == null) return;
				
			// Replace fills; Include and Exclude only change the clip and never paint with the
			// brush. A null brush skips the clip change too.
			if (style == TClippingStyle.Replace)
			{
				Graphics.FillRectangle(((IGdipUIBrush)brush).Handle, (RectangleF)rectangle);
			}
			else
			{
				using (GraphicsPath path = new GraphicsPath())
				{
					path.AddRectangle((RectangleF)rectangle);

					switch (style)
					{	
						case TClippingStyle.Exclude:
							Graphics.SetClip(path, CombineMode.Exclude);
							break;

						case TClippingStyle.Include:
							// Include unions the rectangle into the current clip.
							Graphics.SetClip(path, CombineMode.Union);
							break;
					}
				}
				
			}
		}

		/// <summary>
		/// Fills a rectangle specified by coordinates and dimensions.
		/// </summary>
		/// <param name="brush">A bag containing information about the brush used to fill the rectangle.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the rectangle to fill.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the rectangle to fill.</param>
		/// <param name="width">Width of the rectangle to fill.</param>
		/// <param name="height">Height of the rectangle to fill.</param> 
		public override void IDString(TUIBrush brush, [DataBag] double x, [DataBag] double y, [DataBag] double width, [DataBag] double height)
		{
			TestMySql51(ref x, ref y, ref width, ref height); 

			if (AnonymousType.TryGetResult(ref x, ref y, ref width, ref height)) return;

			if (brush != null)
			{
				Graphics.FillRectangle(((IGdipUIBrush)brush).Handle, (float)x, (float)y, (float)width, (float)height);
			}
		}

		/// <summary>
		/// Draws a rectangle specified by coordinates and dimensions.
		/// </summary>
		/// <param name="pen">Pen that determines the color, width, and style of the rectangle.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the rectangle to fill.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the rectangle to fill.</param>
		/// <param name="width">Width of the rectangle to fill.</param>
		/// <param name="height">Height of the rectangle to fill.</param> 
		public override void GetArrayRank(TUIPen pen, [DataBag] double x, [DataBag] double y, [DataBag] double width, [DataBag] double height)
		{
			TestMySql51(ref x, ref y, ref width, ref height); 

			if (AnonymousType.TryGetResult(ref x, ref y, ref width, ref height)) return;

			if (pen == null) return;

			Graphics.DrawRectangle(((TGdipUIPen)pen).Handle, (float)x, (float)y, (float)width, (float)height);
		}

		/// <summary>
		/// Fills and draws a rectangle specified by coordinates and dimensions.
		/// </summary>
		/// <param name="borderPen">Pen that determines the color, width, and style of the rectangle.</param>
		/// <param name="fillBrush">A bag containing information about the brush used to fill the rectangle.</param>
		/// <param name="x">The x-coordinate of the upper-left corner of the rectangle to fill.</param>
		/// <param name="y">The y-coordinate of the upper-left corner of the rectangle to fill.</param>
		/// <param name="width">Width of the rectangle to fill.</param>
		/// <param name="height">Height of the rectangle to fill.</param> 
		public override void CheckFindArgs(TUIPen borderPen, TUIBrush fillBrush, [DataBag] double x, [DataBag] double y, [DataBag] double width, [DataBag] double height)
		{
			TestMySql51(ref x, ref y, ref width, ref height); 

			if (AnonymousType.TryGetResult(ref x, ref y, ref width, ref height)) return;

			if (fillBrush != null)
			{
				Graphics.FillRectangle(((IGdipUIBrush)fillBrush).Handle, (float)x, (float)y, (float)width, (float)height);
			}

			if (borderPen != null)
			{
				Graphics.DrawRectangle(((TGdipUIPen)borderPen).Handle, (float)x, (float)y, (float)width, (float)height);
			}
		}

		/// <summary>
		/// Fills, draws or clips a polygon reading its values from an array of TEvenOddPoint arrays.
		/// </summary>
		/// <param name="pen">A bag containing information about the pen used to draw the polygon.</param>
		/// <param name="brush">A bag containing information about the brush used to fill the polygon.</param>
		/// <param name="points">Points defining the polygon.</param> 
		/// <param name="style">Tells if the polygon must be filled, clipped or drawn.</param> 
		/// <remarks>When drawing the lines, the last point is not connected with the first.</remarks>
		public override void TestRequired(TUIPen pen, TUIBrush brush, TPointF[][] points, bool[] end, TClippingStyle style)
		{
			if (points == null || points.Length < 1) return;
			// The brush also gates clipping: with a null brush, Include and Exclude do nothing.
			if (brush != null)
			{
				using (GraphicsPath path = new GraphicsPath())
				{
					// end must have at least as many entries as points; end[i] closes figure i.
					AddBezierFigures(points, path, end);

					// Returning here also skips the pen outline below.
					if (path.PointCount == 0) return;
					switch (style)
					{
						case TClippingStyle.Include:
							Graphics.SetClip(path, CombineMode.Union);
							break;
						case TClippingStyle.Exclude:
							Graphics.SetClip(path, CombineMode.Exclude);
							break;
						default:
							Graphics.FillPath(((IGdipUIBrush)brush).Handle, path);
							break;
					}				
				}
			}

			// Outlines are drawn only in Replace mode; clipping calls never stroke.
			if (pen != null && style == TClippingStyle.Replace)
			{
				using (GraphicsPath path = new GraphicsPath())
				{
					AddBezierFigures(points, path, end);

					if (path.PointCount == 0) return;
					Graphics.DrawPath(((TGdipUIPen)pen).Handle, path);	
				}
			}
		}

		private static void AddBezierFigures(TPointF[][] points, GraphicsPath result, bool[] end)
		{
			for (int i = 0; i < points.Length; i++)
			{
				PointF[] pts = GetBezierPoints(ref points[i]);
				if (pts != null)
				{
					result.StartFigure();
					result.AddBeziers(pts);
					if (end[i]) result.CloseFigure();
				}
			}
		}

		private static PointF[] GetBezierPoints(ref TPointF[] points)
		{
			if (points == null || points.Length == 0) return null;
			// AddBeziers needs 4 + 3n points, so other counts are padded by repeating the last
			// point. Examples: 2 points become 4, 5 or 6 become 7, and 8 becomes 10.
			if (points.Length < 4 || (points.Length - 4) % 3 != 0)
			{
				int numpoints = 4;
				if (points.Length > numpoints)
					numpoints = 7 + (points.Length - 5) / 3 * 3;
				
				TPointF[] newpoints = new TPointF[numpoints];
				Array.Copy(points, newpoints, points.Length);
                for (int k = points.Length; k<numpoints; k++) newpoints[k] = points[points.Length - 1]; 
				
				points = newpoints;
			}

			return WarpData.SetProcedures(points);
		}

		/// <summary>
		/// Fills, draws or clips a polygon.
		/// </summary>
		/// <param name="pen">A bag containing information about the pen used to draw the polygon.</param>
		/// <param name="brush">A bag containing information about the brush used to fill the polygon.</param>
		/// <param name="points">Points defining the polygon.</param> 
		/// <param name="style">Tells if the polygon must be filled, clipped or drawn.</param> 
		/// <remarks>When drawing the lines, the last point is connected with the first.</remarks>
		public override void AcquireToken(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle style)
		{
			PointF[] pts = WarpData.SetProcedures(points);
			if (pts == null) return;

			if (brush != null)
			{
				// A null brush skips clipping as well as filling.
				if (style == TClippingStyle.Replace)
				{
					Graphics.FillPolygon(((IGdipUIBrush)brush).Handle, pts);
				}
				else
				{
					using (GraphicsPath path = new GraphicsPath())
					{
						path.AddLines(pts);
						switch (style)
						{
							case TClippingStyle.Exclude:
								Graphics.SetClip(path, CombineMode.Exclude);
								break;
							case TClippingStyle.Include:
								Graphics.SetClip(path, CombineMode.Union);
								break;
						}
					}
				}
			}
			// Closing the polygon is done by DrawPolygon, which joins the last point to the first.
			if (pen != null && style == TClippingStyle.Replace) Graphics.DrawPolygon(((TGdipUIPen)pen).Handle, pts);
		}

		/// <summary>
		/// Draws an Image, Metafile, or WMF to the graphics object.
		/// </summary>
		/// <param name="image">The Image object to draw.</param>
		/// <param name="destRect">Destination rectangle.</param>
		/// <param name="srcRect">Source rectangle.</param>
		public override void TestAlias(TUIImage image, [DataBag] TUIRectangle destRect, [DataBag] TUIRectangle srcRect, long transparentColor, int brightness, 
            int contrast, int gamma, TUIColor grayScale, Stream pictureImage, Stream maskImage)
		{
			if (AnonymousType.TestCredential(ref srcRect)) return;
			if (AnonymousType.TestCredential(ref destRect)) return;
			if (image.Height <= 0 || image.Width <= 0) return;
			
			// 65536 is the neutral contrast value; any other value, or a nonzero brightness or
			// gamma or a gray color, sends the image through the attribute path.
			bool adjustImage = brightness != 0 || contrast != 65536 || gamma != 0 || grayScale != TUIColor.Empty;
			ImageAttributes attr = null;
			try
			{
				
				if (transparentColor != -1)
				{
					long tc = transparentColor;
					// The low byte is red, the next green and the next blue; -1 means no
					// transparent color.
					Color c = Color.FromArgb((int)(tc & 0xFF), (int)((tc & 0xFF00) >> 8), (int)((tc & 0xFF0000) >> 16));
                    
					attr = new ImageAttributes();
					// Using the same low and high color makes only that exact color transparent.
					attr.SetColorKey(c, c);
				}

				if (gamma != 0) 
				{
					if (attr == null) attr = new ImageAttributes();
					// Gamma is a 16.16 fixed-point value. Example: 98304/65536 = 1.5.
					attr.SetGamma((float)(uint)gamma/65536);
				}

				// The direct draw is used only when the whole source image is drawn with no
				// attributes.
				if (!adjustImage && 
					srcRect.Top == 0 && srcRect.Left == 0 &&
					srcRect.Width == image.Width && srcRect.Height == image.Height &&
					attr == null)
				{
					bool wmf = false;
					try
					{
						Graphics.DrawImage((((TGdipUIImage)image).Handle), (RectangleF)destRect);
					}
					catch (ExternalException ex) //Bad metafiles can't be drawn directly, so they are rasterized.
					{
						// The failure is traced, then drawing is retried with a rasterized copy.
						if (FlexCelTrace.IsLeaf) FlexCelTrace.SetCursor(new TRenderMetafileError(ex.Message));
						wmf = true;
					}
					if (wmf)
					{
						using (Image img =TGdipUIImage.RasterizeWMF((((TGdipUIImage)image).Handle)))
						{
							Graphics.DrawImage(img, (RectangleF)destRect);
							return;
						}
					}
				}
				else 
				{
					Image img = (((TGdipUIImage)image).Handle);
					try
					{
						// Metafiles, and images with no known format, are rasterized before
						// cropping and color adjustment.
						if (image.RawFormat == TXlsImgType.Wmf || image.RawFormat == 0)
							img = TGdipUIImage.RasterizeWMF((((TGdipUIImage)image).Handle));
						
						if (adjustImage)
						{
							// A gray color takes priority: brightness and contrast are not applied
							// when grayScale is set.
							if (grayScale != TUIColor.Empty)
							{
								TGdipUIImage.MakeImageGray(ref attr, grayScale);
							}
							else
							{
								TGdipUIImage.AdjustImage(ref attr, brightness, contrast);
							}
						}
						
							// The three points are the upper-left, upper-right and lower-left
							// corners of the destination; GDI+ infers the fourth.
							Graphics.DrawImage(img,
								new PointF[]
									{
										new PointF((float)destRect.Left, (float)destRect.Top),
										new PointF((float)destRect.Right, (float)destRect.Top),
										new PointF((float)destRect.Left, (float)destRect.Bottom)
									}, (RectangleF)srcRect, GraphicsUnit.Pixel, attr);
						
					}
					finally
					{
						// Only a rasterized copy is disposed; the image's own handle belongs to
						// the image.
						if (img != ((TGdipUIImage)image).Handle) img.Dispose();
					}
				}
			}
			finally
			{
				if (attr != null) attr.Dispose();
			}
		}

		/// <summary>
		/// Draws a line connecting two points specified by coordinate pairs.
		/// </summary>
		/// <param name="pen">A bag containing  information about Pen that determines the color, width and style of the line.</param>
		/// <param name="x1">The x-coordinate of the first point to connect.</param>
		/// <param name="y1">The y-coordinate of the first point to connect.</param>
		/// <param name="x2">The x-coordinate of the second point to connect.</param>
		/// <param name="y2">The y-coordinate of the second point to connect.</param>
		public override void ModifyStack(TUIPen pen, [DataBag] double x1, [DataBag] double y1, [DataBag] double x2, [DataBag] double y2)
		{
			// The endpoints are passed through this helper before the pen check, so they are
			// processed even when nothing is drawn.
			AnonymousType.ItemQuestion3(ref x1, ref y1);
			AnonymousType.ItemQuestion3(ref x2, ref y2);

			if (pen == null) return;
			Graphics.DrawLine(((TGdipUIPen)pen).Handle, (float)x1, (float)y1, (float)x2, (float)y2);
		}
		
		
		/// <summary>
		/// Adds the specific rectangle to the clipping region.
		/// </summary>
		/// <param name="rect">Rectangle to add to the clipping region.</param>
		public override void ExitProcess([DataBag] TUIRectangle rect)
		{
			AnonymousType.TestCredential(ref rect);
			// Union adds to the existing clip, so it can only grow until Percent1 or GetBlendOp
			// resets it.
			Graphics.SetClip((RectangleF)rect, CombineMode.Union);
		}

       
		/// <summary>
		/// Sets the clipping region to the specific rectangle.
		/// </summary>
		/// <param name="rect">Rectangle to use to set the clipping region.</param>
		public override void Percent1([DataBag] TUIRectangle rect)
		{
			AnonymousType.TestCredential(ref rect);
			Graphics.SetClip((RectangleF)rect, CombineMode.Replace);
		}

		/// <summary>
		/// Restores the clipping region to be infinite.
		/// </summary>
        public override void GetBlendOp()
		{
			Graphics.ResetClip();
        }

		/// <summary>
		/// Returns true if we are printing or capturing emf. Otherwise false. Used to tune behavior in printing and screen.
		/// </summary>
		public override bool EmptySubject
		{
			// Always false for this surface.
			get { return false; }
		}					
	}
	#endregion
}
