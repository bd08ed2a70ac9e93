/*
 * Renders drawing calls onto a GDI+ Graphics object. LiftedOperator turns its methods into
 * transform changes, clip changes, and text, shape and image drawing. Many of them first pass
 * coordinates through LineEndingMode and skip the drawing when that check returns true. Its
 * default brushes, pen and text format live between paired HeadTags and GetDouble calls, and saved
 * graphics states sit on a stack that restores must mirror. Target1 converts point, colour, matrix
 * and blend data between the T types and System.Drawing, and ExceptionJob turns a GDI+ Blend into
 * colour stops. AddSeats creates a bitmap whose Graphics works in points, hands out views over
 * that Graphics, and finally releases the bitmap as an image.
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
	/// <summary>
	/// Drawing surface over one Graphics object that it does not create or dispose. All state
	/// changes (transform, clip, saved states) go straight to that shared Graphics.
	/// </summary>
	internal class LiftedOperator: ExpressionNode
	{
		private Graphics TheGraphics;
		private StringFormat TextFormat;
		/// <summary>
		/// Graphics states pushed by ProcessItems and popped by TestAndNull, so saves and restores
		/// nest last-in, first-out.
		/// </summary>
		private Stack<GraphicsState> AutoRestores;
		private TUIBrush UseBrush;
		private TUIBrush PenColor;
		private TUIPen CurrentPen;
		/// <summary>
		/// Nesting depth of HeadTags calls. The resources are built only when the depth goes from 0
		/// to 1 and released only when it returns to 0.
		/// </summary>
		private int BusyCount;
		internal LiftedOperator(Graphics TheGraphics)
		{
			this.TheGraphics = TheGraphics;
			AutoRestores = new Stack<GraphicsState>();
		}

		/// <summary>
		/// Only the outermost call creates the default black brush, white brush, black pen and text
		/// format; nested calls only raise the count.
		/// </summary>
		public void HeadTags()
		{
			BusyCount++;
			if (BusyCount > 1) return;
            UseBrush = TUISolidBrush.Create(Colors.Black); 
            PenColor = TUISolidBrush.Create(Colors.White); 
            CurrentPen = TUIPen.Create(Colors.Black);

			// The using block disposes the source format, so only the clone is kept for later
			// calls.
			using (StringFormat fmt = StringFormat.GenericTypographic)
			{
				TextFormat = (StringFormat)fmt.Clone();
				try
				{
					TextFormat.Alignment = StringAlignment.Near;
					TextFormat.Trimming = StringTrimming.None;
					// Trailing spaces count in measured widths, and text is not clipped to its
					// layout box.
					TextFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
					TextFormat.FormatFlags &= ~StringFormatFlags.LineLimit;
					// Far line alignment makes the point-based DrawString and MeasureString calls
					// lay text out against the far edge of the line instead of the near one.
					TextFormat.LineAlignment = StringAlignment.Far;
				}
				catch
				{
					// If configuring the clone fails, it is disposed and the field is cleared
					// before rethrowing, so no partly set up format is left behind.
					TextFormat.Dispose();
					TextFormat = null;
					throw;
				}
			}
		}

		/// <summary>
		/// Counterpart of HeadTags. Each field is null-checked and then cleared, so running the
		/// release more than once does not dispose an object twice.
		/// </summary>
		public void GetDouble()
		{
			BusyCount--;
			if (BusyCount > 0) return;
			if (UseBrush != null) UseBrush.Dispose();
			UseBrush = null;

			if (PenColor != null) PenColor.Dispose();
			PenColor = null;

			if (CurrentPen != null) CurrentPen.Dispose();
			CurrentPen = null;

			if (TextFormat != null) TextFormat.Dispose();
			TextFormat = null;
		}

		public TUIRectangle Requires
		{
			// Clip bounds expressed in the current world coordinates, so they change with the
			// transform.
			get { return (TUIRectangle)TheGraphics.ClipBounds; }
		}

		public void VariadicArgs3c(double X, double Y, double Angle)
		{
			if (LineEndingMode.NotEmptyGuid(ref X, ref Y)) return;
			// Graphics.Transform returns a copy, so the modified matrix must be assigned back to
			// take effect.
			using (Matrix m = TheGraphics.Transform)
			{
				// The angle is negated before RotateAt. Prepend makes the rotation act in local
				// coordinates, before the existing transform.
				m.RotateAt((float)-Angle, new PointF((float)X, (float)Y), MatrixOrder.Prepend);
				TheGraphics.Transform = m;
			}
		}

		public TPointF GetHypothesis(TPointF Point)
		{
			LineEndingMode.AsToggleValue(ref Point);
			using (Matrix m = TheGraphics.Transform)
			{
				float[] Elements = m.Elements;
				// Applies the affine matrix by hand. For elements [2,0,0,2,10,5], the point (3,4)
				// maps to (2*3+10, 2*4+5) = (16,13).
				return new TPointF(Elements[0] * Point.X + Elements[2] * Point.Y + Elements[4],
					Elements[1] * Point.X + Elements[3] * Point.Y + Elements[5]);
			}
		}

		public double[] PointInPolygon()
		{
			using (Matrix m = TheGraphics.Transform)
			{
				// Returns the six matrix elements (m11, m12, m21, m22, dx, dy) widened to double.
				return Target1.EndWritePages(m.Elements);
			}
		}

		public void TypesOf(double Sx, double Sy)
		{
			using (Matrix m = TheGraphics.Transform)
			{
				m.Scale((float)Sx, (float)Sy, MatrixOrder.Prepend);
				TheGraphics.Transform = m;
			}
		}

		/// <summary>
		/// Alias for ProcessItems; GetFunction is the matching alias for TestAndNull.
		/// </summary>
		public void UpsertMany()
		{
			ProcessItems();
		}
		public void GetFunction()
		{
			TestAndNull();
		}

		public void ProcessItems()
		{
			AutoRestores.Push(TheGraphics.Save());
		}

		public void TestAndNull()
		{
			// Stack.Pop throws on an empty stack, so every restore needs an earlier save.
			TheGraphics.Restore(AutoRestores.Pop());
		}

		public void SizeRequest(string Text, TUIFont Font, TUIBrush Brush, double X, double Y)
		{
			if (LineEndingMode.NotEmptyGuid(ref X, ref Y)) return;

			// Line feeds become '\0' so DrawString does not treat them as line breaks.
			Text = Text.Replace('\n', '\0');
			TheGraphics.DrawString(Text, ((TGdipUIFont)Font).Handle, ((IGdipUIBrush)Brush).Handle, (float)X, (float)Y, TextFormat);
		}

		public void SetIsRootClass(string Text, TUIFont Font, TUIPen Pen, TUIBrush Brush, double X, double Y)
		{
			if (LineEndingMode.NotEmptyGuid(ref X, ref Y)) return;
			Text = Text.Replace('\n', '\0');
			// The text is filled first and outlined afterwards, so the outline is drawn over the
			// fill.
			if (Brush != null) TheGraphics.DrawString(Text, ((TGdipUIFont)Font).Handle, ((IGdipUIBrush)Brush).Handle, (float)X, (float)Y, TextFormat);

			if (Pen != null)
			{
				using (GraphicsPath gp = new GraphicsPath())
				{
					TGdipUIFont GdipFont = (TGdipUIFont)Font;

					// The outline comes from a glyph path built from the font's family, style and
					// point size, using the same format as the fill.
					gp.AddString(Text, GdipFont.FontFamily, (int)Font.Style, (float)Font.SizeInPoints, new PointF((float)X, (float)Y), TextFormat);
					TheGraphics.DrawPath(((TGdipUIPen)Pen).Handle, gp);
				}
			}
		}


		public TUISize PrepareText(string Text, TUIFont Font, TPointF Point)
		{
			LineEndingMode.AsToggleValue(ref Point);
			return (TUISize)TheGraphics.MeasureString(Text, ((TGdipUIFont)Font).Handle, new PointF((float)Point.X, (float)Point.Y), TextFormat);
		}

		public TUISize AppendRow(string Text, TUIFont Font)
		{
			// Empty or null text is measured as "Mg" and its width is set to 0, so it still
			// reports a line height.
			if (Text == null || Text.Length == 0)
			{
				TUISize Ret = GetVimCatalog("Mg", Font);
				Ret.Width = 0;
				return Ret;
			}

			return GetVimCatalog(Text, Font);
		}

		public TUISize GetVimCatalog(string Text, TUIFont Font)
		{
			return (TUISize)TheGraphics.MeasureString(Text, ((TGdipUIFont)Font).Handle, new PointF(0, 0), TextFormat);
		}

		public double LoadGuidStream(TUIFont Font1)
		{
			TGdipUIFont Font = (TGdipUIFont)Font1;
			FontFamily ff = Font.FontFamily;
			float LineSpacing = ff.GetLineSpacing(Font.NativeStyle);
			int Descent = ff.GetCellDescent(Font.NativeStyle);
			// Scales the family's descent from design units to drawing units. For example, a
			// height of 15, line spacing of 2000 and descent of 400 give 15/2000*400 = 3.
			return Font.GetHeight(TheGraphics) / LineSpacing * Descent;
		}

		public double CompleteRaw(TUIFont Font1)
		{
			TGdipUIFont Font = (TGdipUIFont)Font1;
			FontFamily ff = Font.FontFamily;
			float LineSpacing = ff.GetLineSpacing(Font.NativeStyle);
			float Ascent = ff.GetCellAscent(Font.NativeStyle);
			float Descent = ff.GetCellDescent(Font.NativeStyle);

			// Leading is the part of the line spacing not taken by ascent or descent. For example,
			// 2300-1800-400 = 100 design units, which at height 23 becomes 23/2300*100 = 1.
			double Leading = LineSpacing - Descent - Ascent;
			return Font.GetHeight(TheGraphics) / LineSpacing * Leading;
		}

		public void ExpandPath(TUIPen Pen, TPointF[] Points)
		{
			// A polyline needs at least two points; with fewer, or with no pen, nothing is drawn.
			if (Pen == null || Points == null || Points.Length <= 1) return;
			PointF[] Usep = Target1.SetAttributes(Points);
			if (Usep == null) return;
			TheGraphics.DrawLines(((TGdipUIPen)Pen).Handle, Usep);
		}

		/// <summary>
		/// Turns a negative width (Right) or height (Bottom) positive and moves the origin back by
		/// it, keeping the same area. For example, Left 10 with width -4 becomes Left 6 with width
		/// 4.
		/// </summary>
		internal static void IsPost(ref double Left, ref double Top, ref double Right, ref double Bottom)
		{
			if (Right < 0)
			{
				Right = -Right;
				Left -= Right;
			}

			if (Bottom < 0)
			{
				Bottom = -Bottom;
				Top -= Bottom;
			}
		}

		/// <summary>
		/// MakePositive runs before the ProcessDefault check, so the check sees the normalized
		/// rectangle.
		/// </summary>
		public void FindVariable(TUIBrush Brush, TUIRectangle Rectangle) 
		{
			Rectangle.MakePositive();
			if (LineEndingMode.ProcessDefault(ref Rectangle)) return;
			if (Brush == null) return;

			TheGraphics.FillRectangle(((IGdipUIBrush)Brush).Handle, (RectangleF)Rectangle);
		}

		public void AsFailed(TUIBrush Brush, TUIRectangle Rectangle, TClippingStyle ClippingStyle)
		{
			Rectangle.MakePositive();
			if (LineEndingMode.ProcessDefault(ref Rectangle)) return;

			// A null brush returns before any clipping, so the clip styles only take effect when a
			// brush is supplied.
			if (Brush == null) return;

			// With no clip style the rectangle is filled. Otherwise nothing is painted, and the
			// rectangle is removed from the clip (Exclude) or intersected with it (Include).
			if (ClippingStyle == TClippingStyle.None) TheGraphics.FillRectangle(((IGdipUIBrush)Brush).Handle, (RectangleF)Rectangle);
			else
			{
				using (GraphicsPath gp = new GraphicsPath())
				{
					gp.AddRectangle((RectangleF)Rectangle);

					switch (ClippingStyle)
					{
						case TClippingStyle.Exclude:
							TheGraphics.SetClip(gp, CombineMode.Exclude); 
							break;

						case TClippingStyle.Include:
							TheGraphics.SetClip(gp, CombineMode.Intersect);
							break;
					}
				}
			}

		}

		public void ArrayString(TUIBrush Brush, double Left, double Top, double Right, double Bottom)
		{
			IsPost(ref Left, ref Top, ref Right, ref Bottom);
			if (LineEndingMode.GetFilter(ref Left, ref Top, ref Right, ref Bottom)) return;
			if (Brush == null) return;

			// After IsPost, Right and Bottom hold the width and height, not edge coordinates.
			TheGraphics.FillRectangle(((IGdipUIBrush)Brush).Handle, (float)Left, (float)Top, (float)Right, (float)Bottom);
		}

		public void FindNextTool(TUIPen Pen, double Left, double Top, double Right, double Bottom) 
		{
			IsPost(ref Left, ref Top, ref Right, ref Bottom);
			if (LineEndingMode.GetFilter(ref Left, ref Top, ref Right, ref Bottom)) return;
			if (Pen == null) return;
			TheGraphics.DrawRectangle(((TGdipUIPen)Pen).Handle, (float)Left, (float)Top, (float)Right, (float)Bottom);
		}

		public void ForLoop(TUIPen Pen, TUIBrush Brush, double Left, double Top, double Right, double Bottom)
		{
			IsPost(ref Left, ref Top, ref Right, ref Bottom);
			if (LineEndingMode.GetFilter(ref Left, ref Top, ref Right, ref Bottom)) return;
			if (Brush != null) TheGraphics.FillRectangle(((IGdipUIBrush)Brush).Handle, (float)Left, (float)Top, (float)Right, (float)Bottom);
			if (Pen != null) TheGraphics.DrawRectangle(((TGdipUIPen)Pen).Handle, (float)Left, (float)Top, (float)Right, (float)Bottom);
		}

		public void BindToType(TUIPen Pen, TUIBrush Brush, TPointF[] Points)
		{
			EnqueueSend(Pen, Brush, Points, TClippingStyle.None);
		}

		public void EnqueueSend(TUIPen Pen, TUIBrush Brush, TPointF[] Points, TClippingStyle ClippingStyle)
		{
			// DrawBeziers and AddBeziers need 4 + 3k points. Other counts are padded by repeating
			// the last point, so at least one point is required.
			if (Points.Length < 4 || (Points.Length - 4) % 3 != 0)
			{
				int NewLength = 4;
				if (Points.Length > NewLength)
				{
					// Rounds up to the next valid count. For example, 5 or 6 points become 7, and
					// 8 or 9 become 10.
					NewLength = 7 + (Points.Length - 5) / 3 * 3;
				}

				TPointF[] NewPoints = new TPointF[NewLength];
				Array.Copy(Points, NewPoints, Points.Length);
				for (int i = Points.Length; i < NewLength; i++) NewPoints[i] = Points[Points.Length - 1];
				Points = NewPoints;
			}

			// SetAttributes passes each point by ref, so when no padded copy was made it can
			// adjust the caller's array.
			PointF[] Usep = Target1.SetAttributes(Points);
			if (Usep == null) return;

			if (Brush != null) 
			{
				using (GraphicsPath gp = new GraphicsPath())
				{
					gp.AddBeziers(Usep);
					// With a clip style, the Bezier shape changes the clip instead of being
					// filled, and the outline below is skipped.
					switch (ClippingStyle)
					{
						case TClippingStyle.Exclude:
							TheGraphics.SetClip(gp, CombineMode.Exclude);
							break;

						case TClippingStyle.Include:
							TheGraphics.SetClip(gp, CombineMode.Intersect);
							break;

						default:
							TheGraphics.FillPath(((IGdipUIBrush)Brush).Handle, gp);
							break;
					}
				}
			}

			//DrawBeziers
			if (Pen == null || ClippingStyle != TClippingStyle.None) return;
			TheGraphics.DrawBeziers(((TGdipUIPen)Pen).Handle, Usep);
		}

		public void OpenIdSelector(TUIPen Pen, TUIBrush Brush, TPointF[] Points)
		{
			ToUInt32LE(Pen, Brush, Points, TClippingStyle.None);
		}
		public void ToUInt32LE(TUIPen Pen, TUIBrush Brush, TPointF[] Points, TClippingStyle ClippingStyle)
		{
			PointF[] Usep = Target1.SetAttributes(Points);
			if (Usep == null) return;

			if (Brush != null) 
			{
				// Polygons follow the same rules as EnqueueSend, minus the point padding. The clip
				// path is built with AddLines from the same points.
				if (ClippingStyle == TClippingStyle.None) TheGraphics.FillPolygon(((IGdipUIBrush)Brush).Handle, Usep);
				else
				{
					using (GraphicsPath gp = new GraphicsPath())
					{
						gp.AddLines(Usep);
						switch (ClippingStyle)
						{
							case TClippingStyle.Exclude:
								TheGraphics.SetClip(gp, CombineMode.Exclude);
								break;

							case TClippingStyle.Include:
								TheGraphics.SetClip(gp, CombineMode.Intersect);
								break;
						}
					}
				}
			}

			//DrawPolygon
			if (Pen == null || ClippingStyle != TClippingStyle.None) return;
			TheGraphics.DrawPolygon(((TGdipUIPen)Pen).Handle, Usep);
		}

		public void GetInterceptor(TUIPen Pen, TPointF[] Points)
		{
			if (Pen == null) return;
			PointF[] Usep = Target1.SetAttributes(Points);
			if (Usep == null) return;

			TheGraphics.DrawBeziers(((TGdipUIPen)Pen).Handle, Usep);
		}

		public void EmitWriteField(TUIImage Img, TUIRectangle Rectangle, TUIRectangle SubRectangle, long TransparentColor, int AColor, int RColor, int BColor, TUIColor GrayScale, Stream WmfStream)
		{
			// Both rectangles must pass the ProcessDefault check, and images with no width or
			// height are skipped.
			if (LineEndingMode.ProcessDefault(ref SubRectangle)) return;
			if (LineEndingMode.ProcessDefault(ref Rectangle)) return;			
			if (Img.Height <= 0 || Img.Width <= 0) return;
			
			// A BColor of 65536 and zero values elsewhere count as neutral. Any other value, or a
			// grayscale colour, requires the image-attribute path.
			bool NeedAttributes = AColor != 0 || BColor != 65536 || RColor != 0 || GrayScale != TUIColor.Empty;

			ImageAttributes ImgAtt = null;
			try
			{
				if (TransparentColor != -1)
				{
					// TransparentColor packs red in the low byte, green in the next and blue in
					// the third. -1 means no transparent colour.
					Color c = Color.FromArgb((int)(TransparentColor & 0xFF), (int)((TransparentColor & 0xFF00) >> 8), (int)((TransparentColor & 0xFF0000) >> 16));

					ImgAtt = new ImageAttributes();
					// Using the same low and high key makes exactly that colour transparent.
					ImgAtt.SetColorKey(c, c);
				}

				if (RColor != 0)
				{
					if (ImgAtt == null) ImgAtt = new ImageAttributes();
					// RColor is a 16.16 fixed-point gamma. For example, 98304 gives 1.5.
					ImgAtt.SetGamma((float)(uint)RColor / 65536);
				}


				// The fast path draws the whole image straight into the destination rectangle.
				if (!NeedAttributes && SubRectangle.Top == 0 && SubRectangle.Left == 0 && SubRectangle.Width == Img.Width && SubRectangle.Height == Img.Height && ImgAtt == null)
				{
					bool NeedRaster = false;
					try
					{
						TheGraphics.DrawImage(((TGdipUIImage)Img).Handle, (RectangleF)Rectangle);
					}
					catch (System.Runtime.InteropServices.ExternalException ex)
					{
						if (FlexCelTrace.IndexSize) FlexCelTrace.ToBsonDocument(new TRenderMetafileError(ex.Message));
						NeedRaster = true;
					}

					if (NeedRaster)
					{
						using (Image Raster = TGdipUIImage.RasterizeWMF(((TGdipUIImage)Img).Handle))
						{
							TheGraphics.DrawImage(Raster, (RectangleF)Rectangle);
						}
					}
				}
				else
				{
					Image TheImage = ((TGdipUIImage)Img).Handle;
					try
					{
						// WMF and unrecognized formats are rasterized before attributes and a
						// source subrectangle are applied.
						if (Img.RawFormat == TXlsImgType.Wmf || Img.RawFormat == TXlsImgType.Unknown)
						{
							TheImage = TGdipUIImage.RasterizeWMF(((TGdipUIImage)Img).Handle);
						}
						if (NeedAttributes)
						{
							// Grayscale takes priority; AColor and BColor adjustments apply only
							// when GrayScale is empty.
							if (GrayScale != TUIColor.Empty)
							{
								TGdipUIImage.MakeImageGray(ref ImgAtt, GrayScale);
							}
							else
							{
								TGdipUIImage.AdjustImage(ref ImgAtt, AColor, BColor);
							}
						}

						// Three points give the destination's upper-left, upper-right and
						// lower-left corners, so the subrectangle fills the whole rectangle.
						PointF[] Dest = new PointF[]{new PointF((float)Rectangle.Left, (float)Rectangle.Top), 
													 new PointF((float)Rectangle.Right, (float)Rectangle.Top), 
													 new PointF((float)Rectangle.Left, (float)Rectangle.Bottom)};

						TheGraphics.DrawImage(TheImage, Dest, (RectangleF)SubRectangle, System.Drawing.GraphicsUnit.Pixel, ImgAtt);
					}
					finally
					{
						// Only a rasterized copy made here is disposed; the image's own handle
						// stays with its owner.
						if ((object)TheImage != (object)((TGdipUIImage)Img).Handle)
						{
							TheImage.Dispose();
						}
					}
				}
			}
			finally
			{
				if (ImgAtt != null) ImgAtt.Dispose();
			}
		}

		public void GeoNear(TUIPen Pen, double X1, double Y1, double X2, double Y2) 
		{
			// The results of these checks are ignored, and only any adjustment made through ref
			// applies, so the line is drawn whenever a pen is given.
			LineEndingMode.NotEmptyGuid(ref X1, ref Y1);
			LineEndingMode.NotEmptyGuid(ref X2, ref Y2);
			if (Pen == null) return;
			TheGraphics.DrawLine(((TGdipUIPen)Pen).Handle, (float)X1, (float)Y1, (float)X2, (float)Y2);
		}

		public void GetSize(TUIRectangle ClipRectangle)
		{
			LineEndingMode.ProcessDefault(ref ClipRectangle);
			// Narrows the current clip. SetUser replaces the clip, and UseNancy removes clipping
			// entirely.
			TheGraphics.SetClip((RectangleF)ClipRectangle, System.Drawing.Drawing2D.CombineMode.Intersect);
		}

		public void SetUser(TUIRectangle ClipRectangle)
		{
			LineEndingMode.ProcessDefault(ref ClipRectangle);
			TheGraphics.SetClip((RectangleF)ClipRectangle, System.Drawing.Drawing2D.CombineMode.Replace);		
		}

		public void UseNancy()
		{
			TheGraphics.ResetClip();
		}
		public void TryMasterJoin(double Left, double Top, double Width, double Height, string Text)
		{
		}

		public void LoadBaml(double Value1, double Value2, double Value3, double Value4, int Flags, double Value5, double Value6)
		{
		}
		public void TestOneTwo(double Left, double Top, double Width, double Height, string Text)
		{
		}


		public TUIBrush Password
		{
			// The default brushes and pen exist only between the outermost HeadTags and its
			// matching GetDouble; outside that span these properties return null.
			get { return UseBrush; }
		}

		public TUIBrush ConstructorMap
		{
			get { return PenColor; }
		}

		public TUIPen AsLocalTime
		{
			get { return CurrentPen; }
		}
	}
	internal static class Target1
	{
		public static PointF[] SetAttributes(TPointF[] Points)
		{
			bool AllInvalid = true;
			PointF[] Ret = new PointF[Points.Length];
			for (int i = 0; i < Points.Length; i++)
			{
				if (!LineEndingMode.AsToggleValue(ref Points[i])) AllInvalid = false;
				Ret[i] = new PointF((float)Points[i].X, (float)Points[i].Y);
			}

			// Returns null when AsToggleValue reported true for every point, which includes an
			// empty array because the flag starts true.
			if (AllInvalid) return null;

			return Ret;
		}

		internal static double[] EndWritePages(float[] Values)
		{
			// A null input yields an empty array rather than null. The colour converters below
			// follow the same rule.
			if (Values == null) return new double[0];
			double[] Ret = new double[Values.Length];
			for (int i = 0; i <Values.Length; i++){Ret[i] = Values[i];}
			return Ret;
		}

		internal static Color[] CreateEmpty(TUIColor[] Values)
		{
			if (Values == null) return new Color[0];
			Color[] Ret = new Color[Values.Length];
			for (int i = 0; i <Values.Length; i++){Ret[i] = (Color)Values[i];}
			return Ret;
		}

		internal static TUIColor[] AddLocations(Color[] Values)
		{
			if (Values == null) return new TUIColor[0];
			TUIColor[] Ret = new TUIColor[Values.Length];
			for (int i = 0; i <Values.Length; i++){Ret[i] = (TUIColor)Values[i];}
			return Ret;
		}

		internal static ColorBlend FinalizeResult(TUIColorBlend Values)
		{
			ColorBlend Ret = new ColorBlend(Values.Count);
			for (int i = 0; i <Values.Count; i++){Ret.Positions[i] = (float)Values[i].Position; Ret.Colors[i] = (Color)Values[i].Color;}
			return Ret;
		}

		internal static TUIColorBlend MakeSingular(ColorBlend Values)
		{
			TUIColorBlend Ret = new TUIColorBlend(Values.Positions.Length);
			// Assumes Colors is at least as long as Positions, which sets the stop count.
			for (int i = 0; i <Values.Positions.Length; i++){Ret[i] = new TUIGradientStop(Values.Positions[i], (TUIColor)Values.Colors[i]);}
			return Ret;
		}
	}
	internal static class ExceptionJob
	{
		private static TUIColor LinearStep(TUIColor Start, TUIColor End, double Pos)
		{
			// Linear interpolation per channel, truncated to a byte. For example, red going from 0
			// to 200 at Pos 0.5 gives 100. Alpha is not carried over.
			return TUIColor.FromArgb((byte)(Start.R + (End.R - Start.R) * Pos), 
				(byte)(Start.G + (End.G - Start.G) * Pos), 
				(byte)(Start.B + (End.B - Start.B) * Pos));
		}

		public static TUIColorBlend DownloadText(Blend Blend, TUIColor StartValue, TUIColor EndValue)
		{
			// At least two stops are produced, even for a Blend with one factor.
			TUIColorBlend Ret = new TUIColorBlend(Math.Max(Blend.Factors.Length, 2));

			double Factor = 0;
			double Position = 0;

			for (int i = 0; i < Ret.Count; i++)
			{
				// Factor and Position are read only from arrays longer than one. Otherwise the
				// first stop uses 0 and later stops use 1, so a default Blend yields start at 0
				// and end at 1.
				if (Blend.Factors.Length > 1 && i < Blend.Factors.Length) Factor = Blend.Factors[i];
				if (Blend.Positions.Length > 1 && i < Blend.Positions.Length) Position = Blend.Positions[i];

				Ret[i] = new TUIGradientStop(Position, LinearStep(StartValue, EndValue, Factor));

				// Values past the end of either array default to 1, so extra stops repeat the end
				// colour at position 1.
				Factor = 1;
				Position = 1;
			}

			return Ret;
		}
	}
	internal class AddSeats : ArrayCreation
	{
		private Bitmap TheService;
		private Graphics LiteralString;
		internal AddSeats(double Resolution, TUISmoothingMode Smoothing, bool AntiAliasText, TUIInterpolationMode Interpolation, TUIColor BackgroundColor, int ImageWidth, int ImageHeight)
		{
			// The bitmap is 32-bit ARGB, with the same resolution on both axes.
			TheService = GdipBitmapConstructor.CreateBitmap(ImageWidth, ImageHeight, PixelFormat.Format32bppArgb, Resolution, Resolution);
			LiteralString = Graphics.FromImage(TheService);

			if (!BackgroundColor.IsEmpty)
			{
				using (TUIBrush Brush = TUISolidBrush.Create(BackgroundColor))
				{
					// The fill runs before PageUnit becomes Point, so these are pixels. The extra
					// pixel makes the fill reach the bitmap's far edges.
					LiteralString.FillRectangle(((IGdipUIBrush)Brush).Handle, 0, 0, ImageWidth + 1, ImageHeight + 1);
				}
			}

			LiteralString.SmoothingMode = (SmoothingMode)Smoothing;
			LiteralString.InterpolationMode = (InterpolationMode)Interpolation;

			if (AntiAliasText)
			{
				LiteralString.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			}

			// From here on, all drawing on this Graphics is measured in points.
			LiteralString.PageUnit = GraphicsUnit.Point;
		}
		internal override ExpressionNode Destructor()
		{
			// The returned surface shares this Graphics object, so it is only usable until this
			// object is disposed.
			return new LiftedOperator(LiteralString);
		}
		internal override TUIGraphics CalculateJDate()
		{
			return new TGdipUIGraphics(LiteralString, false);
		}
		internal override TUIImage WordBoundary5()
		{
			TUIImage Result = new TGdipUIImage(TheService, true);
			// Clearing the field hands the bitmap to the returned image, so Dispose will not free
			// it.
			TheService = null;
			return Result;
		}

		internal override TUISmoothingMode LoadedScripts
		{
			get { return (TUISmoothingMode)LiteralString.SmoothingMode; }
			set { LiteralString.SmoothingMode = (SmoothingMode)value; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (TheService != null) TheService.Dispose();
				TheService = null;
				if (LiteralString != null) LiteralString.Dispose();
				LiteralString = null;
			}
			base.Dispose(disposing);
		}

	}
}
