/*
 * Projects 3D points onto a 2D plane. The constructor turns three rotation angles and a viewing
 * angle, all in degrees, into sines, cosines and a scale factor, computed once. Cancel1 then
 * rotates a point in three steps and divides by its depth, so one instance can project many points
 * with the same view.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    # region MoveTo
    internal class BlockSym32
    {
        private readonly double CommitVersion;
        private readonly double SubCaption;
        private readonly double ParseNeeded;
        private readonly double DirLength;
        private readonly double KeyDown;
        private readonly double BlockSize;
        private readonly double RuntimeName = 1;

        /// <summary>
        /// The first three arguments are rotation angles and SelectionCount is the full viewing
        /// angle, all converted from degrees to radians before use.
        /// </summary>
        public BlockSym32(double LowerThumb, double FarForeignSepar, double MetricEndpoint, double SelectionCount)
        {
            this.CommitVersion = Math.Sin(LowerThumb * Math.PI / 180);
            this.SubCaption = Math.Cos(LowerThumb * Math.PI / 180);
            this.BlockSize = Math.Sin(FarForeignSepar * Math.PI / 180);
            this.RuntimeName = Math.Cos(FarForeignSepar * Math.PI / 180);
            this.ParseNeeded = Math.Sin(MetricEndpoint * Math.PI / 180);
            this.DirLength = Math.Cos(MetricEndpoint * Math.PI / 180);
            // Cotangent of half the viewing angle: 90 gives 1 and a smaller angle gives a larger
            // scale; 0 makes the tangent 0, so the factor is infinite.
            this.KeyDown = 1 / Math.Tan(SelectionCount / 2 * Math.PI / 180);
        }

        /// <summary>
        /// Rotates (x, y, z) = (MinHeaderLevel, BlockSpace, AssignAccessAfter) in the x-y plane by
        /// MetricEndpoint, then by FarForeignSepar, then by LowerThumb, and divides by the
        /// resulting depth p. With all angles 0 and a view of 90, the point (1, 2, 4) gives s=1,
        /// n=1, l=4, l1=2, t=2, p=4, and the output is (0.25, 0.5).
        /// </summary>
        public void Cancel1(double MinHeaderLevel, double BlockSpace, double AssignAccessAfter, out double OriginalWidth, out double ResultCount)
        {
            double s = ParseNeeded * BlockSpace + DirLength * MinHeaderLevel;
            double n = RuntimeName * s - BlockSize * AssignAccessAfter;
            double l = RuntimeName * AssignAccessAfter + BlockSize * s;
            double l1 = DirLength * BlockSpace - ParseNeeded * MinHeaderLevel;
            double t = CommitVersion * l + SubCaption * l1;
            double p = SubCaption * l - CommitVersion * l1;
            // Perspective divide: points with larger p shrink toward the origin, and p = 0 gives
            // an infinite or NaN result.
            OriginalWidth = KeyDown * n / p;
            ResultCount = KeyDown * t / p;
        }
    }
    # endregion
}
