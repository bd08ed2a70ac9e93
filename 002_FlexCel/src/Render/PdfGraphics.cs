using System;
using System.IO;
using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Render
{
	/// <summary>
	/// The canvas of the PDF export: passes the renderer's drawing calls to a <see cref="PdfWriter"/>, in points from the
	/// top left corner of the page. A clip can only shrink inside one saved state of the writer, so a clip that replaces
	/// another one restores the state saved before it and saves it again: the caller saves a state before the first clip.
	/// </summary>
	internal class PdfGraphics: TBaseGraphics
	{
		private readonly PdfWriter Pdf;
		private bool HasClip;
		private TUIRectangle LastClipRect = TUIRectangle.Empty;

		internal PdfGraphics(PdfWriter pdf)
		{
			Pdf = pdf;
		}

		#region Transforms and states
		/// <summary>
		/// The clip last set by <see cref="SetClipReplace"/>, or the whole page.
		/// </summary>
		public override TUIRectangle ClipBounds
		{
			get
			{
				if (LastClipRect != TUIRectangle.Empty) return LastClipRect;
				return new TUIRectangle(0, 0, Pdf.PageSize.Width * 72.0 / 100.0, Pdf.PageSize.Height * 72.0 / 100.0);
			}
		}

		public override void SaveState()
		{
			Pdf.SaveState();
		}

		public override void RestoreState()
		{
			Pdf.RestoreState();
		}

		public override void Rotate(double cx, double cy, double degrees)
		{
			Pdf.Rotate(cx, cy, degrees);
		}

		public override void Scale(double scaleX, double scaleY)
		{
			Pdf.ScaleBy(scaleX, scaleY);
		}

		public override void Scale(double cx, double cy, double scaleX, double scaleY)
		{
			Pdf.ScaleBy(cx, cy, scaleX, scaleY);
		}

		public override TPointF Transform(TPointF point)
		{
			return Pdf.Transform(point);
		}

		public override double[] GetMatrix()
		{
			return Pdf.GetMatrix();
		}
		#endregion

		#region Clipping
		private void SetClip(bool hasClip, TUIRectangle clipRect)
		{
			HasClip = hasClip;
			LastClipRect = clipRect;
		}

		public override void SetClipIntersect(TUIRectangle rect)
		{
			Pdf.IntersectClipRegion(rect);
			SetClip(true, TUIRectangle.Empty);
		}

		public override void SetClipReplace(TUIRectangle rect)
		{
			// The same rectangle as the last clip is kept, which saves a restore and save for each cell.
			if (LastClipRect != TUIRectangle.Empty && LastClipRect == rect) return;
			if (HasClip)
			{
				Pdf.RestoreState();
				Pdf.SaveState();
			}
			Pdf.IntersectClipRegion(rect);
			SetClip(true, rect);
		}

		public override void ResetClip()
		{
			if (!HasClip) return;
			Pdf.RestoreState();
			Pdf.SaveState();
			SetClip(false, TUIRectangle.Empty);
		}
		#endregion

		#region Lines and shapes
		public override void DrawLineWithoutArrows(TUIPen pen, double x1, double y1, double x2, double y2)
		{
			if (pen == null) return;
			Pdf.DrawLine(pen, x1, y1, x2, y2);
		}

		public override void DrawLinesWithoutArrows(TUIPen pen, TPointF[] points)
		{
			if (pen == null) return;
			Pdf.DrawLines(pen, points);
		}

		public override void DrawRectangle(TUIPen pen, double x, double y, double w, double h)
		{
			if (pen == null) return;
			Pdf.DrawRectangle(pen, x, y, w, h);
		}

		public override void DrawAndFillRectangle(TUIPen pen, TUIBrush brush, double x, double y, double w, double h)
		{
			Pdf.DrawAndFillRectangle(pen, brush, x, y, w, h);
		}

		/// <summary>
		/// With clipping None the polygon is drawn; any other style only clips (outside the polygon for Exclude).
		/// </summary>
		public override void DrawAndFillPolygon(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
		{
			if (clippingStyle == TClippingStyle.None)
			{
				Pdf.DrawAndFillPolygon(pen, brush, points);
				return;
			}
			if (brush == null) return;
			Pdf.ClipPolygon(points, clippingStyle == TClippingStyle.Exclude);
			SetClip(true, TUIRectangle.Empty);
		}

		/// <summary>
		/// Each part of <paramref name="points"/> is a Bézier path; with clipping other than None the parts only clip.
		/// </summary>
		public override void DrawAndFillBeziersWithoutArrows(TUIPen pen, TUIBrush brush, TPointF[][] points, bool[] closeCurve, TClippingStyle clippingStyle)
		{
			if (points == null || points.Length < 1) return;
			if (clippingStyle == TClippingStyle.None)
			{
				Pdf.DrawAndFillMultiBeziers(pen, brush, points);
				return;
			}
			if (brush == null) return;
			Pdf.ClipMultiBeziers(clippingStyle == TClippingStyle.Exclude, points);
			SetClip(true, TUIRectangle.Empty);
		}

		public override void FillRectangle(TUIBrush brush, TUIRectangle rect)
		{
			FillRectangle(brush, rect.Left, rect.Top, rect.Width, rect.Height);
		}

		/// <summary>
		/// With clipping None the brush fills the rectangle; any other style only clips (outside it for Exclude).
		/// </summary>
		public override void FillRectangle(TUIBrush brush, TUIRectangle rect, TClippingStyle clippingStyle)
		{
			if (brush == null) return;
			if (clippingStyle == TClippingStyle.None)
			{
				FillRectangle(brush, rect);
				return;
			}
			Pdf.ClipRectangle(rect.Left, rect.Top, rect.Width, rect.Height, clippingStyle == TClippingStyle.Exclude);
			SetClip(true, TUIRectangle.Empty);
		}

		public override void FillRectangle(TUIBrush brush, double x, double y, double width, double height)
		{
			if (brush == null) return;
			Pdf.FillRectangle(brush, x, y, width, height);
		}
		#endregion

		#region Images
		/// <summary>
		/// An image drawn whole and unchanged goes in from its stored bytes; one cropped or with its colors changed is
		/// made again first.
		/// </summary>
		public override void DrawImage(TUIImage image, TUIRectangle destRect, TUIRectangle sourceRect, long transparentColor, int brightness, int contrast, int gamma, TUIColor recolor, Stream imageData, Stream altImageData)
		{
			if (Convert.ToInt32(sourceRect.Width) <= 0 || Convert.ToInt32(sourceRect.Height) <= 0) return;
			bool jpeg = image.RawFormat == TXlsImgType.Jpeg;
			// Contrast 65536 is no change; a transparent color needs the image made again unless it is a jpeg.
			bool changed = brightness != 0 || contrast != 65536 || gamma != 0 || recolor != TUIColor.Empty;
			changed |= !jpeg && transparentColor != -1;

			if (!changed && sourceRect.Top == 0 && sourceRect.Left == 0 && sourceRect.Width == image.Width && sourceRect.Height == image.Height)
			{
				Pdf.DrawImage(image, destRect, imageData, transparentColor, jpeg);
				return;
			}

			using (TUIImage made = image.GetImageWithAtts(sourceRect, transparentColor, brightness, contrast, gamma, recolor, changed))
			{
				if (made == null)
				{
					Pdf.DrawImage(image, destRect, imageData, transparentColor, jpeg);
					return;
				}
				Pdf.DrawImage(made, destRect, null, -1, jpeg);
			}
		}
		#endregion

		#region Text
		public override void DrawString(TTextAndUnicodeInfo text, TUIFont font, TUITextDecoration decoration, TUIBrush brush, ref double x, double y, bool advanceX, double textWidth, TUIInfo uiInfo = null)
		{
			DrawString(text, font, decoration, null, brush, ref x, y, advanceX, textWidth, uiInfo);
		}

		/// <summary>
		/// Draws one line of text whose bottom (baseline plus descent) is at <paramref name="y"/>; right to left text
		/// ends at x + <paramref name="textWidth"/>. With <paramref name="advanceX"/>, x moves past the text.
		/// </summary>
		public override void DrawString(TTextAndUnicodeInfo text, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush brush, ref double x, double y, bool advanceX, double textWidth, TUIInfo uiInfo = null)
		{
			if (text == null || string.IsNullOrEmpty(text.Text.Value)) return;
			string s = text.Text.Value.Replace("\n", "");
			TFlxReadingOrder readingOrder = text.DefinedReadingOrder();
			double width = Pdf.MeasureString(s, font).Width;
			double startX = readingOrder == TFlxReadingOrder.RightToLeft ? x + textWidth - width : x;

			Pdf.DrawString(s, font, pen, brush, startX, y - FontDescent(font));
			if (decoration.Underline != TUIUnderline.None || decoration.Strikeout != TUIStrikeout.None)
			{
				TUIColor color = pen != null ? pen.Color : brush is TUISolidBrush solid ? solid.Color : Colors.Black;
				using (TUIPen linePen = TUIPen.Create(color, font.SizeInPoints / 14.0))
				{
					double baseline = y - FontDescent(font);
					if (decoration.Underline != TUIUnderline.None) Pdf.DrawLine(linePen, startX, baseline + FontDescent(font) / 2, startX + width, baseline + FontDescent(font) / 2);
					if (decoration.Strikeout != TUIStrikeout.None) Pdf.DrawLine(linePen, startX, baseline - font.SizeInPoints / 4, startX + width, baseline - font.SizeInPoints / 4);
				}
			}
			if (advanceX) x += IncX(width, readingOrder);
		}

		public override TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TUIInfo uiInfo = null)
		{
			return Pdf.MeasureString((string)text.Text, font);
		}

		public override TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TPointF point, TUIInfo uiInfo)
		{
			return MeasureString(text, font, uiInfo);
		}

		/// <summary>
		/// Empty text is measured as "Mg" with no width, so that an empty line still has the height of a line.
		/// </summary>
		public override TUISize MeasureStringEmptyHasHeight(TTextAndUnicodeInfo text, TUIFont font, TUIInfo uiInfo)
		{
			if (text != null && text.Text.Length > 0) return MeasureString(text, font, uiInfo);
			TUISize size = MeasureString(TTextAndUnicodeInfo.Mg, font, uiInfo);
			size.Width = 0;
			return size;
		}

		public override double FontDescent(TUIFont font)
		{
			return Pdf.FontDescent(font);
		}

		public override double FontLinespacing(TUIFont font)
		{
			return Pdf.FontLinespacing(font);
		}

		public override double IncX(double x, TFlxReadingOrder readingOrder)
		{
			return readingOrder == TFlxReadingOrder.RightToLeft ? -x : x;
		}
		#endregion

		#region Links and comments
		/// <summary>
		/// A link to a url; one that is not a valid uri is traced and left out.
		/// </summary>
		public override void AddHyperlink(double x, double y, double width, double height, string url, string hint)
		{
			if (string.IsNullOrEmpty(url)) return;
			try
			{
				Pdf.Hyperlink(x, y, width, height, url);
			}
			catch (UriFormatException ex)
			{
				if (FlexCelTrace.VarianceToken) FlexCelTrace.RebuildBundles(new TMalformedUrlError(ex.Message, url));
			}
		}

		public override void AddComment(double x, double y, double width, double height, string comment)
		{
			Pdf.Comment(x, y, width, height, comment, CommentProperties);
		}

		private static readonly TPdfCommentProperties CommentProperties = new TPdfCommentProperties(TPdfCommentType.Square, TPdfCommentIcon.Note, 0, Colors.White, Colors.Black);
		#endregion
	}
}
