using System;
using System.IO;

namespace FlexCel.Core
{
	/// <summary>
	/// Base of the surfaces the renderers draw on. A surface implements the primitives (lines
	/// without arrows, fills, text, images, transform and clipping); this class adds what is built
	/// on them: arrows at the ends of lines, shorter overloads, the shared black and white brushes
	/// and the matrix arithmetic.
	/// </summary>
	public abstract class TBaseGraphics: IFlxGraphics
	{
		#region Variables
		private TUIBrush FBrushesWhite;
		private TUIBrush FBrushesBlack;
		#endregion

		#region State
		/// <inheritdoc />
		public abstract TUIRectangle ClipBounds { get; }

		/// <summary>
		/// False unless a surface says it can draw rich strings by itself.
		/// </summary>
		public virtual bool CanRenderRichText { get { return false; } }

		/// <summary>
		/// Gets the surface ready to draw text. Surfaces that need nothing for it keep this one.
		/// </summary>
		public virtual void CreateSFormat()
		{
		}

		/// <summary>
		/// Frees what <see cref="CreateSFormat"/> made. Surfaces whose CreateSFormat makes nothing
		/// that needs freeing keep this one.
		/// </summary>
		public virtual void DestroySFormat()
		{
		}

		/// <summary>
		/// A white solid brush made on first use and kept for the life of the surface.
		/// </summary>
		public TUIBrush BrushesWhite
		{
			get
			{
				if (FBrushesWhite == null) FBrushesWhite = TUISolidBrush.Create(Colors.White);
				return FBrushesWhite;
			}
		}

		/// <summary>
		/// A black solid brush made on first use and kept for the life of the surface.
		/// </summary>
		public TUIBrush BrushesBlack
		{
			get
			{
				if (FBrushesBlack == null) FBrushesBlack = TUISolidBrush.Create(Colors.Black);
				return FBrushesBlack;
			}
		}

		/// <inheritdoc />
		public abstract void SaveState();

		/// <inheritdoc />
		public abstract void RestoreState();

		/// <summary>
		/// Saves the state, so <see cref="ResetTransform"/> brings back the transform.
		/// </summary>
		public void SaveTransform()
		{
			SaveState();
		}

		/// <summary>
		/// Restores the state saved by <see cref="SaveTransform"/>.
		/// </summary>
		public void ResetTransform()
		{
			RestoreState();
		}
		#endregion

		#region Transform
		/// <inheritdoc />
		public abstract void Rotate(double cx, double cy, double degrees);

		/// <inheritdoc />
		public abstract void Scale(double scaleX, double scaleY);

		/// <inheritdoc />
		public abstract void Scale(double cx, double cy, double scaleX, double scaleY);

		/// <inheritdoc />
		public abstract TPointF Transform(TPointF point);

		/// <inheritdoc />
		public abstract double[] GetMatrix();

		TPointF IFlxGraphics.Transform(TPointF point, double[] matrix)
		{
			return Transform(point, matrix);
		}

		/// <summary>
		/// Applies matrix [m11, m12, m21, m22, dx, dy] to p: x' = m11 x + m21 y + dx and
		/// y' = m12 x + m22 y + dy.
		/// </summary>
		public static TPointF Transform(TPointF p, double[] matrix)
		{
			return new TPointF(matrix[0] * p.X + matrix[2] * p.Y + matrix[4], matrix[1] * p.X + matrix[3] * p.Y + matrix[5]);
		}

		/// <summary>
		/// Moves the origin of matrix to (x, y) of its own coordinates.
		/// </summary>
		public static void TranslateMatrix(ref double[] matrix, double x, double y)
		{
			matrix[4] += x * matrix[0] + y * matrix[2];
			matrix[5] += x * matrix[1] + y * matrix[3];
		}

		/// <summary>
		/// Scales the axes of matrix by (scaleX, scaleY).
		/// </summary>
		public static void ScaleMatrix(ref double[] matrix, double scaleX, double scaleY)
		{
			matrix[0] *= scaleX;
			matrix[1] *= scaleX;
			matrix[2] *= scaleY;
			matrix[3] *= scaleY;
		}

		/// <summary>
		/// Turns the axes of matrix by the angle whose cosine and sine are given.
		/// </summary>
		public static void RotateMatrix(ref double[] matrix, double cos, double sin)
		{
			for (int i = 0; i < 2; i++)
			{
				double m = matrix[i] * cos + matrix[2 + i] * sin;
				matrix[2 + i] = -matrix[i] * sin + matrix[2 + i] * cos;
				matrix[i] = m;
			}
		}
		#endregion

		#region Clipping
		/// <inheritdoc />
		public abstract void SetClipReplace(TUIRectangle rect);

		/// <inheritdoc />
		public abstract void SetClipIntersect(TUIRectangle rect);

		/// <inheritdoc />
		public abstract void ResetClip();
		#endregion

		#region Lines and shapes
		/// <summary>
		/// Draws the line shortened where the arrows of the pen go, then the arrows.
		/// </summary>
		public void DrawLine(TUIPen pen, double x1, double y1, double x2, double y2)
		{
			if (pen == null) return;
			TPointF NewStart, NewEnd;
			OrderDetail.InsertRange(pen, x1, y1, x2, y2, x1, y1, x2, y2, out NewStart, out NewEnd);
			DrawLineWithoutArrows(pen, NewStart.X, NewStart.Y, NewEnd.X, NewEnd.Y);
			OrderDetail.GetNewInstance(this, pen, x1, y1, x2, y2, TClippingStyle.None);
		}

		/// <inheritdoc />
		public abstract void DrawLineWithoutArrows(TUIPen pen, double x1, double y1, double x2, double y2);

		/// <summary>
		/// Draws the polyline shortened where the arrows of the pen go, then the arrows.
		/// </summary>
		public void DrawLines(TUIPen pen, TPointF[] points)
		{
			if (pen == null || points == null) return;
			DrawLinesWithoutArrows(pen, OrderDetail.AcquireLease(pen, points));
			OrderDetail.ReadOperator(this, pen, points, TClippingStyle.None);
		}

		/// <inheritdoc />
		public abstract void DrawLinesWithoutArrows(TUIPen pen, TPointF[] points);

		/// <inheritdoc />
		public abstract void DrawRectangle(TUIPen pen, double x, double y, double w, double h);

		/// <inheritdoc />
		public abstract void DrawAndFillRectangle(TUIPen pen, TUIBrush brush, double x, double y, double w, double h);

		/// <summary>
		/// Fills and draws a polygon without clipping.
		/// </summary>
		public void DrawAndFillPolygon(TUIPen pen, TUIBrush brush, TPointF[] points)
		{
			DrawAndFillPolygon(pen, brush, points, TClippingStyle.None);
		}

		/// <inheritdoc />
		public abstract void DrawAndFillPolygon(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle);

		/// <summary>
		/// Fills and draws a Bezier curve without clipping.
		/// </summary>
		public void DrawAndFillBeziers(TUIPen pen, TUIBrush brush, TPointF[] points, bool closeCurve)
		{
			DrawAndFillBeziers(pen, brush, points, closeCurve, TClippingStyle.None);
		}

		/// <summary>
		/// Fills the whole curve, then draws it shortened where the arrows of the pen go, then the
		/// arrows. Closed curves, clipping and pens without arrows go straight to
		/// <see cref="DrawAndFillBeziersWithoutArrows"/>.
		/// </summary>
		public void DrawAndFillBeziers(TUIPen pen, TUIBrush brush, TPointF[] points, bool closeCurve, TClippingStyle clippingStyle)
		{
			if (points == null) return;
			TPointF[] Shortened = closeCurve || clippingStyle != TClippingStyle.None ? points : OrderDetail.AcquireLease(pen, points);
			if (ReferenceEquals(Shortened, points))
			{
				DrawAndFillBeziersWithoutArrows(pen, brush, new TPointF[][] { points }, new bool[] { closeCurve }, clippingStyle);
				return;
			}

			if (brush != null) DrawAndFillBeziersWithoutArrows(null, brush, new TPointF[][] { points }, new bool[] { false }, clippingStyle);
			DrawAndFillBeziersWithoutArrows(pen, null, new TPointF[][] { Shortened }, new bool[] { false }, clippingStyle);
			OrderDetail.ReadOperator(this, pen, points, clippingStyle);
		}

		/// <summary>
		/// Fills and draws a path of several Bezier figures (closeCurve says which are closed). A path of one figure gets
		/// the arrows of the pen as <see cref="DrawAndFillBeziers(TUIPen, TUIBrush, TPointF[], bool, TClippingStyle)"/> draws them;
		/// a path of several is filled as one shape, so that its inner figures make holes, and drawn without arrows.
		/// </summary>
		public void DrawAndFillBeziers(TUIPen pen, TUIBrush brush, TPointF[][] points, bool[] closeCurve, TClippingStyle clippingStyle)
		{
			if (points == null) return;
			if (points.Length == 1)
			{
				DrawAndFillBeziers(pen, brush, points[0], closeCurve[0], clippingStyle);
				return;
			}

			DrawAndFillBeziersWithoutArrows(pen, brush, points, closeCurve, clippingStyle);
		}

		/// <inheritdoc />
		public abstract void DrawAndFillBeziersWithoutArrows(TUIPen pen, TUIBrush brush, TPointF[][] points, bool[] closeCurve, TClippingStyle clippingStyle);

		/// <inheritdoc />
		public abstract void FillRectangle(TUIBrush brush, TUIRectangle rect);

		/// <inheritdoc />
		public abstract void FillRectangle(TUIBrush brush, TUIRectangle rect, TClippingStyle clippingStyle);

		/// <inheritdoc />
		public abstract void FillRectangle(TUIBrush brush, double x, double y, double width, double height);
		#endregion

		#region Images
		/// <inheritdoc />
		public abstract void DrawImage(TUIImage image, TUIRectangle destRect, TUIRectangle sourceRect, long transparentColor, int brightness, int contrast, int gamma, TUIColor recolor, Stream imageData, Stream altImageData);
		#endregion

		#region Text
		/// <inheritdoc />
		public abstract void DrawString(TTextAndUnicodeInfo text, TUIFont font, TUITextDecoration decoration, TUIBrush brush, ref double x, double y, bool advanceX, double textWidth, TUIInfo uiInfo = null);

		/// <inheritdoc />
		public abstract void DrawString(TTextAndUnicodeInfo text, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush brush, ref double x, double y, bool advanceX, double textWidth, TUIInfo uiInfo = null);

		/// <inheritdoc />
		public abstract TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TUIInfo uiInfo = null);

		/// <inheritdoc />
		public abstract TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TPointF point, TUIInfo uiInfo);

		/// <inheritdoc />
		public abstract TUISize MeasureStringEmptyHasHeight(TTextAndUnicodeInfo text, TUIFont font, TUIInfo uiInfo);

		/// <inheritdoc />
		public abstract double FontDescent(TUIFont font);

		/// <inheritdoc />
		public abstract double FontLinespacing(TUIFont font);

		/// <inheritdoc />
		public abstract double IncX(double x, TFlxReadingOrder readingOrder);
		#endregion

		#region Links
		/// <summary>
		/// Surfaces without links (bitmaps, printers) keep nothing; those with links override this.
		/// </summary>
		public virtual void AddHyperlink(double x, double y, double width, double height, string url, string hint)
		{
		}

		/// <summary>
		/// Surfaces without comments (bitmaps, printers) keep nothing; those with comments override this.
		/// </summary>
		public virtual void AddComment(double x, double y, double width, double height, string comment)
		{
		}
		#endregion

		#region Tags
		private int FTagId;
		private int FOpenTags;

		/// <summary>
		/// Untagged surfaces only count the tags, so that ids and nesting stay as a tagged surface would see them; tagged surfaces override this.
		/// </summary>
		public virtual void TagContentBegin(AdHocHandler kind, string altText)
		{
			FTagId++;
			FOpenTags++;
		}

		/// <inheritdoc/>
		public virtual void TagCellBegin(int row, int col)
		{
			FTagId++;
			FOpenTags++;
		}

		/// <inheritdoc/>
		public virtual void TagContentEnd()
		{
			if (FOpenTags > 0) FOpenTags--;
		}

		/// <inheritdoc/>
		public virtual void TagRow(int row, int firstTagId)
		{
		}

		/// <inheritdoc/>
		public virtual void ResetCurrentTag()
		{
			FTagId = 0;
			FOpenTags = 0;
		}

		/// <inheritdoc/>
		public virtual int CurrentTagId { get { return FTagId; } }
		#endregion
	}
}
