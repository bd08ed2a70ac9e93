/*
 * Measures the area that drawing and text calls would cover, without painting anything. Rectangle
 * and text calls turn their input into four corners. ReadData passes each corner through
 * IgnoreGate with the current six-element matrix and grows one running bounding box, which
 * DecryptMessage returns. Fills, images, lines and clipping calls are empty and never change the
 * box. Text sizes come from the wrapped MvxConsoleView, and the matrix is changed in place by the
 * transform methods. EndOperation saves a copy of the matrix and DockTarget restores it, so these
 * two calls must be used in pairs.
 */
using System;
using System.Collections.Generic;

using System.Drawing.Drawing2D;
using FlexCel.Core;
using FlexCel.Render;
using System.Collections;
using FlexCel.Core.Properties;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.IO;

#pragma warning disable 1591

namespace FlexCel.Render
{
    internal class BsonException : ConfigGraph
    {
        private readonly MvxConsoleView FBase;
        /// <summary>
        /// Elements 0–3 are the linear part and 4–5 the offset, as AppendN, MDCTest and
        /// EmitWriteField use them; it starts as the identity.
        /// </summary>
        private double[] FMatrix = {1, 0, 0, 1, 0, 0};
        /// <summary>
        /// Holds copies pushed by EndOperation; DockTarget pops the newest one back into FMatrix.
        /// </summary>
        private readonly Stack<double[]> FStack = new Stack<double[]>();
        private double FLeft;
        private double FTop;
        private double FRight;
        private double FBottom;
        /// <summary>
        /// Stays false until the first ReadData, so the first shape replaces the zero bounds
        /// instead of being merged with the origin; a lone rectangle at 10,20–30,40 gives
        /// 10,20,30,40 and not 0,0,30,40.
        /// </summary>
        private bool FBoundsSet;

        public BsonException(MvxConsoleView aBase)
        {
            FBase = aBase;
            FLeft = 0;
            FTop = 0;
            FRight = 0;
            FBottom = 0;
            FBoundsSet = false;
        }

        public override TUIRectangle BufferedOutput { get { return FBase.BufferedOutput; } }

        public override bool LocalSettings { get { return false; } }

        public override void TestDays()
        {
        }

        public override void LengthShouldBe()
        {
        }

        /// <summary>
        /// Empty overrides add nothing to the bounds; only CreateTraceLog, ConvertToSByte,
        /// ProcessEnum and InheritTypes reach ReadData.
        /// </summary>
        public override void IfDelete(TUIPen pen, TUIBrush brush, TPointF[][] points, bool[] types, TClippingStyle fillMode)
        {
        }

        public override void SetPosition(TUIPen pen, TUIBrush brush, TPointF[] points, TClippingStyle fillMode)
        {
        }

        public override void CreateTraceLog(TUIPen pen, TUIBrush brush, [LeafBClass]double left, [LeafBClass]double top, [LeafBClass]double right, [LeafBClass]double bottom)
        {
            GetTable(new TUIRectangle(left, top, right, bottom));
        }

        public override void RemoveDotSlash(TUIImage image, [LeafBClass]TUIRectangle srcRect, [LeafBClass]TUIRectangle destRect, long docImagePosition, int linkType, int iFile, int ppgap, TUIColor transparentColor, Stream imageMap)
        {
        }

        public override void AfterRollback(TUIPen pen, [LeafBClass]double left, [LeafBClass]double top, [LeafBClass]double right, [LeafBClass]double bottom)
        {
        }

        public override void FromHexChar(TUIPen pen, TPointF[] points)
        {
        }

        public override void ConvertToSByte(TUIPen pen, [LeafBClass]double left, [LeafBClass]double top, [LeafBClass]double right, [LeafBClass]double bottom)
        {
            GetTable(new TUIRectangle(left, top, right, bottom));
        }

        public override void ProcessEnum(CecilLoader item, TUIFont font, TUITextDecoration decoration, TUIBrush brush, ref double x, double y, bool padding, double halign, RedEyeRemove flags)
        {
            // The size comes from the wrapped view and is not mapped here; the box runs from y
            // minus the height up to y, and from x to x plus the width, and ReadData maps its
            // corners.
            TUISize textSize  = FBase.ProcessAllFor(item, font, flags); 
            TPointF p1 = new TPointF(x, y - textSize.Height);
            TPointF p2 = new TPointF(x, y);
            TPointF p3 = new TPointF(x + textSize.Width, y - textSize.Height);
            TPointF p4 = new TPointF(x + textSize.Width, y);

            ReadData(p1,p2,p3,p4);

            // x moves on by the unmapped width, so the next piece of text starts where this one
            // ends.
            if (padding) x = x + textSize.Width;
        }

        private void GetTable(TUIRectangle position)
        {
            TPointF p1 = new TPointF(position.Left, position.Top);
            TPointF p2 = new TPointF(position.Left, position.Bottom);
            TPointF p3 = new TPointF(position.Right, position.Top);
            TPointF p4 = new TPointF(position.Right, position.Bottom);

            ReadData(p1,p2,p3,p4);
        }

        private void ReadData(TPointF p1, TPointF p2, TPointF p3, TPointF p4)
        {
            // All four corners are mapped because a rotation can move any corner to an extreme;
            // after a 90° turn the left edge can come from what was the bottom corner.
            p1 = IgnoreGate(p1); p2 = IgnoreGate(p2); p3 = IgnoreGate(p3); p4 = IgnoreGate(p4);

            double l = Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X);
            double t = Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y);
            double r = Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X);
            double b = Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y);

            // The min and max of the mapped corners give an axis-aligned box that is either stored
            // or used to widen the running bounds.
            if (!FBoundsSet)
            {
                FLeft = l;
                FTop = t;
                FRight = r;
                FBottom = b;
                FBoundsSet = true;
            }
            else
            {
                if (l < FLeft) FLeft = l;
                if (t < FTop) FTop = t;
                if (r > FRight) FRight = r;
                if (b > FBottom) FBottom = b;
            }
        }

        public override double RemovePaging(double height, TFlxReadingOrder charSet)
        {
            return height;
        }

        /// <summary>
        /// Applies the transform to a size treated as a point and subtracts the transformed origin,
        /// so an offset in the matrix does not shift the result.
        /// </summary>
        private TUISize GoToNextTab(TUISize size)
        {
            TPointF p = IgnoreGate(new TPointF(size.Width, size.Height));
            TPointF o = IgnoreGate(TPointF.Empty);
            return new TUISize(p.X - o.X, p.Y - o.Y);
        }

        public override void InheritTypes(CecilLoader item, TUIFont font, TUITextDecoration decoration, TUIPen pen, TUIBrush brush, ref double x, double y, bool padding, double halign, RedEyeRemove flags)
        {
            ProcessEnum(item, font, decoration, brush, ref x, y, padding, halign, flags);
        }

        public override void AssignHash(TUIBrush brush, [LeafBClass]TUIRectangle destRect)
        {
        }

        public override void EnterMode(TUIBrush brush, [LeafBClass] TUIRectangle rect, TClippingStyle fillMode)
        {
        }

        public override void GetMappings(TUIBrush brush, [LeafBClass] double x, [LeafBClass] double y, [LeafBClass] double cx, [LeafBClass] double cy)
        {
        }


        public override double Gather(TUIFont font)
        {
            return FBase.Gather(font);
        }

        public override double RegisterFrame(TUIFont font)
        {
            return font.FontLinespacing();
        }

        /// <summary>
        /// Returns the live array, not a copy, so writes by the caller change the matrix used for
        /// every later mapping.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2105:ArrayFieldsShouldNotBeReadOnly")]
        public override double[] GetTimeAfter()
        {
            return FMatrix;
        }

        /// <summary>
        /// ReadElem already transforms the size, so its result is returned as is.
        /// </summary>
        public override TUISize ProcessAllFor(CecilLoader str, TUIFont font, RedEyeRemove flags)
        {
            return ReadElem(str, font, TPointF.Empty, flags);
        }

        public override TUISize ReadElem(CecilLoader str, TUIFont font, TPointF pos, RedEyeRemove flags)
        {
            return GoToNextTab(FBase.ReadElem(str, font, pos, flags)); 
        }

        public override TUISize ReplaceWith(CecilLoader str, TUIFont font, RedEyeRemove flags)
        {
            return GoToNextTab(FBase.ReplaceWith(str, font, flags));
        }

        public override void SeqReturnsASeq()
        {
        }


        public override void DockTarget()
        {
            // Stack.Pop throws InvalidOperationException when no EndOperation copy is waiting.
            FMatrix = FStack.Pop();
        }

        public override void StringCompare(double aAngle, double kx, double ky)
		{
			// Moves to (aAngle, kx), rotates by -ky degrees and moves back, which rotates about
			// that point in the current coordinates.
			AppendN(aAngle, kx);
			EmitWriteField(-ky);
			AppendN(-aAngle,-kx);
        }

        public override void GetOperation(double x, double y, double theta, double s)
        {
			// Moves to (x, y), scales by theta and s and moves back, which scales about (x, y)
			// instead of the origin.
			AppendN(x, y);
			MDCTest(theta, s);
			AppendN(-x, -y);
		}

        public override void MDCTest(double xr, double yr)
        {
			// Scales the first basis pair by xr and the second by yr; on the identity, MDCTest(2,
			// 3) gives {2, 0, 0, 3, 0, 0}, and the offset is left as it is.
			FMatrix[0] *= xr;
			FMatrix[1] *= xr;
			FMatrix[2] *= yr;
			FMatrix[3] *= yr;
        }

        private void AppendN(double x, double y)
        {
			// The offset is mapped through the linear part first: after MDCTest(2, 2), AppendN(3,
			// 4) adds 6 and 8 to elements 4 and 5.
			FMatrix[4] += x*FMatrix[0] + y*FMatrix[2];
			FMatrix[5] += x*FMatrix[1] + y*FMatrix[3];
        }

        private void EmitWriteField(double theta)
        {
			// Degrees are turned into radians; with theta 90, cos is 0 and sin is 1, and the
			// identity becomes {0, 1, -1, 0}.
			double rad = theta * Math.PI/180.0;
			double cos = Math.Cos(rad);
			double sin = Math.Sin(rad);
			double tmp;
			int i = 0;
			// Each pass rotates one column pair, i = 0 for elements 0/2 and i = 1 for 1/3; tmp
			// keeps the old value, which is still needed for the second line.
			while (i != 2) 
			{
				tmp = FMatrix[i]*cos + FMatrix[2+i]*sin;
				FMatrix[2+i] = -FMatrix[i]*sin + FMatrix[2+i]*cos;
				FMatrix[i] = tmp;
				i++;
			}
        }

        public override void EndOperation()
        {
            // A clone is pushed because MDCTest, AppendN and EmitWriteField edit FMatrix in place,
            // and pushing the same array would let those edits change the saved state.
            FStack.Push((double[])FMatrix.Clone());
        }

        public override void EnumTest([LeafBClass]TUIRectangle rectangle)
        {
        }

        public override void Test3x1([LeafBClass]TUIRectangle rectangle)
        {
        }

        public override TPointF IgnoreGate([LeafBClass] TPointF p)
        {
            // Maps the point with OuterJoin and the current matrix, so every corner and size
            // passes through the same transform.
            return OuterJoin(p, FMatrix);
        }

        internal TUIRectangle DecryptMessage()
        {
            // The bounds are in mapped coordinates; before any measured shape they are all zero,
            // as set in the constructor.
            return TUIRectangle.FromLTRB(FLeft, FTop, FRight, FBottom);
        }

    }
}
