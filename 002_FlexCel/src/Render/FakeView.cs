/*
 * Works out the area that drawing would cover, without painting anything. The rectangle, fill and
 * text calls add the transformed corners of their shape to a running bounding box. The class keeps
 * its own transformation matrix, which Rotate and Scale change and SaveState and RestoreState save
 * and restore on a stack. Clip bounds, font descent and text measurement come from the wrapped
 * canvas. After drawing, EnableCaching returns the box that has built up, in transformed
 * coordinates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class FakeView: TBaseGraphics
	{
		private readonly IFlxGraphics RealCanvas;
		#region Private Variables
		/// <summary>
		/// Running box in transformed space. It is only meaningful once HasBounds is true; top is
		/// the minimum Y and bottom the maximum Y.
		/// </summary>
		private double BoundsLeft = 0;
		private double BoundsBottom = 0;
		private double BoundsTop = 0;
		private double BoundsRight = 0;
		
		/// <summary>
		/// Starts as the identity matrix. Transformations change it in place through ref calls,
		/// which is why SaveState stores a clone.
		/// </summary>
		private double[] Matrix = {1, 0, 0, 1, 0, 0};
		private readonly Stack<double[]> SavedMatrices = new Stack<double[]>();
		/// <summary>
		/// False until the first shape is added, so the first shape sets the box outright instead
		/// of being merged with the zeroed fields.
		/// </summary>
		private bool HasBounds = false;

		#endregion

		public FakeView(IFlxGraphics virtualObject)
		{
			this.RealCanvas = virtualObject;	
			BoundsLeft = 0;
			BoundsRight = 0;
			BoundsBottom = 0;
			BoundsTop = 0;
			HasBounds = false;
		}
		
		public override TUIRectangle ClipBounds
		{
			get
			{
				return RealCanvas.ClipBounds;
			}
		}

		public override bool CanRenderRichText
		{
			get
			{
				return false;
			}
		}

		public override void CreateSFormat()
		{
		}

		public override void DestroySFormat()
		{
		}

		public override void DrawAndFillBeziersWithoutArrows(TUIPen pen, TUIBrush brush, TPointF[][] bezierGroups, bool[] beziers, TClippingStyle clippingStyle)
		{

		}

		public override void DrawAndFillPolygon(TUIPen pen, TUIBrush brush, TPointF[] polygon, TClippingStyle clippingStyle)
		{

		}

		public override void DrawAndFillRectangle(TUIPen pen, TUIBrush fillBrush, double left, double top, double width, double height)
		{
			AddRect(new TUIRectangle(left, top, width, height));
		}

		public override void DrawImage(TUIImage img, TUIRectangle destRect, TUIRectangle sourceRect, long version, int imageWidth, int imageHeight, int imageResolutionX, TUIColor alphaColor, Stream origStream, Stream cachableStream)
		{

		}

		public override void DrawLineWithoutArrows(TUIPen pen, double x1, double y1, double x2, double y2)
		{

		}

		public override void DrawLinesWithoutArrows(TUIPen pen, TPointF[] points)
		{

		}

		public override void DrawRectangle(TUIPen pen, double left, double top, double width, double height)
		{
			AddRect(new TUIRectangle(left, top, width, height));
		}

		public override void DrawString(TTextAndUnicodeInfo str, TUIFont font, TUITextDecoration decoration, TUIBrush brush, ref double x, double y, bool adjustPos, double curRotation, TUIInfo tUIInfo)
		{
			// This measures on the real canvas directly, not through this class's MeasureString,
			// so the size is still untransformed. AddPoints applies the matrix once; measuring
			// through MeasureString would apply it twice.
			TUISize t = RealCanvas.MeasureString(str, font, tUIInfo);
			// The text box runs from y minus the height up to y, so y is treated as the bottom
			// edge of the text.
			TPointF p1 = new TPointF(x, y - t.Height);
			TPointF p2 = new TPointF(x, y);
			TPointF p3 = new TPointF(x + t.Width, y - t.Height);
			TPointF p4 = new TPointF(x + t.Width, y);
			AddPoints(p1, p2, p3, p4);
			// Advances the caller's x by the untransformed width, so the next string starts right
			// after this one.
			if (adjustPos) x = x + t.Width;
		}

		/// <summary>
		/// All four corners are passed on, not just two, because under a rotation any corner can
		/// become the extreme one. For example, left 2, top 3, width 4, height 5 with an identity
		/// matrix gives corners (2,3), (2,8), (6,3) and (6,8), so the box is 2..6 by 3..8.
		/// </summary>
		private void AddRect(TUIRectangle rect)
		{
			TPointF p1 = new TPointF(rect.Left, rect.Top);
			TPointF p2 = new TPointF(rect.Left, rect.Bottom);
			TPointF p3 = new TPointF(rect.Right, rect.Top);
			TPointF p4 = new TPointF(rect.Right, rect.Bottom);

			AddPoints(p1, p2, p3, p4);
		}

		private void AddPoints(TPointF p1, TPointF p2, TPointF p3, TPointF p4)
		{
			// Each corner is mapped through the current matrix before the min and max are taken.
			// The result is the axis-aligned box of the shape after transformation.
			p1 = Transform(p1);
			p2 = Transform(p2);
			p3 = Transform(p3);
			p4 = Transform(p4);
			double MinX = Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X);
			double MinY = Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y);
			double MaxX = Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X);
			double MaxY = Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y);
			if (!HasBounds)
			{
				BoundsLeft = MinX;
				BoundsTop = MinY;
				BoundsRight = MaxX;
				BoundsBottom = MaxY;
				HasBounds = true;
			}
			else
			{
				if (MinX < BoundsLeft) BoundsLeft = MinX;
				if (MinY < BoundsTop) BoundsTop = MinY;
				if (MaxX > BoundsRight) BoundsRight = MaxX;
				if (MaxY > BoundsBottom) BoundsBottom = MaxY;
			}
		}

		public override double IncX(double x, TFlxReadingOrder readingOrder)
		{
			return x;
		}

		private TUISize TransformSize(TUISize s)
		{
			// The transformed origin is subtracted, so a translation does not change the size.
			TPointF p = Transform(new TPointF(s.Width, s.Height));
			TPointF o = Transform(TPointF.Empty);
			return new TUISize(p.X - o.X, p.Y - o.Y);
		}

		public override void DrawString(TTextAndUnicodeInfo str, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush brush, ref double x, double y, bool adjustPos, double curRotation, TUIInfo tUIInfo)
		{
			DrawString(str, font, decoration, brush, ref x, y, adjustPos, curRotation, tUIInfo);
		}

		public override void FillRectangle(TUIBrush fillBrush, TUIRectangle rect)
		{
			AddRect(rect);
		}

		public override void FillRectangle(TUIBrush brush, TUIRectangle rect, TClippingStyle clippingStyle)
		{
			AddRect(rect);
		}


		public override void FillRectangle(TUIBrush fillBrush, double left, double top, double width, double height)
		{
			AddRect(new TUIRectangle(left, top, width, height));
		}

		public override double FontDescent(TUIFont font)
		{
			return RealCanvas.FontDescent(font);
		}

		public override double FontLinespacing(TUIFont font)
		{
			return font.FontLinespacing();
		}

		public override double[] GetMatrix()
		{
			// Returns the live array, not a copy, so a caller that writes to it changes the matrix
			// this class uses.
			return Matrix;
		}

		public override TUISize MeasureString(TTextAndUnicodeInfo str, TUIFont font, TUIInfo tUIInfo)
		{
			return MeasureString(str, font, TPointF.Empty, tUIInfo);
		}

		public override TUISize MeasureString(TTextAndUnicodeInfo str, TUIFont font, TPointF refPoint, TUIInfo tUIInfo)
		{
			return TransformSize(RealCanvas.MeasureString(str, font, refPoint, tUIInfo));
		}

		public override TUISize MeasureStringEmptyHasHeight(TTextAndUnicodeInfo str, TUIFont font, TUIInfo tUIInfo)
		{
			return TransformSize(RealCanvas.MeasureStringEmptyHasHeight(str, font, tUIInfo));
		}

		public override void ResetClip()
		{
		}

		public override void RestoreState()
		{
			// Replaces the matrix with the last saved clone. Each call needs a matching earlier
			// SaveState, because Stack.Pop throws on an empty stack.
			Matrix = SavedMatrices.Pop();
		}

		public override void Rotate(double x, double y, double angle)
		{
			// Moves the origin to (x,y), rotates by the negated angle and then moves back, so the
			// rotation turns around (x,y) instead of around the origin.
			TranslateMatrix(ref Matrix, x, y);
			RotateDegrees(-angle);
			TranslateMatrix(ref Matrix, -x, -y);
		}

		public override void Scale(double x, double y, double scaleX, double scaleY)
		{
			// Uses the same pattern as Rotate, so (x,y) stays fixed while everything else scales
			// around it.
			TranslateMatrix(ref Matrix, x, y);
			Scale(scaleX, scaleY);
			TranslateMatrix(ref Matrix, -x, -y);
		}


		public override void Scale(double scaleX, double scaleY)
		{
			ScaleMatrix(ref Matrix, scaleX, scaleY);
		}

		private void RotateDegrees(double angle)
		{
			double angleRad = angle * Math.PI / 180;
			double cosAngle = Math.Cos(angleRad);
			double sinAngle = Math.Sin(angleRad);
			RotateMatrix(ref Matrix, cosAngle, sinAngle);
		}


		public override void SaveState()
		{
			SavedMatrices.Push((double[])Matrix.Clone());
		}

		public override void SetClipIntersect(TUIRectangle newClipBounds)
		{
		}


		public override void SetClipReplace(TUIRectangle newClipBounds)
		{
		}

		public override TPointF Transform(TPointF p)
		{
			return Transform(p, Matrix);
		}

		internal TUIRectangle EnableCaching()
		{
			// If nothing was added, HasBounds is still false and this returns the zero-sized
			// rectangle at the origin.
			return TUIRectangle.FromLTRB(BoundsLeft, BoundsTop, BoundsRight, BoundsBottom);
		}

	}

} 
