using System.IO;

namespace FlexCel.Core
{
	/// <summary>
	/// A surface the renderers draw sheets, charts and shapes on: a screen or bitmap canvas, a PDF or
	/// SVG page, or a recorder that only measures. <see cref="TBaseGraphics"/> implements the parts
	/// that are the same for all of them.
	/// </summary>
	public interface IFlxGraphics
	{
		#region State
		/// <summary>
		/// The current clipping rectangle, in the coordinates the caller draws in.
		/// </summary>
		TUIRectangle ClipBounds { get; }

		/// <summary>
		/// True when <see cref="DrawString(TTextAndUnicodeInfo, TUIFont, TUITextDecoration, TUIBrush, ref double, double, bool, double, TUIInfo)"/>
		/// can draw every run of a rich string by itself, given a <see cref="TUIInfo"/>.
		/// </summary>
		bool CanRenderRichText { get; }

		/// <summary>
		/// Gets the surface ready to draw text. Each call must be matched by a <see cref="DestroySFormat"/>.
		/// </summary>
		void CreateSFormat();

		/// <summary>
		/// Frees what <see cref="CreateSFormat"/> made.
		/// </summary>
		void DestroySFormat();

		/// <summary>
		/// A white solid brush that belongs to the surface. Don't dispose it.
		/// </summary>
		TUIBrush BrushesWhite { get; }

		/// <summary>
		/// A black solid brush that belongs to the surface. Don't dispose it.
		/// </summary>
		TUIBrush BrushesBlack { get; }

		/// <summary>
		/// Saves the transform and the clipping region. Each call must be matched by a <see cref="RestoreState"/>.
		/// </summary>
		void SaveState();

		/// <summary>
		/// Goes back to the state of the last <see cref="SaveState"/>.
		/// </summary>
		void RestoreState();

		/// <summary>
		/// Saves the transform before it is changed. Each call must be matched by a <see cref="ResetTransform"/>.
		/// </summary>
		void SaveTransform();

		/// <summary>
		/// Goes back to the transform of the last <see cref="SaveTransform"/>.
		/// </summary>
		void ResetTransform();
		#endregion

		#region Transform
		/// <summary>
		/// Turns later drawing degrees around (cx, cy).
		/// </summary>
		void Rotate(double cx, double cy, double degrees);

		/// <summary>
		/// Scales later drawing by (scaleX, scaleY).
		/// </summary>
		void Scale(double scaleX, double scaleY);

		/// <summary>
		/// Scales later drawing by (scaleX, scaleY) around (cx, cy).
		/// </summary>
		void Scale(double cx, double cy, double scaleX, double scaleY);

		/// <summary>
		/// Where point lands on the surface with the current transform.
		/// </summary>
		TPointF Transform(TPointF point);

		/// <summary>
		/// Where point lands with the transform matrix ([m11, m12, m21, m22, dx, dy]).
		/// </summary>
		TPointF Transform(TPointF point, double[] matrix);

		/// <summary>
		/// The current transform as [m11, m12, m21, m22, dx, dy].
		/// </summary>
		double[] GetMatrix();
		#endregion

		#region Clipping
		/// <summary>
		/// Clips later drawing to rect, replacing the clipping region.
		/// </summary>
		void SetClipReplace(TUIRectangle rect);

		/// <summary>
		/// Clips later drawing to the part of the clipping region inside rect.
		/// </summary>
		void SetClipIntersect(TUIRectangle rect);

		/// <summary>
		/// Removes all clipping.
		/// </summary>
		void ResetClip();
		#endregion

		#region Lines and shapes
		/// <summary>
		/// Draws a line, with the arrows of the pen.
		/// </summary>
		void DrawLine(TUIPen pen, double x1, double y1, double x2, double y2);

		/// <summary>
		/// Draws a line, without arrows.
		/// </summary>
		void DrawLineWithoutArrows(TUIPen pen, double x1, double y1, double x2, double y2);

		/// <summary>
		/// Draws a polyline, with the arrows of the pen.
		/// </summary>
		void DrawLines(TUIPen pen, TPointF[] points);

		/// <summary>
		/// Draws a polyline, without arrows.
		/// </summary>
		void DrawLinesWithoutArrows(TUIPen pen, TPointF[] points);

		/// <summary>
		/// Draws the border of a rectangle.
		/// </summary>
		void DrawRectangle(TUIPen pen, double x, double y, double w, double h);

		/// <summary>
		/// Fills a rectangle with brush (if not null) and draws its border with pen (if not null).
		/// </summary>
		void DrawAndFillRectangle(TUIPen pen, TUIBrush brush, double x, double y, double w, double h);

		/// <summary>
		/// Fills a polygon with brush (if not null) and draws its border with pen (if not null).
		/// </summary>
		void DrawAndFillPolygon(TUIPen pen, TUIBrush brush, TPointF[] points);

		/// <summary>
		/// Fills a polygon, or with a clipping style other than None, clips to it or to outside it.
		/// </summary>
		void DrawAndFillPolygon(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle);

		/// <summary>
		/// Fills and draws a Bezier curve (start point, then three points a segment), with the
		/// arrows of the pen unless it is closed.
		/// </summary>
		void DrawAndFillBeziers(TUIPen pen, TUIBrush brush, TPointF[] points, bool closeCurve);

		/// <summary>
		/// Fills and draws a Bezier curve, or with a clipping style other than None, clips to it.
		/// </summary>
		void DrawAndFillBeziers(TUIPen pen, TUIBrush brush, TPointF[] points, bool closeCurve, TClippingStyle clippingStyle);

		/// <summary>
		/// Fills and draws a set of Bezier curves as one path; closeCurve[i] tells whether curve i is closed.
		/// A path of one open curve gets the arrows of the pen.
		/// </summary>
		void DrawAndFillBeziers(TUIPen pen, TUIBrush brush, TPointF[][] points, bool[] closeCurve, TClippingStyle clippingStyle);

		/// <summary>
		/// Fills and draws a set of Bezier curves as one path, without arrows. closeCurve[i] tells
		/// whether curve i is closed.
		/// </summary>
		void DrawAndFillBeziersWithoutArrows(TUIPen pen, TUIBrush brush, TPointF[][] points, bool[] closeCurve, TClippingStyle clippingStyle);

		/// <summary>
		/// Fills a rectangle.
		/// </summary>
		void FillRectangle(TUIBrush brush, TUIRectangle rect);

		/// <summary>
		/// Fills a rectangle, or with a clipping style other than None, clips to it or to outside it.
		/// </summary>
		void FillRectangle(TUIBrush brush, TUIRectangle rect, TClippingStyle clippingStyle);

		/// <summary>
		/// Fills a rectangle.
		/// </summary>
		void FillRectangle(TUIBrush brush, double x, double y, double width, double height);
		#endregion

		#region Images
		/// <summary>
		/// Draws the part sourceRect (in pixels) of image into destRect. transparentColor
		/// (0x00BBGGRR, -1 for none), brightness, contrast, gamma and recolor change the image as in
		/// <see cref="TUIImage"/>; imageData and altImageData are the stored bytes of the image (and
		/// of its vector version), which some surfaces embed as they are.
		/// </summary>
		void DrawImage(TUIImage image, TUIRectangle destRect, TUIRectangle sourceRect, long transparentColor, int brightness, int contrast, int gamma, TUIColor recolor, Stream imageData, Stream altImageData);
		#endregion

		#region Text
		/// <summary>
		/// Draws text with its baseline at y, starting at x. When advanceX is true, x moves past the
		/// text (to the left for right to left text). textWidth is the width the text is laid out
		/// in: right to left text starts at its right end. uiInfo, when not null, lets a surface
		/// that <see cref="CanRenderRichText"/> draw each run of a rich string.
		/// </summary>
		void DrawString(TTextAndUnicodeInfo text, TUIFont font, TUITextDecoration decoration, TUIBrush brush, ref double x, double y, bool advanceX, double textWidth, TUIInfo uiInfo = null);

		/// <summary>
		/// Draws text filled with brush (if not null) and outlined with pen (if not null).
		/// </summary>
		void DrawString(TTextAndUnicodeInfo text, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush brush, ref double x, double y, bool advanceX, double textWidth, TUIInfo uiInfo = null);

		/// <summary>
		/// Size of text drawn with font.
		/// </summary>
		TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TUIInfo uiInfo = null);

		/// <summary>
		/// Size of text drawn with font at point.
		/// </summary>
		TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TPointF point, TUIInfo uiInfo);

		/// <summary>
		/// Size of text drawn with font; an empty text has the height of a line.
		/// </summary>
		TUISize MeasureStringEmptyHasHeight(TTextAndUnicodeInfo text, TUIFont font, TUIInfo uiInfo);

		/// <summary>
		/// Distance from the baseline to the bottom of font, in the units of the surface.
		/// </summary>
		double FontDescent(TUIFont font);

		/// <summary>
		/// Leading of font, in the units of the surface.
		/// </summary>
		double FontLinespacing(TUIFont font);

		/// <summary>
		/// The horizontal offset x as the surface applies it for readingOrder (surfaces that lay right to left text out from its right end mirror it).
		/// </summary>
		double IncX(double x, TFlxReadingOrder readingOrder);
		#endregion

		#region Links
		/// <summary>
		/// Makes the rectangle (x, y, width, height) a link to url, with hint as its tooltip, on
		/// surfaces that have links.
		/// </summary>
		void AddHyperlink(double x, double y, double width, double height, string url, string hint);

		/// <summary>
		/// Adds a comment with the given text over the rectangle (x, y, width, height), on surfaces that hold comments.
		/// </summary>
		void AddComment(double x, double y, double width, double height, string comment);
		#endregion

		#region Tags
		/// <summary>
		/// Opens a tagged block of the given kind (a table, its header rows or columns, a figure...), with alternate text or null.
		/// Every call is closed by <see cref="TagContentEnd"/>.
		/// </summary>
		void TagContentBegin(AdHocHandler kind, string altText);

		/// <summary>
		/// Opens the tag of the cell at the given row and column of the table being drawn (from 0); closed by <see cref="TagContentEnd"/>.
		/// </summary>
		void TagCellBegin(int row, int col);

		/// <summary>
		/// Closes the block opened last by <see cref="TagContentBegin"/> or <see cref="TagCellBegin"/>.
		/// </summary>
		void TagContentEnd();

		/// <summary>
		/// Closes the row (from 0) of the table being drawn; its cells are the ones tagged since the tag id <paramref name="firstTagId"/>.
		/// </summary>
		void TagRow(int row, int firstTagId);

		/// <summary>
		/// Forgets the tags opened on this surface, before a new page is drawn.
		/// </summary>
		void ResetCurrentTag();

		/// <summary>
		/// Id of the next tag that will be opened on this surface.
		/// </summary>
		int CurrentTagId { get; }
		#endregion
	}
}
