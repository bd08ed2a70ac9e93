/*
 * Acts as a drawing target that only measures. Every drawing call is ignored, while text output is
 * measured through the wrapped GroupBy and added to a bounding box that DeleteToken returns. A 2x3
 * affine matrix, stored as [a, b, c, d, e, f], maps local points to output points. Scaling,
 * rotation about a point and a save/restore stack change that matrix. Each text box is mapped
 * through it before its corners enter the bounding box. A restore (IsClosureType, SetWithBuffer)
 * must follow a save (TestInt64Shell, FindIdProperty), because restoring pops the stack.
 */
using System;
using System.IO;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Render
{
	internal class ErrorPipeline : GroupBy
	{
		/// <summary>
		/// Supplies text sizes and Location. Its own transform is not applied to the sizes it
		/// returns, so SetUnchecked maps the corners itself.
		/// </summary>
		private GroupBy BaseMeasurer;
		private double MinX;
		private double MinY;
		private double MaxX;
		private double MaxY;
		/// <summary>
		/// Stays false until SetUnchecked measures its first text. While it is false the Min/Max
		/// fields keep -1, so DeleteToken returns the rectangle from (-1, -1) to (-1, -1).
		/// </summary>
		private bool HasBounds;

		/// <summary>
		/// Starts as the identity matrix. A point (x, y) maps to (a*x + c*y + e, b*x + d*y + f),
		/// with a through f at indices 0 through 5.
		/// </summary>
		private double[] Matrix = new double[] {1, 0,
												0, 1,
												0, 0};

		private Stack<double[]> MatrixStack = new Stack<double[]>();

		public ErrorPipeline(GroupBy measurer)
		{
			BaseMeasurer = measurer;
			// -1 is the value of the bounds while no text has been measured yet.
			MinX = -1;
			MinY = -1;
			MaxX = -1;
			MaxY = -1;
		}

		#region GroupBy Members

		public TUIBrush LeftExpression
		{
			get { return null; }
		}

		public TUIBrush ModeKind
		{
			get { return null; }
		}

		public TUIRectangle Location
		{
			get { return BaseMeasurer.Location; }
		}

		public int ExpirationTime
		{
			get { return -1; }
		}

		public TUIPen IgnoreProxy
		{
			get {return null;}
		}

		public bool CommitPosition
		{
			get { return false; }
		}

		public void Compound(double x1, double y1, double x2, double y2, string text)
		{
		}

		public void GetPrevNode(double x1, double y1, double x2, double y2, string text, string target)
		{
		}

		public void WriteValues(double x1, double y1, double x2, double y2, int index, double value1, double value2)
		{
		}

		public void GetJobKeys()
		{
		}

		public void BitwiseOr()
		{
		}

		public void AdditionalDots(TUIPen pen, TUIBrush brush, TPointF[] points)
		{
		}

		public void BitNotTest(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
		{
		}

		public void SetTabLabel(TUIPen pen, TUIBrush brush, TPointF[][] paths, TClippingStyle clippingStyle)
		{
		}

		public void TestGetOptions(TUIPen pen, TUIBrush brush, TPointF[] points)
		{
		}

		public void WriteElements(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle clippingStyle)
		{
		}

		public void TransformUri(TUIPen pen, TUIBrush brush, double x, double y, double width, double height)
		{
		}

		public void AppendAction(TUIImage image, TUIRectangle destRect, TUIRectangle sourceRect, long transparentColor, int brightness, int contrast, int gamma, TUIColor shadowColor, System.IO.Stream imageData)
		{
		}

		public void GetJsonText(TUIPen pen, double x1, double y1, double x2, double y2)
		{
		}

		public void InsertMany(TUIPen pen, TPointF[] points)
		{
		}

		public void ToCookie(TUIPen pen, double x, double y, double width, double height)
		{
		}

		public void SetUnchecked(UrlStatus status, TUIFont font, TUITextDecoration decoration, TUIBrush brush, ref double x, double y, bool advance, double extra, MockRealm realm)
		{
			// The size comes from the base measurer untransformed, so the box below is built in
			// local coordinates: its bottom edge is the baseline y and its top is y minus the
			// height.
			TUISize Size = BaseMeasurer.TestCtor(status, font, realm);

			TPointF ul = new TPointF(x, y - Size.Height);
			TPointF ll = new TPointF(x, y);
			TPointF ur = new TPointF(x + Size.Width, y - Size.Height);
			TPointF lr = new TPointF(x + Size.Width, y);

			// All four corners are mapped, not just two, so the box stays correct under rotation,
			// where any corner can be the extreme one.
			ul = GetLastError(ul);
			ll = GetLastError(ll);
			ur = GetLastError(ur);
			lr = GetLastError(lr);

			double MinX = Math.Min(Math.Min(Math.Min(ul.X, ll.X), ur.X), lr.X);
			double MinY = Math.Min(Math.Min(Math.Min(ul.Y, ll.Y), ur.Y), lr.Y);
			double MaxX = Math.Max(Math.Max(Math.Max(ul.X, ll.X), ur.X), lr.X);
			double MaxY = Math.Max(Math.Max(Math.Max(ul.Y, ll.Y), ur.Y), lr.Y);


			// The first measured text sets the box; later text widens it.
			if (!HasBounds)
			{
				HasBounds = true;
				this.MinX = MinX;
				this.MinY = MinY;
				this.MaxX = MaxX;
				this.MaxY = MaxY;
			}
			else
			{
				if (MinX < this.MinX) this.MinX = MinX;
				if (MinY < this.MinY) this.MinY = MinY;
				if (MaxX > this.MaxX) this.MaxX = MaxX;
				if (MaxY > this.MaxY) this.MaxY = MaxY;
			}

			// x advances by the untransformed width because x is a local coordinate, like the
			// input.
			if (advance) x += Size.Width;
		}
		
		public double ToBigInt(double value, TFlxReadingOrder readingOrder)
		{
			return value;
		}

		/// <summary>
		/// Transforms the size as a point and subtracts the transformed origin, so a translation
		/// does not change the reported size.
		/// </summary>
		private TUISize TransformSize(TUISize size)
		{
			// Example: with only a translation (e=10, f=5), size (4, 2) maps to (14, 7) and the
			// origin to (10, 5), giving (4, 2). A scale of 2 on both axes would give (8, 4).
			TPointF tp = GetLastError(new TPointF(size.Width, size.Height));
			TPointF o = GetLastError(TPointF.Empty);
			return new TUISize(tp.X - o.X, tp.Y - o.Y);
		}

		public void WriteMembers(UrlStatus status, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush brush, ref double x, double y, bool advance, double extra, MockRealm realm)
		{
			SetUnchecked(status, font, decoration, brush, ref x, y, advance, extra, realm);
		}

		public void TrimFragment(TUIBrush
			 brush, TUIRectangle rect)
		{
		}

		public void IsOverridden(TUIBrush
			 brush, TUIRectangle rect, TClippingStyle clippingStyle)
		{
		}

		public void WaitForResult(TUIBrush
			 brush, double x, double y, double width, double height)
		{
		}

		public double Optional(TUIFont font)
		{
			return font.FontDescent();
		}

		public double Array2(TUIFont font)
		{
			return font.FontLinespacing();
		}

		public double[] Indexer()
		{
			// Returns the live array, not a copy, so a caller that changes it changes the
			// transform used by later measurements.
			return Matrix;
		}

		public TUISize TestCtor(UrlStatus status, TUIFont font, MockRealm realm)
		{
			return AmbiguousType(status, font, TPointF.Empty, realm);
		}

		public TUISize AmbiguousType(UrlStatus status, TUIFont font, TPointF point, MockRealm realm)
		{
			return TransformSize(BaseMeasurer.AmbiguousType(status, font, point, realm));
		}

		public TUISize TryGetResult(UrlStatus status, TUIFont font, MockRealm realm)
		{
			return TransformSize(BaseMeasurer.TryGetResult(status, font, realm));
		}

		public void ExecuteActions()
		{
		}

		public void WithOptions()
		{
		}

		public void SetWithBuffer()
		{
			IsClosureType();
		}

		public void IsClosureType()
		{
			// Replaces the matrix with the saved copy. If nothing was saved, Stack.Pop throws
			// InvalidOperationException.
			Matrix = MatrixStack.Pop();
		}

		public void UpdateReserved(double x, double y, double angle)
		{
			// Translating to (x, y), rotating by the negated angle and translating back gives a
			// rotation about (x, y) rather than about the origin.
			TransformPoint(x, y);
			Concat(-angle);
			TransformPoint(-x, -y);
		}

		private void TransformPoint(double x, double y)
		{
			Matrix[4] += x * Matrix[0] + y * Matrix[2];
			Matrix[5] += x * Matrix[1] + y * Matrix[3];
		}

		private void Concat(double angle)
		{
			// Converts degrees to radians. For 90 degrees cos is 0 and sin is 1, so the identity
			// becomes [0, 1, -1, 0, e, f].
			double solidAngle = angle * Math.PI / 180;
			double cosA = Math.Cos(solidAngle);
			double sinA = Math.Sin(solidAngle);

			for (int i = 0; i < 2; i++)
			{
				// temp holds the new a or b, because the next statement still needs the old value
				// to compute c or d.
				double temp = Matrix[0 + i] * cosA +
					Matrix[2 + i] * sinA;

				Matrix[2 + i] = -Matrix[0 + i] * sinA +
					Matrix[2 + i] * cosA;

				Matrix[0 + i] = temp;
			}
		}

		public void TestInt64Shell()
		{
			// Pushes a clone because scaling and translation later change the matrix in place.
			// Pushing the array itself would alter the saved copy as well.
			MatrixStack.Push((double[])Matrix.Clone());
		}

		public void FindIdProperty()
		{
			TestInt64Shell();
		}

		public void TestComparing(double scaleX, double scaleY)
		{
			// Scales the local x axis (a, b) and the local y axis (c, d). The translation e, f is
			// left unchanged.
			Matrix[0] *= scaleX;
			Matrix[1] *= scaleX;
			Matrix[2] *= scaleY;
			Matrix[3] *= scaleY;
		}

		public void CreateRouteUrl(TUIRectangle rect)
		{
		}

		public void AddUrlAcl(TUIRectangle rect)
		{
		}

		public void OnDomainUnload(int value1, int value2)
		{
		}

		public void AddTagSet(LevelsDialog dialog, string text)
		{
		}

		public void ReadFor()
		{
		}

		public void OnGotFocus(int value1, int value2)
		{
		}

		public TPointF GetLastError(TPointF point)
		{
			return TestAllNulls(point, Matrix);
		}

		public TPointF TestAllNulls(TPointF point, double[] customMatrix)
		{
			return new TPointF(customMatrix[0] * point.X + customMatrix[2] * point.Y + customMatrix[4],
				customMatrix[1] * point.X + customMatrix[3] * point.Y + customMatrix[5]);
		}

		#endregion

		internal TUIRectangle DeleteToken()
		{
			return TUIRectangle.FromLTRB(MinX, MinY, MaxX, MaxY);
		}
	}
}
