using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Draw
{
	/// <summary>
	/// The drawing surface of this build's graphics: draws on a GDI+ Graphics (a bitmap, a printer
	/// page or a window). Coordinates are in the page unit of the Graphics.
	/// </summary>
	internal class GdipUIGraphicsResolver: TBaseGraphics
	{
		#region Variables
		/// <summary>
		/// GDI+ fails on coordinates far outside any page; they are brought back to this range.
		/// </summary>
		private const double MaxCoord = 1e7;

		private readonly Graphics FGraphics;
		private readonly Stack<GraphicsState> FStates = new Stack<GraphicsState>();
		private StringFormat FStringFormat;
		private StringFormat FStringFormatRTL;
		private int FInUse;
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a surface over aGraphics. The Graphics stays owned by the caller.
		/// </summary>
		internal GdipUIGraphicsResolver(Graphics aGraphics)
		{
			FGraphics = aGraphics;
		}
		#endregion

		#region Helpers
		private static float C(double v)
		{
			if (double.IsNaN(v)) return 0;
			if (v > MaxCoord) return (float)MaxCoord;
			if (v < -MaxCoord) return (float)-MaxCoord;
			return (float)v;
		}

		private static PointF[] ToPoints(TPointF[] points)
		{
			if (points == null || points.Length == 0) return null;
			PointF[] Result = new PointF[points.Length];
			for (int i = 0; i < points.Length; i++) Result[i] = new PointF(C(points[i].X), C(points[i].Y));
			return Result;
		}

		private static RectangleF ToRect(double x, double y, double w, double h)
		{
			// A rectangle with a negative size covers the same area as its positive version.
			if (w < 0) { x += w; w = -w; }
			if (h < 0) { y += h; h = -h; }
			return new RectangleF(C(x), C(y), C(w), C(h));
		}

		private static RectangleF ToRect(TUIRectangle r)
		{
			return ToRect(r.Left, r.Top, r.Width, r.Height);
		}

		private void Clip(GraphicsPath path, TClippingStyle clippingStyle)
		{
			switch (clippingStyle)
			{
				case TClippingStyle.Include: FGraphics.SetClip(path, CombineMode.Intersect); break;
				case TClippingStyle.Exclude: FGraphics.SetClip(path, CombineMode.Exclude); break;
			}
		}

		private StringFormat GetStringFormat(TFlxReadingOrder readingOrder)
		{
			if (FStringFormat == null) CreateFormats();
			return readingOrder == TFlxReadingOrder.RightToLeft ? FStringFormatRTL : FStringFormat;
		}

		private void CreateFormats()
		{
			using (StringFormat Typographic = StringFormat.GenericTypographic)
			{
				// Typographic measuring adds no padding around the text. Trailing spaces count in
				// widths so aligned text lines up; the y given is the baseline side of the text.
				FStringFormat = (StringFormat)Typographic.Clone();
				FStringFormat.Alignment = StringAlignment.Near;
				FStringFormat.Trimming = StringTrimming.None;
				FStringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoClip;
				FStringFormat.FormatFlags &= ~StringFormatFlags.LineLimit;
				FStringFormat.LineAlignment = StringAlignment.Far;

				FStringFormatRTL = (StringFormat)FStringFormat.Clone();
				FStringFormatRTL.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
			}
		}

		private static string GdipText(TTextAndUnicodeInfo text)
		{
			// GDI+ would break lines at '\n'; a line is drawn as one.
			return text.Text.Value.Replace('\n', '\0');
		}
		#endregion

		#region State
		/// <inheritdoc />
		public override TUIRectangle ClipBounds
		{
			get { return FGraphics.ClipBounds; }
		}

		/// <summary>
		/// Makes the string formats; calls nest, and only the outermost DestroySFormat frees them.
		/// </summary>
		public override void CreateSFormat()
		{
			if (FInUse++ > 0) return;
			CreateFormats();
		}

		/// <inheritdoc />
		public override void DestroySFormat()
		{
			if (--FInUse > 0) return;
			if (FStringFormat != null) FStringFormat.Dispose();
			FStringFormat = null;
			if (FStringFormatRTL != null) FStringFormatRTL.Dispose();
			FStringFormatRTL = null;
		}

		/// <inheritdoc />
		public override void SaveState()
		{
			FStates.Push(FGraphics.Save());
		}

		/// <inheritdoc />
		public override void RestoreState()
		{
			FGraphics.Restore(FStates.Pop());
		}
		#endregion

		#region Transform
		/// <summary>
		/// Turns later drawing degrees counterclockwise around (cx, cy).
		/// </summary>
		public override void Rotate(double cx, double cy, double degrees)
		{
			using (Matrix m = FGraphics.Transform)
			{
				m.RotateAt((float)-degrees, new PointF(C(cx), C(cy)), MatrixOrder.Prepend);
				FGraphics.Transform = m;
			}
		}

		/// <inheritdoc />
		public override void Scale(double scaleX, double scaleY)
		{
			using (Matrix m = FGraphics.Transform)
			{
				m.Scale((float)scaleX, (float)scaleY, MatrixOrder.Prepend);
				FGraphics.Transform = m;
			}
		}

		/// <inheritdoc />
		public override void Scale(double cx, double cy, double scaleX, double scaleY)
		{
			using (Matrix m = FGraphics.Transform)
			{
				m.Translate((float)cx, (float)cy, MatrixOrder.Prepend);
				m.Scale((float)scaleX, (float)scaleY, MatrixOrder.Prepend);
				m.Translate((float)-cx, (float)-cy, MatrixOrder.Prepend);
				FGraphics.Transform = m;
			}
		}

		/// <inheritdoc />
		public override TPointF Transform(TPointF point)
		{
			return Transform(point, GetMatrix());
		}

		/// <inheritdoc />
		public override double[] GetMatrix()
		{
			using (Matrix m = FGraphics.Transform)
			{
				return TGdipUIColorBlend.Elements(m);
			}
		}
		#endregion

		#region Clipping
		/// <inheritdoc />
		public override void SetClipReplace(TUIRectangle rect)
		{
			FGraphics.SetClip(ToRect(rect), CombineMode.Replace);
		}

		/// <inheritdoc />
		public override void SetClipIntersect(TUIRectangle rect)
		{
			FGraphics.SetClip(ToRect(rect), CombineMode.Intersect);
		}

		/// <inheritdoc />
		public override void ResetClip()
		{
			FGraphics.ResetClip();
		}
		#endregion

		#region Lines and shapes
		/// <inheritdoc />
		public override void DrawLineWithoutArrows(TUIPen pen, double x1, double y1, double x2, double y2)
		{
			if (pen == null) return;
			FGraphics.DrawLine(((TGdipUIPen)pen).Handle, C(x1), C(y1), C(x2), C(y2));
		}

		/// <inheritdoc />
		public override void DrawLinesWithoutArrows(TUIPen pen, TPointF[] points)
		{
			if (pen == null || points == null || points.Length < 2) return;
			FGraphics.DrawLines(((TGdipUIPen)pen).Handle, ToPoints(points));
		}

		/// <inheritdoc />
		public override void DrawRectangle(TUIPen pen, double x, double y, double w, double h)
		{
			if (pen == null) return;
			RectangleF r = ToRect(x, y, w, h);
			FGraphics.DrawRectangle(((TGdipUIPen)pen).Handle, r.X, r.Y, r.Width, r.Height);
		}

		/// <inheritdoc />
		public override void DrawAndFillRectangle(TUIPen pen, TUIBrush brush, double x, double y, double w, double h)
		{
			RectangleF r = ToRect(x, y, w, h);
			if (brush != null) FGraphics.FillRectangle(((IGdipUIBrush)brush).Handle, r);
			if (pen != null) FGraphics.DrawRectangle(((TGdipUIPen)pen).Handle, r.X, r.Y, r.Width, r.Height);
		}

		/// <summary>
		/// Fills and draws the polygon. With a clipping style the brush only tells that the polygon
		/// clips: nothing is painted, and the pen is not used.
		/// </summary>
		public override void DrawAndFillPolygon(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
		{
			PointF[] p = ToPoints(points);
			if (p == null) return;
			if (brush != null)
			{
				if (clippingStyle == TClippingStyle.None) FGraphics.FillPolygon(((IGdipUIBrush)brush).Handle, p);
				else
				{
					using (GraphicsPath path = new GraphicsPath())
					{
						path.AddPolygon(p);
						Clip(path, clippingStyle);
					}
				}
			}
			if (pen != null && clippingStyle == TClippingStyle.None) FGraphics.DrawPolygon(((TGdipUIPen)pen).Handle, p);
		}

		/// <summary>
		/// Fills all the curves as one path (each closed for the fill) and draws each outline,
		/// closed where closeCurve says so. With a clipping style the path clips instead and the pen
		/// is not used.
		/// </summary>
		public override void DrawAndFillBeziersWithoutArrows(TUIPen pen, TUIBrush brush, TPointF[][] points, bool[] closeCurve, TClippingStyle clippingStyle)
		{
			if (points == null || points.Length == 0) return;
			if (brush != null)
			{
				using (GraphicsPath path = new GraphicsPath())
				{
					for (int i = 0; i < points.Length; i++)
					{
						PointF[] Curve = ToPoints(BezierUtil.CalcPoints(ref points[i]));
						if (Curve == null) continue;
						path.StartFigure();
						path.AddBeziers(Curve);
						path.CloseFigure();
					}
					if (path.PointCount == 0) return;

					if (clippingStyle == TClippingStyle.None) FGraphics.FillPath(((IGdipUIBrush)brush).Handle, path);
					else Clip(path, clippingStyle);
				}
			}

			if (pen == null || clippingStyle != TClippingStyle.None) return;
			using (GraphicsPath path = new GraphicsPath())
			{
				for (int i = 0; i < points.Length; i++)
				{
					PointF[] Curve = ToPoints(BezierUtil.CalcPoints(ref points[i]));
					if (Curve == null) continue;
					path.StartFigure();
					path.AddBeziers(Curve);
					if (closeCurve != null && i < closeCurve.Length && closeCurve[i]) path.CloseFigure();
				}
				if (path.PointCount > 0) FGraphics.DrawPath(((TGdipUIPen)pen).Handle, path);
			}
		}

		/// <inheritdoc />
		public override void FillRectangle(TUIBrush brush, TUIRectangle rect)
		{
			if (brush == null) return;
			FGraphics.FillRectangle(((IGdipUIBrush)brush).Handle, ToRect(rect));
		}

		/// <summary>
		/// Fills the rectangle, or with a clipping style, clips to it (Include) or to outside it
		/// (Exclude) without painting.
		/// </summary>
		public override void FillRectangle(TUIBrush brush, TUIRectangle rect, TClippingStyle clippingStyle)
		{
			if (brush == null) return;
			if (clippingStyle == TClippingStyle.None)
			{
				FGraphics.FillRectangle(((IGdipUIBrush)brush).Handle, ToRect(rect));
				return;
			}
			using (GraphicsPath path = new GraphicsPath())
			{
				path.AddRectangle(ToRect(rect));
				Clip(path, clippingStyle);
			}
		}

		/// <inheritdoc />
		public override void FillRectangle(TUIBrush brush, double x, double y, double width, double height)
		{
			if (brush == null) return;
			FGraphics.FillRectangle(((IGdipUIBrush)brush).Handle, ToRect(x, y, width, height));
		}
		#endregion

		#region Images
		/// <summary>
		/// Draws the image. The stored streams are not needed: GDI+ draws the decoded image. A part
		/// of the image or changed colors are drawn from a changed copy of that part.
		/// </summary>
		public override void DrawImage(TUIImage image, TUIRectangle destRect, TUIRectangle sourceRect, long transparentColor, int brightness, int contrast, int gamma, TUIColor recolor, Stream imageData, Stream altImageData)
		{
			if (image == null || image.Width <= 0 || image.Height <= 0) return;

			bool Changed = transparentColor != -1 || brightness != 0 || contrast != 65536 || gamma != 0 || !recolor.IsEmpty;
			if (!Changed && sourceRect.Left == 0 && sourceRect.Top == 0 && sourceRect.Width == image.Width && sourceRect.Height == image.Height)
			{
				FGraphics.DrawImage(((TGdipUIImage)image).Handle, ToRect(destRect));
				return;
			}

			using (TUIImage Part = image.GetImageWithAtts(sourceRect, transparentColor, brightness, contrast, gamma, recolor, Changed))
			{
				Image Img = ((TGdipUIImage)Part).Handle;
				// Upper left, upper right and lower left corners; GDI+ works out the fourth.
				PointF[] DestPoints = new PointF[]
				{
					new PointF(C(destRect.Left), C(destRect.Top)),
					new PointF(C(destRect.Right), C(destRect.Top)),
					new PointF(C(destRect.Left), C(destRect.Bottom))
				};
				FGraphics.DrawImage(Img, DestPoints, new RectangleF(0, 0, Img.Width, Img.Height), GraphicsUnit.Pixel);
			}
		}
		#endregion

		#region Text
		/// <summary>
		/// Where the text is drawn from: right to left text starts at the right end of textWidth.
		/// When advanceX is true, x moves past the text in its direction.
		/// </summary>
		private double GetCutX(TTextAndUnicodeInfo text, TUIFont font, ref double x, double y, bool advanceX, double textWidth, TFlxReadingOrder readingOrder)
		{
			double CutX = x;
			if (advanceX)
			{
				double Width = MeasureString(text, font, new TPointF(x, y), null).Width;
				if (readingOrder == TFlxReadingOrder.RightToLeft) x -= Width; else x += Width;
			}
			return readingOrder == TFlxReadingOrder.RightToLeft ? CutX + textWidth : CutX;
		}

		private static FontStyle DecorationStyle(TUITextDecoration decoration)
		{
			FontStyle Result = FontStyle.Regular;
			if (decoration.Underline != TUIUnderline.None) Result |= FontStyle.Underline;
			if (decoration.Strikeout != TUIStrikeout.None) Result |= FontStyle.Strikeout;
			return Result;
		}

		/// <inheritdoc />
		public override void DrawString(TTextAndUnicodeInfo text, TUIFont font, TUITextDecoration decoration, TUIBrush brush, ref double x, double y, bool advanceX, double textWidth, TUIInfo uiInfo = null)
		{
			DrawString(text, font, decoration, null, brush, ref x, y, advanceX, textWidth, uiInfo);
		}

		/// <summary>
		/// Fills the text with brush and then outlines it with pen; either may be null.
		/// </summary>
		public override void DrawString(TTextAndUnicodeInfo text, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush brush, ref double x, double y, bool advanceX, double textWidth, TUIInfo uiInfo = null)
		{
			string s = GdipText(text);
			TFlxReadingOrder ReadingOrder = text.DefinedReadingOrder();
			double CutX = GetCutX(text, font, ref x, y, advanceX, textWidth, ReadingOrder);
			TGdipUIFont GFont = (TGdipUIFont)font;
			FontStyle Decoration = DecorationStyle(decoration);

			if (brush != null)
			{
				Font Drawn = Decoration == FontStyle.Regular ? GFont.Handle : new Font(GFont.Handle, GFont.Handle.Style | Decoration);
				try
				{
					FGraphics.DrawString(s, Drawn, ((IGdipUIBrush)brush).Handle, C(CutX), C(y), GetStringFormat(ReadingOrder));
				}
				finally
				{
					if (!ReferenceEquals(Drawn, GFont.Handle)) Drawn.Dispose();
				}
			}

			if (pen != null)
			{
				using (GraphicsPath TextPath = new GraphicsPath())
				{
					TextPath.AddString(s, GFont.FontFamily, (int)(GFont.Handle.Style | Decoration), (float)font.SizeInPoints,
						new PointF(C(CutX), C(y)), GetStringFormat(ReadingOrder));
					FGraphics.DrawPath(((TGdipUIPen)pen).Handle, TextPath);
				}
			}
		}

		/// <inheritdoc />
		public override TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TUIInfo uiInfo = null)
		{
			return MeasureString(text, font, new TPointF(0, 0), uiInfo);
		}

		/// <inheritdoc />
		public override TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TPointF point, TUIInfo uiInfo)
		{
			SizeF size = FGraphics.MeasureString(GdipText(text), ((TGdipUIFont)font).Handle, new PointF(C(point.X), C(point.Y)), GetStringFormat(text.DefinedReadingOrder()));
			if (MeasuresInPixels && FGraphics.PageUnit == GraphicsUnit.Point)
			{
				size = new SizeF(size.Width * 72f / FGraphics.DpiX, size.Height * 72f / FGraphics.DpiY);
			}
			return size;
		}

		/// <summary>
		/// GDI+ of Mono (libgdiplus) measures text in pixels whatever the page unit of the Graphics is.
		/// </summary>
		private static readonly bool MeasuresInPixels = Type.GetType("Mono.Runtime") != null;

		/// <summary>
		/// Size of the text; an empty text measures 0 wide and as high as "M".
		/// </summary>
		public override TUISize MeasureStringEmptyHasHeight(TTextAndUnicodeInfo text, TUIFont font, TUIInfo uiInfo)
		{
			if (text.Text.Value.Length > 0) return MeasureString(text, font, uiInfo);
			TUISize Result = MeasureString(TTextAndUnicodeInfo.M, font, uiInfo);
			Result.Width = 0;
			return Result;
		}

		/// <summary>
		/// Descent of font in the page units of the Graphics: the line height scaled by the part
		/// of the family's line spacing that is descent.
		/// </summary>
		public override double FontDescent(TUIFont font)
		{
			TGdipUIFont f = (TGdipUIFont)font;
			FontFamily ff = f.FontFamily;
			return f.GetHeight(FGraphics) / ff.GetLineSpacing(f.NativeStyle) * ff.GetCellDescent(f.NativeStyle);
		}

		/// <summary>
		/// Leading of font in the page units of the Graphics: the part of the line spacing that is
		/// neither ascent nor descent.
		/// </summary>
		public override double FontLinespacing(TUIFont font)
		{
			TGdipUIFont f = (TGdipUIFont)font;
			FontFamily ff = f.FontFamily;
			double Leading = ff.GetLineSpacing(f.NativeStyle) - ff.GetCellDescent(f.NativeStyle) - ff.GetCellAscent(f.NativeStyle);
			return f.GetHeight(FGraphics) / ff.GetLineSpacing(f.NativeStyle) * Leading;
		}

		/// <summary>
		/// Right to left string formats lay text out leftward from its origin, so the offset is
		/// mirrored for them.
		/// </summary>
		public override double IncX(double x, TFlxReadingOrder readingOrder)
		{
			return readingOrder == TFlxReadingOrder.RightToLeft ? -x : x;
		}
		#endregion
	}
}
