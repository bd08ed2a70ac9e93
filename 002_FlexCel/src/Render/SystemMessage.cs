/*
 * A canvas that draws nothing and instead records the bounding box of all text sent to it, in
 * coordinates transformed by its own affine matrix. Shapes, images, fills and clipping calls do
 * nothing. Text calls measure the text with the wrapped canvas, transform the four corners of the
 * text box and widen the stored bounds, which CountIs2 reads back. Matrix holds {a, b, c, d, e, f}
 * and is applied as x' = a·x + c·y + e, y' = b·x + d·y + f. Saving pushes a copy onto MatrixStack
 * and restoring pops it, so every restore needs an earlier save. Size-measuring calls return sizes
 * passed through the matrix without its translation.
 */
using System;
using System.IO;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Render

{
	#region SystemMessage
	internal class SystemMessage : MainClass
	{
		/// <summary>
		/// The wrapped canvas is used only to measure text and to supply LeftMost.
		/// </summary>
		private MainClass Canvas;
		private double BoundsLeft;
		private double BoundsTop;
		private double BoundsRight;
		private double BoundsBottom;
		/// <summary>
		/// Until the first text arrives, the bounds stay at -1 on every side, and CountIs2 returns
		/// that rectangle.
		/// </summary>
		private bool HasBounds;

		/// <summary>
		/// Starts as the identity transform.
		/// </summary>
		private double[] Matrix = { 1, 0, 0, 1, 0, 0 };
		private Stack<double[]> MatrixStack = new Stack<double[]>();

		public SystemMessage(MainClass aCanvas)
		{
			Canvas = aCanvas;
			BoundsLeft = -1;
			BoundsRight = -1;
			BoundsTop = -1;
			BoundsBottom = -1;
		}

		/// <summary>
		/// Current brushes and pens are reported as null because nothing is drawn.
		/// </summary>
		public override TUIBrush ConnectionType
		{
			get
			{
				return null;
			}
		}

		public override TUIBrush Assets
		{
			get
			{
				return null;
			}
		}

		public override TUIRectangle LeftMost
		{
			get
			{
				return Canvas.LeftMost;
			}
		}

		public override int BodyHandler
		{
			get
			{
				return -1;
			}
		}

		public override TUIPen BaseTimeUtc
		{
			get
			{
				return null;
			}
		}

		public override bool IsSane
		{
			get
			{
				return false;
			}
		}
        
		public override void ClearSkip(double x1, double y1, double x2, double y2, string text) {}
		
		public override void OnScrollEvent(double x1, double y1, double x2, double y2, string text, string description) {}
		public override void ThisExplicit(double x1, double y1, double x2, double y2, int index, double value1, double value2) {}

		public override void GetNLogIcon() {}
		public override void LinkedResource() {}

		public override void DeepClone(TUIPen pen, TUIBrush brush, TPointF[] points) {}
		public override void TestBool(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle) {}
		public override void EmitEpilogue(TUIPen pen, TUIBrush brush, TPointF[][] polygons, TClippingStyle clippingStyle) {}
		public override void TestDropDups(TUIPen pen, TUIBrush brush, TPointF[] points) {}
		public override void MozTransform(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle) {}
		public override void CreateColumns(TUIPen pen, TUIBrush brush, double x, double y, double width, double height) {}
		public override void GetPackages(TUIImage image, TUIRectangle destRect, TUIRectangle srcRect, Int64 transparentColor, Int32 brightness, Int32 contrast, Int32 gamma, TUIColor shadowColor, Stream imgData) {}
		public override void CreateNewType(TUIPen pen, double x, double y, double width, double height) {}
		public override void AsFile(TUIPen pen, TPointF[] points) {}
		public override void FindMembers(TUIPen pen, double x1, double y1, double x2, double y2) {}

		public override void OpenFileMethod(CurrentChain text, TUIFont font, TUITextDecoration decoration, TUIBrush brush,
			ref double x, double y, bool advance, double width, AdoAdapter adapter)

		{
			// The size comes from the wrapped canvas, so it is not yet transformed. The box runs
			// from x to x + width and from y - height down to y, with y taken as its bottom edge.
			TUISize si = Canvas.IsNullable(text, font, adapter);
			TPointF BL = new TPointF(x, y - si.Height);
			TPointF BR = new TPointF(x, y);
			TPointF TL = new TPointF(x + si.Width, y - si.Height);
			TPointF TR = new TPointF(x + si.Width, y);
			
			BL = CountFrom(BL);
			BR = CountFrom(BR);
			TL = CountFrom(TL);
			TR = CountFrom(TR);

			// After a rotation the four corners form a tilted box, so min and max give the
			// axis-aligned box around it. At 90 degrees a wide, short text becomes tall and
			// narrow.
			double ToLeft =   Math.Min(Math.Min(Math.Min(BL.X, BR.X), TL.X), TR.X);
			double ToTop =    Math.Min(Math.Min(Math.Min(BL.Y, BR.Y), TL.Y), TR.Y);
			double ToRight =  Math.Max(Math.Max(Math.Max(BL.X, BR.X), TL.X), TR.X);
			double ToBottom = Math.Max(Math.Max(Math.Max(BL.Y, BR.Y), TL.Y), TR.Y);
			
			// The first text sets the bounds; later text widens them.
			if (!HasBounds)
			{
				HasBounds = true;
				BoundsLeft = ToLeft;
				BoundsTop = ToTop;
				BoundsRight = ToRight;
				BoundsBottom = ToBottom;
			}
			else
			{
				if (ToLeft < BoundsLeft) BoundsLeft = ToLeft;
				if (ToTop < BoundsTop) BoundsTop = ToTop;
				if (ToRight > BoundsRight) BoundsRight = ToRight;
				if (ToBottom > BoundsBottom) BoundsBottom = ToBottom;
			}

			// x advances by the untransformed width, in the caller's coordinates.
			if (advance) x = x + si.Width;
		}

		/// <summary>
		/// The width is returned unchanged; reading order has no effect here.
		/// </summary>
		public override double LogCustomEvent(double width, TFlxReadingOrder readingOrder)
		{
			return width;
		}

		/// <summary>
		/// Applies the matrix to the size without its translation: the transformed origin is
		/// subtracted, so with a translation of (5,0) a width of 10 stays 10.
		/// </summary>
		private TUISize TransformSize(TUISize size)
		{
			TPointF TopLeft = CountFrom(new TPointF(size.Width, size.Height));
			TPointF o = CountFrom(TPointF.Empty);
			return new TUISize(TopLeft.X - o.X, TopLeft.Y - o.Y);
		}

		public override void GetStatusAfter(CurrentChain text, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush brush,
			ref double x, double y, bool advance, double width, AdoAdapter adapter)
		{
			// The pen is ignored, and bounds are tracked exactly as for plain text.
			OpenFileMethod(text, font, decoration, brush, ref x, y, advance, width, adapter);
		}
		public override void WindowClosed(TUIBrush brush, TUIRectangle rect) {}
		public override void IsModule(TUIBrush brush, TUIRectangle rect, TClippingStyle clippingStyle) {}
		public override void EmitBranchable(TUIBrush brush, double x, double y, double width, double height) {}

		public override double OnSend(TUIFont font)
		{
			return font.FontDescent();
		}

		public override double AddKeyToIndex(TUIFont font)
		{
			return font.FontLinespacing();
		}

		public override double[] LoadIcon()
		{
			return Matrix;
		}

		/// <summary>
		/// GetDefinition already transforms its result, so this size goes through the matrix
		/// once.
		/// </summary>
		public override TUISize IsNullable(CurrentChain text, TUIFont font, AdoAdapter adapter)
		{
			return GetDefinition(text, font, TPointF.Empty, adapter);
		}

		public override TUISize GetDefinition(CurrentChain text, TUIFont font, TPointF origin, AdoAdapter adapter)
		{
			return TransformSize(Canvas.GetDefinition(text, font, origin, adapter));
		}

		public override TUISize SubtractTest(CurrentChain text, TUIFont font, AdoAdapter adapter)
        {
            return TransformSize(Canvas.SubtractTest(text, font, adapter));
        }

		public override void WriteEndObject() {}
		public override void ResetMarkedContentIds() {}

		/// <summary>
		/// Behaves the same as UnclosedString.
		/// </summary>
		public override void AtMinute()
		{
			UnclosedString();
		}

		public override void UnclosedString()
		{
			// Stack.Pop throws InvalidOperationException on an empty stack, so this needs a
			// matching earlier save.
			Matrix = MatrixStack.Pop();
		}

		/// <summary>
		/// Translating to (x, y), rotating and translating back turns the drawing about (x, y)
		/// instead of the origin. The angle is negated before Rotate is called.
		/// </summary>
		public override void TestSafeMode(double x, double y, double angle)
		{
			Translate(x, y);
			Rotate(-angle);
			Translate(-x, -y);
		}

		/// <summary>
		/// Scales about (x, y). With a scale of 2 about (10, 0), the point (10, 0) stays put and
		/// (11, 0) maps to (12, 0).
		/// </summary>
		public override void OnNavigatedTo(double x, double y, double scaleX, double scaleY)
		{
			Translate(x, y);
			SaveNewValue(scaleX, scaleY);
			Translate(-x, -y);
		}

		public override void SaveNewValue(double scaleX, double scaleY)
		{
			// Scaling the a, b and c, d columns applies the scale in local coordinates, before the
			// transform already in place.
			Matrix[0] *= scaleX;
			Matrix[1] *= scaleX;
			Matrix[2] *= scaleY;
			Matrix[3] *= scaleY;
		}

		private void Translate(double dx, double dy)
		{
			// The offset goes through the current linear part. With a = 2, Translate(5, 0) adds 10
			// to e.
			Matrix[4] += dx * Matrix[0] + dy * Matrix[2];
			Matrix[5] += dx * Matrix[1] + dy * Matrix[3];
		}

		private void Rotate(double angle)
		{
			// Angles arrive in degrees.
			double radians = angle * Math.PI / 180.0;
			double sin = Math.Sin(radians);
			double cos = Math.Cos(radians);

			// Updates the a, c pair and then the b, d pair. tmp keeps the old Matrix[i] because
			// the new Matrix[2 + i] still needs it.
			for (int i = 0; i < 2; i++)
			{
				double tmp = Matrix[i] * cos + Matrix[2 + i] * sin;
				Matrix[2 + i] = -Matrix[i] * sin + Matrix[2 + i] * cos;
				Matrix[i] = tmp;
			}
		}

		public override void DeleteBlobImpl()
		{
			// The clone is needed because the matrix is changed in place, and pushing the array
			// itself would let later changes alter the saved state.
			MatrixStack.Push((double[])Matrix.Clone());
		}

		/// <summary>
		/// Same as DeleteBlobImpl.
		/// </summary>
		public override void IsHostInList()
		{
			DeleteBlobImpl();
		}
        
		/// <summary>
		/// Clipping and the remaining structural calls have no effect on the measured bounds.
		/// </summary>
		public override void AcquireChunk(TUIRectangle rect) {}
		public override void CreateTestData(TUIRectangle rect) {}
		public override void AddConstructor(int row, int col) {}
		public override void AddEvent(SessionState state, string text) {}
		public override void GetCommand() {}
		public override void IsCollection(int row, int col) {}

		public override TPointF CountFrom(TPointF point)
		{
			return CreateProperty(point, Matrix);
		}

		public override TPointF CreateProperty(TPointF point, double[] matrix)
		{
			// For a 90-degree rotation {0, 1, -1, 0, 0, 0}, the point (1, 0) maps to (0, 1).
			return new TPointF(matrix[0] * point.X + matrix[2] * point.Y + matrix[4],
				matrix[1] * point.X + matrix[3] * point.Y + matrix[5]);
		}

          /// <summary>
          /// Returns the collected text bounds in transformed coordinates.
          /// </summary>
          internal TUIRectangle CountIs2()
		{
			return TUIRectangle.FromLTRB(BoundsLeft, BoundsTop, BoundsRight, BoundsBottom);

		}
	}
	#endregion
}
