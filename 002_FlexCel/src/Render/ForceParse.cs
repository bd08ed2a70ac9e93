/*
 * Implements the TBaseGraphics drawing surface on a PdfWriter, passing transforms, graphics-state
 * saves, text, shapes, images, links and comments to it with little or no conversion. A null pen
 * or brush makes the line and rectangle methods draw nothing, while the polygon, Bezier and image
 * methods pass their arguments straight through. Two fields track clipping: clipSaved marks that
 * the PDF clip has been narrowed, and clipRect remembers the last rectangle set by SetClipReplace.
 * Replacing or resetting the clip restores the PDF graphics state and then saves it again, so it
 * only returns to the earlier clip if a state was saved before clipping began. DeleteBlobImpl and
 * UnclosedString expose bare SaveState and RestoreState calls.
 */
namespace FlexCel.Render
{
	using System;
	using System.IO;
	using FlexCel.Core;
	using FlexCel.Pdf;

	internal partial class ForceParse: TBaseGraphics
	{
		/// <summary>
		/// Only stores the writer. The default brushes and pen stay null until CreateSFormat runs,
		/// so ConnectionType, Assets and BaseTimeUtc return null before then.
		/// </summary>
		internal ForceParse(PdfWriter writer)
		{
			pdf = writer;
		}

		/// <summary>
		/// Creates the default black fill, white background and black pen. DestroySFormat disposes
		/// them, so the two calls must be paired.
		/// </summary>
		public override void CreateSFormat()
		{
			fill = TUISolidBrush.Create(Colors.Black);
			backFill = TUISolidBrush.Create(Colors.White);
			strokePen = TUIPen.Create(Colors.Black);
		}

		/// <summary>
		/// Disposes and clears each default object. The null checks make a second call, or a call
		/// without CreateSFormat, do nothing.
		/// </summary>
		public override void DestroySFormat()
		{
			if (fill != null) fill.Dispose();
			fill = null;

			if (backFill != null) backFill.Dispose();
			backFill = null;

			if (strokePen != null) strokePen.Dispose();
			strokePen = null;
		}

		/// <summary>
		/// Builds a rectangle at the origin sized to the paper. Both factors are 1, so an 800 by
		/// 600 page gives (0, 0, 800, 600) in the page size's own units.
		/// </summary>
		public static TUIRectangle GetEffect(TPaperDimensions pageSize)
		{
			double unit = 1;
			double displayUnit = unit;

			return new TUIRectangle(0, 0, pageSize.Width * unit, pageSize.Height * displayUnit);
		}
		
		/// <summary>
		/// Reports the whole current page, not the active clip, so narrowing the clip through the
		/// SetClip methods does not change this value.
		/// </summary>
		public override TUIRectangle ClipBounds
		{
			get
			{
				return GetEffect(pdf.PageSize);
			}
		}

		public override void Rotate(double x, double y, double angle)
		{
			pdf.Rotate(x, y, angle);
		}

		public override void Scale(double sx, double sy)
		{
			pdf.ScaleBy(sx, sy);
		}
		
		public override void Scale(double sx, double sy, double tx, double ty)
		{
			pdf.ScaleBy(sx, sy, tx, ty);
		}

        public override TPointF Transform(TPointF point)
        {
            return pdf.Transform(point);
        }

        /// <summary>
        /// Applies the given matrix through the static base helper and ignores the writer's current
        /// transform, unlike Transform.
        /// </summary>
        public TPointF CreateProperty(TPointF point, double[] matrix)
        {
            return TBaseGraphics.Transform(point, matrix);
        }

		public override void SaveState()
		{
			pdf.SaveState();
		}
		
		public override void RestoreState()
		{
			pdf.RestoreState();
		}
		
		public override double[] GetMatrix()
		{
			return pdf.GetMatrix();			
		}

        /// <summary>
        /// Draws only the plain string and passes y minus the font descent to the writer. With
        /// advance set, x moves right by the measured width: x = 10 and a 25-wide string leave x at
        /// 35.
        /// </summary>
        public override void DrawString(TTextAndUnicodeInfo text, TUIFont font, TUITextDecoration decoration, TUIBrush brush, ref double x, double y, bool advance, double width, TUIInfo adapter = null)
        {
            pdf.DrawString((string)text.Text, font, decoration, brush, x, y - pdf.FontDescent(font));

            if (advance)
            {
                x = x + MeasureString(text, font, new TPointF(x, y), adapter).Width;
            }
        }

        /// <summary>
        /// Same as the brush overload, except that the pen is also passed to the writer.
        /// </summary>
        public override void DrawString(TTextAndUnicodeInfo text, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush brush, ref double x, double y, bool advance, double width, TUIInfo adapter = null)
        {
            pdf.DrawString((string)text.Text, font, decoration, pen, brush, x, y - pdf.FontDescent(font));

            if (advance)
            {
                x = x + MeasureString(text, font, new TPointF(x, y), adapter).Width;
            }
        }

        /// <summary>
        /// Returns x unchanged for every reading order.
        /// </summary>
        public override double IncX(double x, TFlxReadingOrder readingOrder)
        {
            return x;
        }

        public override TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TPointF position, TUIInfo adapter)
        {
            return pdf.MeasureString((string)text.Text, font);
        }

        /// <summary>
        /// For null or empty text, measures the TTextAndUnicodeInfo.Mg sample instead and sets the
        /// width to zero, so an empty line still has a height but takes no horizontal room.
        /// </summary>
        public override TUISize MeasureStringEmptyHasHeight(TTextAndUnicodeInfo text, TUIFont font, TUIInfo adapter)
        {
            if (text.Text == (TRichString)null || text.Text.Length == 0)
            {
                TUISize mt = MeasureString(TTextAndUnicodeInfo.Mg, font, adapter);
                mt.Width = 0;
                return mt;
            }
            else return MeasureString(text, font, adapter);
        }

        /// <summary>
        /// Like the positioned overload, the result depends only on the plain string and the font.
        /// </summary>
        public override TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TUIInfo adapter = null)
        {
            return pdf.MeasureString((string)text.Text, font);
        }

        public override double FontDescent(TUIFont font)
        {
            return pdf.FontDescent(font);
        }
        
        public override double FontLinespacing(TUIFont font)
        {
            return pdf.FontLinespacing(font);
        }

        /// <summary>
        /// A null pen draws nothing.
        /// </summary>
        public override void DrawLinesWithoutArrows(TUIPen pen, TPointF[] points)
        {
            if (pen == null) return;
            pdf.DrawLines(pen, points);
        }

        public override void FillRectangle(TUIBrush brush, TUIRectangle area)
        {
            if (brush == null) return;
            pdf.FillRectangle(brush, area.X, area.Y, area.Width, area.Height);
        }

        /// <summary>
        /// With a clipping style, nothing is painted. The rectangle instead narrows the PDF clip,
        /// or excludes that area for Exclude. clipSaved is then set with an empty clipRect, so a
        /// later ResetClip restores the state and SetClipReplace never skips its rectangle.
        /// </summary>
        public override void FillRectangle(TUIBrush brush, TUIRectangle rect, TClippingStyle clippingStyle)
        {
            if (brush == null) return;
            if (clippingStyle == TClippingStyle.None)
            {
                pdf.FillRectangle(brush, rect.X, rect.Y, rect.Width, rect.Height);
                return;
            }
         
            if (brush != null)
            {
                pdf.ClipRectangle(rect.X, rect.Y, rect.Width, rect.Height, clippingStyle == TClippingStyle.Exclude);
                SetClipState(true, TUIRectangle.Empty);
            }
        }

        public override void FillRectangle(TUIBrush brush, double left, double top, double right, double bottom)
        {
            if (brush == null) return;
            pdf.FillRectangle(brush, left, top, right, bottom);
        }

        public override void DrawRectangle(TUIPen pen, double left, double top, double right, double bottom)
        {
            if (pen == null) return;
            pdf.DrawRectangle(pen, left, top, right, bottom);
        }

        /// <summary>
        /// There are no null checks here; the pen and brush go to the writer as given.
        /// </summary>
        public override void DrawAndFillRectangle(TUIPen pen, TUIBrush brush, double left, double top, double right, double bottom)
        {
            pdf.DrawAndFillRectangle(pen, brush, left, top, right, bottom);
        }

        /// <summary>
        /// Draws and fills one Bezier path with no clipping by wrapping the points in a one-element
        /// array through TestBool.
        /// </summary>
        public void DeepClone(TUIPen pen, TUIBrush brush, TPointF[] points)
        {
            TestBool(pen, brush, points, TClippingStyle.None);
        }
        
        /// <summary>
        /// Passes null for closeCurve and leaves closing to the writer.
        /// </summary>
        public void TestBool(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
        {
            DrawAndFillBeziersWithoutArrows(pen, brush, new TPointF[][]{points}, null, clippingStyle);
        }

        /// <summary>
        /// Clipping only happens when a brush is given. With a null brush and a clipping style,
        /// nothing is drawn or clipped.
        /// </summary>
        public override void DrawAndFillBeziersWithoutArrows(TUIPen pen, TUIBrush brush, TPointF[][] points, bool[] closeCurve, TClippingStyle clippingStyle)
        {
            if (clippingStyle == TClippingStyle.None)
            {
                pdf.DrawAndFillMultiBeziers(pen, brush, points, closeCurve);
                return;
            }
         
            if (brush != null)
            {
                pdf.ClipMultiBeziers(clippingStyle == TClippingStyle.Exclude, points);
                SetClipState(true, TUIRectangle.Empty);
            }
        }

        /// <summary>
        /// Shortcut to DrawAndFillPolygon with no clipping.
        /// </summary>
        public void TestDropDups(TUIPen pen, TUIBrush brush, TPointF[] points)
        {
			DrawAndFillPolygon(pen, brush, points, TClippingStyle.None);
        }
        
        public override void DrawAndFillPolygon(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
        {
            if (clippingStyle == TClippingStyle.None)
            {
                pdf.DrawAndFillPolygon(pen, brush, points);
                return;
            }

            if (brush != null)
            {
                pdf.ClipPolygon(points, clippingStyle == TClippingStyle.Exclude);
                SetClipState(true, TUIRectangle.Empty);
            }
        }

        public override void DrawImage(TUIImage image, TUIRectangle destRect, TUIRectangle srcRect, long transparentColor, int brightness, int contrast, int gamma, TUIColor shadowColor, Stream imageData, Stream altImageData)
        {
            // Convert.ToInt32 rounds, so a source width or height of 0.4 counts as zero and
            // nothing is drawn.
            if (Convert.ToInt32(srcRect.Width) <= 0 || Convert.ToInt32(srcRect.Height) <= 0) return;

            // Resampling is needed when any adjustment differs from its neutral value (brightness
            // 0, contrast 65536, gamma 0, no shadow colour), or when a transparent colour is set
            // on an image that is not JPEG.
            bool reSample = brightness != 0 || contrast != 65536 || gamma != 0 || shadowColor != TUIColor.Empty;
            reSample = reSample || image.RawFormat != TXlsImgType.Jpeg && !(transparentColor == -1);

            // The stored encoded data is reused only for an unadjusted image shown whole. For
            // example, a 100 by 50 image with srcRect (0, 0, 100, 50) and no adjustments goes
            // straight to the writer along with imageData.
            if (!reSample && srcRect.Top == 0 && srcRect.Left == 0 && srcRect.Width == image.Width && srcRect.Height == image.Height)
            {
                pdf.DrawImage(image, destRect, imageData, transparentColor, image.RawFormat == TXlsImgType.Jpeg);
                return;
            }
    
            using(TUIImage img = image.GetImageWithAtts(srcRect, transparentColor, brightness, contrast, gamma, shadowColor, reSample) ) 
            {
                // When GetImageWithAtts returns null, the original image and data are drawn, so
                // cropping and adjustments are not applied.
                if (img == null) 
                {
                    pdf.DrawImage(image, destRect, imageData, transparentColor, image.RawFormat == TXlsImgType.Jpeg);
                    return;
                }

                // The JPEG flag comes from the source image's format.
                bool jpeg = image.RawFormat == TXlsImgType.Jpeg;

                pdf.DrawImage(img, destRect, null, -1, jpeg); //transparencyKey is already included in the image.
            }
        }

        public override void DrawLineWithoutArrows(TUIPen pen, double x1, double y1, double x2, double y2)
        {
            if (pen == null) return;
            pdf.DrawLine(pen, x1, y1, x2, y2);
        }

        private void SetClipState(bool clipSaved, TUIRectangle clipRect)
        {
            this.clipSaved = clipSaved;
            this.clipRect = clipRect;
        }

        public override void SetClipIntersect(TUIRectangle rect)
        {
            // Intersects with the current clip instead of replacing it. The empty rectangle stored
            // here means a later SetClipReplace call never treats its rectangle as already
            // applied.
            pdf.IntersectClipRegion(rect);
            SetClipState(true, TUIRectangle.Empty);
        }
        
        /// <summary>
        /// If an earlier clip narrowed the state, the state is restored and saved again before
        /// intersecting, so the new rectangle replaces the old clip instead of compounding it.
        /// </summary>
        public override void SetClipReplace(TUIRectangle rect)
        {
            if (clipRect != TUIRectangle.Empty && clipRect == rect) return; //do not asign clip if it is already assigned.
            if (clipSaved)
            {
                pdf.RestoreState();
                pdf.SaveState();
            }

            pdf.IntersectClipRegion(rect);
            SetClipState(true, rect);
        }

        /// <summary>
        /// Does nothing while no clip is in effect, so repeated calls restore the state only once.
        /// </summary>
        public override void ResetClip()
        {
            if (!clipSaved) return;
            pdf.RestoreState(); //restore initial clip.
            pdf.SaveState(); //In case user asigns another clip region, we will have something to restore from.
            SetClipState(false, TUIRectangle.Empty);
        }

        /// <summary>
        /// Pushes a PDF graphics state without touching clipSaved or clipRect.
        /// </summary>
        public void DeleteBlobImpl()
        {
            pdf.SaveState();
        }

        /// <summary>
        /// Pops a PDF graphics state without updating clipSaved or clipRect.
        /// </summary>
        public void UnclosedString()
        {
            pdf.RestoreState();
        }

        /// <summary>
        /// A FormatException from the writer is swallowed and the link is skipped. When tracing is
        /// on, a TMalformedUrlError holding the message and the href is recorded.
        /// </summary>
        public override void AddHyperlink(double x, double y, double w, double h, string href, string hint)
        {
            try
            {
                pdf.Hyperlink(x, y, w, h, href);
            }
            catch (FormatException ex)
            {
                if (FlexCelTrace.Process) FlexCelTrace.AddWithAlias(new TMalformedUrlError(ex.Message, href));
            }

        }

        /// <summary>
        /// Link to a page of the document. Unlike AddHyperlink, exceptions from the writer are not
        /// caught here.
        /// </summary>
        public void ThisExplicit(double x, double y, double w, double h, int pageNumber, double viewX, double viewY)
        {
            pdf.Hyperlink(x, y, w, h, pageNumber, viewX, viewY);
        }

        /// <summary>
        /// Every comment uses the shared square, note-icon properties declared below.
        /// </summary>
        public override void AddComment(double x, double y, double w, double h, string comment)
        {
            pdf.Comment(x, y, w, h, comment, commentProperties);
        }

        /// <summary>
        /// Default fill from CreateSFormat; null before it runs and after DestroySFormat.
        /// </summary>
        public TUIBrush ConnectionType
        {
            get
            {
                return fill;
            }
        }

        /// <summary>
        /// Default white background from CreateSFormat, with the same lifetime as ConnectionType.
        /// </summary>
        public TUIBrush Assets
        {
            get
            {
                return backFill;
            }
        }

        /// <summary>
        /// Default black pen from CreateSFormat, with the same lifetime as ConnectionType.
        /// </summary>
        public TUIPen BaseTimeUtc
        {
            get
            {
                return strokePen;
            }
        }

        /// <summary>
        /// Returns false; the DrawString methods here draw only the plain string of the text.
        /// </summary>
        public override bool CanRenderRichText
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Created once and shared by every AddComment call.
        /// </summary>
        private static readonly TPdfCommentProperties commentProperties = new TPdfCommentProperties(TPdfCommentType.Square, TPdfCommentIcon.Note, 0, Colors.White, Colors.Black);

        private PdfWriter pdf;

        private TUIBrush fill;
        private TUIBrush backFill;
        private TUIPen strokePen;

        /// <summary>
        /// True while the PDF clip has been narrowed since the last ResetClip. ResetClip and
        /// SetClipReplace use it to decide whether to restore the state.
        /// </summary>
        bool clipSaved;
        /// <summary>
        /// The last rectangle set by SetClipReplace, or Empty after any other clip change, so the
        /// skip check cannot match.
        /// </summary>
        TUIRectangle clipRect = TUIRectangle.Empty;

    }
}
