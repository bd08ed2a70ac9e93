/*
 * Measures the area that drawing calls would cover, without drawing anything. Rectangle and text
 * calls have their corners mapped through a current 2x3 matrix, and each call widens a running box
 * that WithinCircle returns. Text and font sizes come from the wrapped dest object, and sizes go
 * through the same matrix. Translate, rotate and scale helpers change the matrix in place.
 * CheckNotNull and MultipleItems save and restore it on a stack, so these calls must come in
 * pairs. Calls with empty bodies, such as those taking point arrays or images, leave the box
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Render
{
	internal class Combinator: SystemStreams
	{
        /// <summary>
        /// The wrapped object that answers the region, font and text measuring calls; nothing is
        /// drawn to it.
        /// </summary>
        readonly Action2 dest;
        private double minX;
        private double minY;
        private double maxX;
        private double maxY;
        /// <summary>
        /// False until the first shape is added, so that shape sets the box instead of being merged
        /// with the zero start values.
        /// </summary>
        private bool solidColor;

		/// <summary>
		/// Affine matrix a, b, c, d, e, f, starting as identity; entries 4 and 5 are the offset
		/// that Translate moves.
		/// </summary>
		private double[] matrix = new double[] { 1, 0, 0, 1, 0, 0 };
        /// <summary>
        /// Saved copies of matrix, pushed by CheckNotNull and popped by MultipleItems.
        /// </summary>
        readonly Stack<double[]> restorePoint = new Stack<double[]>();

        public Combinator(Action2 dest)
		{
            this.dest = dest;
            minX = 0;
            maxX = 0;
            minY = 0;
            maxY = 0;
            solidColor = false;
		}

		public override TUIRectangle CountryRegion
		{
			get
			{
				return dest.CountryRegion;
			}
		}

		public override bool AccelGroup
		{
			get
			{
				return false;
			}
		}

		public override void IsHtmlResponse()
		{
		}

        public override void TestIPv4()
        {
        }

		public override void BeginInvoke(TUIPen pen, TUIBrush brush, TPointF[][] pts, bool[] Valid, TClippingStyle ClipStype)
		{
		}

		public override void GetMethodGroup(TUIPen pen, TUIBrush brush, TPointF[] pts, TClippingStyle ClipStype)
		{
		}

		public override void AcceptJson(TUIPen pen, TUIBrush brush, [DbMetadata] double x, [DbMetadata] double y, [DbMetadata] double width, [DbMetadata] double height)
		{
            AddRectangle(new TUIRectangle(x, y, width, height));
        }

        public override void UseSetting(TUIImage image, [DbMetadata]TUIRectangle dest, [DbMetadata]TUIRectangle source, long imageAttributes, int unit, int bmpWidth, int bmpHeight, TUIColor Mask, Stream GetFreeData)
        {
        }

		public override void NoMoreSegments(TUIPen pen, [DbMetadata] double x, [DbMetadata] double y, [DbMetadata] double x2, [DbMetadata] double y2)
		{
		}

		public override void GetTimeSpan(TUIPen pen, TPointF[] pts)
		{
		}

        public override void IsInside(TUIPen pen, [DbMetadata] double x, [DbMetadata] double y, [DbMetadata] double width, [DbMetadata] double height)
		{
            AddRectangle(new TUIRectangle(x, y, width, height));
		}

        /// <summary>
        /// Builds the text box from x to x plus width and from y minus height up to y, so y acts as
        /// its bottom line. When Restoring is set, the caller's x moves past the text: x 10 and
        /// width 40 leave x at 50.
        /// </summary>
        public override void MovePrevious(StubConnection g, TUIFont font, TUITextDecoration sf, TUIBrush brush, ref double x, double y, bool Restoring, double yIsTop, Service1 pad)
		{
            // Calls dest.Support, not this class's Support, so the size is still unmapped and the
            // matrix is applied once, to the corners.
            TUISize size = dest.Support(g, font, pad);
            TPointF tl = new TPointF(x, y - size.Height);
            TPointF tr = new TPointF(x, y);
            TPointF bl = new TPointF(x + size.Width, y - size.Height);
            TPointF br = new TPointF(x + size.Width, y);

            AddPoints(tl, tr, bl, br);

			if (Restoring) x = x + size.Width;
		}

		private void AddRectangle(TUIRectangle r)
		{
			// The corner names don't matter: AddPoints takes the minimum and maximum over all
			// four, so any order covers the rectangle.
			TPointF tl = new TPointF(r.Left, r.Top);
			TPointF tr = new TPointF(r.Left, r.Bottom);
			TPointF bl = new TPointF(r.Right, r.Top);
			TPointF br = new TPointF(r.Right, r.Bottom);

            AddPoints(tl, tr, bl, br);
		}

		private void AddPoints(TPointF tl, TPointF tr, TPointF bl, TPointF br)
		{
			// All four corners are mapped before taking extremes, because under rotation any
			// corner can become the leftmost or topmost one.
			tl = Decrypt(tl);
			tr = Decrypt(tr);
			bl = Decrypt(bl);
			br = Decrypt(br);

			double minx = Math.Min(Math.Min(Math.Min(tl.X, tr.X), bl.X), br.X);
			double miny = Math.Min(Math.Min(Math.Min(tl.Y, tr.Y), bl.Y), br.Y);
			double maxx = Math.Max(Math.Max(Math.Max(tl.X, tr.X), bl.X), br.X);
			double maxy = Math.Max(Math.Max(Math.Max(tl.Y, tr.Y), bl.Y), br.Y);

			if (!solidColor)
			{
                minX = minx;
                minY = miny;
                maxX = maxx;
                maxY = maxy;
				solidColor = true;
				return;
			}

            // Later shapes only widen the box; it never shrinks.
            if (minx < minX) minX = minx;
            if (miny < minY) minY = miny;
            if (maxx > maxX) maxX = maxx;
            if (maxy > maxY) maxY = maxy;
		}

        public override double IfUrlEquals(double asc, TFlxReadingOrder textDirection)
        {
            return asc;
        }

		/// <summary>
		/// Maps a size as a vector: mapping (width, height) and the origin, then subtracting,
		/// cancels the offset. With scale 2 and offset (10, 5), size (3, 4) maps to (16, 13), the
		/// origin maps to (10, 5), and the result is (6, 8).
		/// </summary>
		private TUISize TransformSize(TUISize s)
		{
			TPointF sp = Decrypt(new TPointF(s.Width, s.Height));
			TPointF o = Decrypt(TPointF.Empty);
			return new TUISize(sp.X - o.X, sp.Y - o.Y);
		}

        public override void WithAnnotation(StubConnection g, TUIFont font, TUITextDecoration sf, TUIPen pen, TUIBrush brush, ref double x, double y, bool Restoring, double yIsTop, Service1 pad)
        {
            MovePrevious(g, font, sf, brush, ref x, y, Restoring, yIsTop, pad);
        }

        public override void AddToCache(TUIBrush brush, [DbMetadata] TUIRectangle r)
        {
        }

		public override void GetByOffset(TUIBrush brush, [DbMetadata]TUIRectangle src, TClippingStyle ClipStype)
		{
		}

		public override void TestFirebird(TUIBrush brush, [DbMetadata] double x, [DbMetadata] double y, [DbMetadata] double width, [DbMetadata] double height)
		{
		}

        public override double CreateObject(TUIFont font)
        {
            return dest.CreateObject(font);
        }

		/// <summary>
		/// Line spacing comes straight from the font, not from dest and not through the matrix.
		/// </summary>
		public override double ReadTextUntil(TUIFont font)
		{
			return font.FontLinespacing();
		}

		public override double[] TriggerJob()
		{
			// Returns the live array, so a caller that changes it changes this object's matrix.
			return matrix;
		}

        public override TUISize Support(StubConnection g, TUIFont font, Service1 pad)
        {
            return PersistNull(g, font, TPointF.Empty, pad);
        }

        public override TUISize PersistNull(StubConnection g, TUIFont font, TPointF orig, Service1 pad)
        {
            return TransformSize(dest.PersistNull(g, font, orig, pad));
        }

        public override TUISize HandleRenamed(StubConnection g, TUIFont font, Service1 pad)
        {
            return TransformSize(dest.HandleRenamed(g, font, pad));
        }

		public override void ImportedType()
		{
		}

		public override void MultipleItems()
		{
            // Restores the last matrix saved by CheckNotNull; Stack.Pop throws
            // InvalidOperationException if nothing was saved.
            matrix = restorePoint.Pop();
		}

        public override void CheckNotNull()
        {
            // A clone is pushed because the helpers change matrix in place, and pushing the array
            // itself would let later changes alter the saved state.
            restorePoint.Push((double[])matrix.Clone());
        }

        /// <summary>
        /// Rotates by -angle degrees about (sx, sy): move to the pivot, rotate, then move back in
        /// the rotated local frame.
        /// </summary>
        public override void MoveViewUp(double sx, double sy, double angle)
		{
			Translate(sx, sy);
			Rotate(-angle);
			Translate(-sx, -sy);
		}


        public override void CreatePipeline(double sx, double sy, double dx, double dy)
		{
			Translate(sx, sy);
			CreateEndNode(dx, dy);
			Translate(-sx, -sy);
		}

		/// <summary>
		/// Scales column (a, b) by dx and column (c, d) by dy and leaves the offset alone, so
		/// scaling is about the current origin.
		/// </summary>
		public override void CreateEndNode(double dx, double dy)
		{
            matrix[0] *= dx;
            matrix[1] *= dx;
            matrix[2] *= dy;
            matrix[3] *= dy;
		}

		private void Translate(double x, double y)
		{
            // Translation is in local units: starting from identity, CreateEndNode(2, 2) followed
            // by Translate(5, 3) adds (10, 6) to the offset.
            matrix[4] += x * matrix[0] + y * matrix[2];
            matrix[5] += x * matrix[1] + y * matrix[3];
		}

		private void Rotate(double angle)
		{
			double ang = angle * Math.PI / 180;
			double cosang = Math.Cos(ang);
			double sinang = Math.Sin(ang);

			double a;
			for (int i = 0; i < 2; i++)
			{
                // a holds the new entry i because entry 2+i must still use the old entry i. From
                // identity, angle 90 (cos about 0, sin 1) gives 0, 1, -1, 0.
                a = matrix[i] * cosang + matrix[2 + i] * sinang;
                matrix[2 + i] = -matrix[i] * sinang + matrix[2 + i] * cosang;
                matrix[i] = a;
			}
		}

		public override void TestTrueFalse([DbMetadata] TUIRectangle rect)
		{
		}

        public override void OnErrorMessage([DbMetadata] TUIRectangle rect)
		{
		}


        /// <summary>
        /// Hands the point and the current matrix to the inherited OnFirstStart; AddPoints and
        /// TransformSize both map through here.
        /// </summary>
        public override TPointF Decrypt([DbMetadata] TPointF pt)
		{
            return OnFirstStart(pt, matrix);
		}

        /// <summary>
        ///Returns the bounds of everything drawn so far.
        /// </summary>
        /// <returns></returns>
        internal TUIRectangle WithinCircle()
        {
            // Gives 0, 0, 0, 0 when nothing has been added.
            return TUIRectangle.FromLTRB(minX, minY, maxX, maxY);
        }
	}
}
