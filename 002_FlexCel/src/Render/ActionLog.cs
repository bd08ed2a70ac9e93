using System;
using FlexCel.Core;
using FlexCel.Render;

#pragma warning disable 618

namespace FlexCel.Render
{
	///<summary>
	///Graphics object that draws nothing and only tracks the bounds of what would be drawn.
	///</summary>
	internal class ActionLog : TBaseGraphics
	{
		readonly IFlxGraphics Graphics;
		double spxMin = 0;
		double spxMax = 0;
		double spyMin = 0;
		double spyMax = 0;
		bool SpFirst = false;

		/// <summary>
		/// The identity matrix, so points pass through unchanged until a transformation is applied.
		/// </summary>
		double[] cm = new double[] {1, 0, 0, 1, 0, 0};
		readonly System.Collections.Generic.Stack<double[]> StateStack = new System.Collections.Generic.Stack<double[]>();
		#region Constructors
		///<summary>
		///Creates a new bounds tracking graphics object.
		///</summary>
		///<param name="foGraphics">Graphics object used to measure text.</param>

		public ActionLog(IFlxGraphics foGraphics)
		{
			Graphics = foGraphics;

			spxMin = 0;
			spxMax = 0;
			spyMin = 0;
			spyMax = 0;
			SpFirst = false;
		}
		#endregion

		public override TUIRectangle ClipBounds
		{
			get
			{
				return Graphics.ClipBounds;
			}
		}

		/// <summary>
		/// Returning false means callers draw rich text run by run through DrawString, which is the
		/// only way text reaches the bounds here.
		/// </summary>
		public override bool CanRenderRichText { get { return false; } }
		#region Write Methods
		public override void CreateSFormat()
		{
		}

		public override void DestroySFormat()
		{
		}
		#endregion

		public override void DrawAndFillBeziersWithoutArrows(TUIPen pen, TUIBrush brush, TPointF[][] paths, bool[] closed, TClippingStyle clippingStyle)
		{
		}

		public override void DrawAndFillPolygon(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
		{
		}

		public override void DrawAndFillRectangle(TUIPen pen, TUIBrush brush, double x, double y, double width, double height)
		{
			AddRectangle(new TUIRectangle(x, y, width, height));
		}

		public override void DrawImage(TUIImage image, TUIRectangle destRect, TUIRectangle srcRect, long transparentColor, int brightness, int contrast, int gamma, TUIColor shadowColor, System.IO.Stream imgData, System.IO.Stream svgData)
		{
		}

		public override void DrawLineWithoutArrows(TUIPen pen, double x1, double y1, double x2, double y2)
		{
		}

		public override void DrawLinesWithoutArrows(TUIPen pen, TPointF[] points)
		{
		}

		public override void DrawRectangle(TUIPen pen, double x, double y, double width, double height)
		{
			AddRectangle(new TUIRectangle(x, y, width, height));
		}

		public override void DrawString(TTextAndUnicodeInfo text, TUIFont font, TUITextDecoration decoration, TUIBrush brush, ref double x, double y, bool advanceX, double descent, TUIInfo info)
		{
			TUISize sz = Graphics.MeasureString(text, font, info);

			// The text box spans from y minus the measured height up to y, so y is taken as the
			// bottom edge of the text.
			TPointF p1 = new TPointF(x, y - sz.Height);
			TPointF p2 = new TPointF(x, y);
			TPointF p3 = new TPointF(x + sz.Width, y - sz.Height);
			TPointF p4 = new TPointF(x + sz.Width, y);
			AddPoints(p1, p2, p3, p4);

			// The advance uses the measured width from the wrapped graphics, not the transformed
			// width, because x is still in untransformed coordinates.
			if (advanceX) x += sz.Width;
		}

		void AddRectangle(TUIRectangle rRect)
		{
			TPointF p1 = new TPointF(rRect.Left, rRect.Top);
			TPointF p2 = new TPointF(rRect.Left, rRect.Bottom);
			TPointF p3 = new TPointF(rRect.Right, rRect.Top);
			TPointF p4 = new TPointF(rRect.Right, rRect.Bottom);

			AddPoints(p1, p2, p3, p4);
		}

		void AddPoints(TPointF p1, TPointF p2, TPointF p3, TPointF p4)
		{
			// All four corners are transformed before taking the extremes, because after a
			// rotation any corner can become the minimum or maximum; a 90 degree turn swaps the
			// roles of width and height.
			p1 = Transform(p1);
			p2 = Transform(p2);
			p3 = Transform(p3);
			p4 = Transform(p4);

			double minX = Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X);
			double minY = Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y);
			double maxX = Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X);
			double maxY = Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y);

			// The first shape sets the box outright; without this flag the initial zeros would
			// always be inside the box and pull it toward the origin.
			if (!SpFirst)
			{
				spxMin = minX;
				spyMin = minY;
				spxMax = maxX;
				spyMax = maxY;
				SpFirst = true;
			}
			else
			{
				if (minX < spxMin) spxMin = minX;
				if (minY < spyMin) spyMin = minY;
				if (maxX > spxMax) spxMax = maxX;
				if (maxY > spyMax) spyMax = maxY;
			}
		}

		public override double IncX(double Value, TFlxReadingOrder ReadingOrder)
		{
			return Value;
		}

		TUISize TransformSize(TUISize size)
		{
			// The size is pushed through the full matrix and the transformed origin is subtracted,
			// so any translation does not change width and height.
			TPointF p = Transform(new TPointF(size.Width, size.Height));
			TPointF o = Transform(TPointF.Empty);
			return new TUISize(p.X - o.X, p.Y - o.Y);
		}

		public override void DrawString(TTextAndUnicodeInfo text, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush brush, ref double x, double y, bool advanceX, double descent, TUIInfo info)
		{
			DrawString(text, font, decoration, brush, ref x, y, advanceX, descent, info);
		}

		public override void FillRectangle(TUIBrush brush, TUIRectangle rect)
		{
			AddRectangle(rect);
		}

		public override void FillRectangle(TUIBrush brush, TUIRectangle rect, TClippingStyle clippingStyle)
		{
			AddRectangle(rect);
		}

		public override void FillRectangle(TUIBrush brush, double x, double y, double width, double height)
		{
			AddRectangle(new TUIRectangle(x, y, width, height));
		}

		public override double FontDescent(TUIFont font)
		{
			return Graphics.FontDescent(font);
		}

		public override double FontLinespacing(TUIFont font)
		{
			return font.FontLinespacing();
		}

		#region Matricial
		///<summary>
		///Gets the transformation matrix for this graphics object. The initial matrix has rotation=0, zoom=1, and origin=0,0
		///</summary>
		///<returns>The current transformation matrix object.</returns>
		public override double[] GetMatrix()
		{
			// The live matrix array is returned, so a caller that writes to it changes this
			// object's transformation.
			return cm;
		}

		///<summary>
		///Measures a string, taking the current transformation into account.
		///</summary>
		///<param name="text">String to measure.</param>
		///<param name="font">Font to use when measuring the text.</param>
		///<param name="info">Information used when measuring the text.</param>
		///<returns>Size of this text when drawn with this font.</returns>
		public override TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TUIInfo info)
		{
			// Measured at the empty point and then transformed once, through the overload below.
			return MeasureString(text, font, TPointF.Empty, info);
		}

		///<summary>
		///Measures a string, taking the current transformation into account.
		///</summary>
		///<param name="text">String to measure.</param>
		///<param name="font">Font to use when measuring the text.</param>
		///<param name="position">If the text is measured as if we were in this position.</param>
		///<param name="info">Information used when measuring the text.</param>
		///<returns>Size of this text when drawn with this font.</returns>
		public override TUISize MeasureString(TTextAndUnicodeInfo text, TUIFont font, TPointF position, TUIInfo info)
		{
			return TransformSize(Graphics.MeasureString(text, font, position, info));
		}

		///<summary>
		///Measures a string, taking the current transformation into account.
		///</summary>
		///<param name="text">String to measure.</param>
		///<param name="font">Font to use when measuring the text.</param>
		///<param name="info">Information used when measuring the text.</param>
		///<returns>Size of this text when drawn with this font. If string is empty, the height will returned as if we measured 'A'.</returns>
		public override TUISize MeasureStringEmptyHasHeight(TTextAndUnicodeInfo text, TUIFont font, TUIInfo info)
		{
			return TransformSize(Graphics.MeasureStringEmptyHasHeight(text, font, info));
		}

		public override void ResetClip()
		{
		}

		///<summary>
		///Restores the previos state of the graphics object.
		///</summary>
		public override void RestoreState()
		{
			// Each RestoreState must match an earlier SaveState, since popping an empty stack
			// throws.
			cm = StateStack.Pop();
		}

		///<summary>
		///Rotates the current object. Remember than transformations are applied from bottom to top.
		///</summary>
		///<param name="x">Origin where the rotation is applied. Use 0 for top left.</param>
		///<param name="y">Origin where the rotation is applied. Use 0 for top left.</param>
		///<param name="angle">Angle (degrees) to rotate.</param>
		public override void Rotate(double x, double y, double angle)
		{
			// Translating to the origin point, rotating, then translating back makes the rotation
			// turn around x,y instead of around 0,0.
			TranslateMatrix(ref cm, x, y);
			// The angle is negated before it is applied to the matrix, so the direction of
			// rotation is the opposite of the raw matrix rotation.
			RotateBy(-angle);
			TranslateMatrix(ref cm, -x, -y);
		}

		///<summary>
		///Scales the current object. Remember than transformations are applied from bottom to top.
		///</summary>
		///<param name="X_origen">Origin where the scaling is applied.</param>
		///<param name="Y_origen">Origin where the scaling is applied.</param>
		///<param name="scaleX">Scale in the x axis. 1 is left unscaled, 2 doubles the size,  and so on.</param>
		///<param name="scaleY">Scale in the y axis. 1 is left unscaled, 2 doubles the size,  and so on.</param>
		public override void Scale(double X_origen, double Y_origen, double scaleX, double scaleY)
		{
			// As with Rotate, the scale is wrapped in a translation so the point X_origen,Y_origen
			// stays fixed while everything else scales around it.
			TranslateMatrix(ref cm, X_origen, Y_origen);
			Scale(scaleX, scaleY);
			TranslateMatrix(ref cm, -X_origen, -Y_origen);
		}

		///<summary>
		///Saves the current state of the graphics object in a stack.
		///</summary>
		public override void SaveState()
		{
			// A copy is pushed because cm is changed in place by the matrix helpers; pushing the
			// same array would let later changes alter the saved state.
			StateStack.Push((double[])cm.Clone());
		}

		public override void SetClipIntersect(TUIRectangle Rect)
		{
		}

		public override void SetClipReplace(TUIRectangle Rect)
		{
		}

		///<summary>
		///Calculates a point after the translation.
		///</summary>
		///<param name="P">Point to transform.</param>
		///<returns>The location of that point,
		///after the current rotation, translation, and other changes in the graphics object has been taken into account.</returns>
		public override TPointF Transform(TPointF P)
		{
			return Transform(P, cm);
		}

		///<summary>
		///Scales the current object. Remember than transformations are applied from bottom to top.
		///</summary>
		///<param name="scaleX">Scale in the x axis. 1 is left unscaled, 2 doubles the size,  and so on.</param>
		///<param name="scaleY">Scale in the y axis. 1 is left unscaled, 2 doubles the size,  and so on.</param>
		public override void Scale(double scaleX, double scaleY)
		{
			ScaleMatrix(ref cm, scaleX, scaleY);
		}

		///<summary>
		///Rotates the current object. Remember than transformations are applied from bottom to top.
		///</summary>
		///<param name="angle">Angle (degrees) to rotate.</param>
		private void RotateBy(double angle)
		{
			double phi = angle * Math.PI / 180;
			double dCos = Math.Cos(phi);
			double dSin = Math.Sin(phi);
			RotateMatrix(ref cm, dCos, dSin);
		}
		#endregion

		internal TUIRectangle AssertData()
		{
			// If nothing was drawn, the box is the empty rectangle at the origin.
			return TUIRectangle.FromLTRB(spxMin, spyMin, spxMax, spyMax);
		}
	}
}
