/*
 * Keeps horizontal segments, each an x range with a y pair, and fuses any whose x ranges touch or
 * overlap. ModPow adds a segment and merges it with its neighbours, keeping the list sorted by
 * start x. InsertScanbeam then binary searches that list and returns the range that contains a
 * given x, or a one-point range when no segment contains it.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Render
{
    internal class AARole
    {
        private readonly List<RotateZoomData> Segments; //list of all segments in X coordinate. It's always sorted by x1.

        internal AARole()
        {
            Segments = new List<RotateZoomData>();
        }

        internal void ModPow(ref RotateZoomData segment)
        {
            if (Segments.Count == 0) { Segments.Add(segment); return; }

            int insertPos = -1;
            int index = Segments.BinarySearch(segment);
            // On a miss, insertPos is the sorted insert position. index steps back to the
            // predecessor, whose range may still reach the new segment, and it is clamped to 0
            // when there is none.
            if (index < 0)
            {
                insertPos = ~index;
                index = ~index - 1;
                if (index < 0) index = 0;
            }

            int lead = -1;
            for (int n = index; n < Segments.Count;)
            {
                RotateZoomData rz = Segments[n];

                // The overlap test includes the end points, so [1,3] and [3,5] are joined.
                if (rz.MetaReadRoles <= segment.BlendComboBox && rz.BlendComboBox >= segment.MetaReadRoles) //overlap.
                {
                    //this overlaps. We try to join it.
                    segment.MetaReadRoles = Math.Min(rz.MetaReadRoles, segment.MetaReadRoles);
                    segment.BlendComboBox = Math.Max(rz.BlendComboBox, segment.BlendComboBox);
                    segment.SegmentLength = Math.Min(rz.SegmentLength, segment.SegmentLength);
                    segment.IconProperty = Math.Max(rz.IconProperty, segment.IconProperty);

                    // The first overlapping slot (lead) holds the growing merged segment, and
                    // later overlapping slots are removed, so n is not advanced for them. Example:
                    // with [1-3],[5-8],[10-12] and a new [7-10], the merge becomes [5-10] in slot
                    // 1, then [5-12], and [10-12] is removed.
                    if (lead < 0) lead = n; Segments[lead] = segment;
                    if (lead == n) n++; else Segments.RemoveAt(n);
                    continue;
                }

                if (n == index)
                {
                    n++;
                    continue; //if the first node does not overlap, don't stop, as the following nodes might still overlap.
                }

                // The loop stops at the first non-overlapping segment after the predecessor. If
                // nothing was merged, the new segment goes in at its sorted position.
                if (lead < 0) Segments.Insert(insertPos, segment);
                return;
            }

            if (lead < 0) Segments.Insert(insertPos, segment);
        }

        internal TXlsCellRange InsertScanbeam(int x, int y)
        {
            // Only the start x matters to the search, because CompareTo compares nothing else.
            RotateZoomData rz = new RotateZoomData(x, 1, x, 1);

            int index = Segments.BinarySearch(rz);
            if (index < 0)
            {
                index = ~index - 1;
                if (index < 0) index = 0;
            }

            TXlsCellRange crt = FindSegment(x, index);
            if (crt != null) return crt;

            // The segment at index may end before x, so the next one is checked too. Example:
            // stored [5-12] and x = 7 give index 0, and the result is (5, y1, 12, y2).
            crt = FindSegment(x, index + 1);
            if (crt != null) return crt;

            return new TXlsCellRange(x, y, x, y);
        }

        private TXlsCellRange FindSegment(int x, int index)
        {
            if (index >= Segments.Count) return null;
            RotateZoomData rz = Segments[index];
            if (rz.MetaReadRoles <= x && rz.BlendComboBox >= x)
            {
                return new TXlsCellRange(rz.MetaReadRoles, rz.SegmentLength, rz.BlendComboBox, rz.IconProperty);
            }
            return null;
        }
    }

    internal struct RotateZoomData : IComparable
    {
        internal int MetaReadRoles;
        internal int BlendComboBox;
        internal int SegmentLength;
        internal int IconProperty;

        /// <summary>
        /// The argument order x1, y1, x2, y2 maps to MetaReadRoles, SegmentLength, BlendComboBox
        /// and IconProperty.
        /// </summary>
        public RotateZoomData(int x1, int y1, int x2, int y2)
        {
            MetaReadRoles = x1;
            SegmentLength = y1;
            BlendComboBox = x2;
            IconProperty = y2;
        }

        public int CompareTo(object value)
        {
            // A value of another type makes this instance sort first.
            if (!FlxUtils.IsValType<RotateZoomData>(value, out RotateZoomData rz)) return -1;
            return MetaReadRoles.CompareTo(rz.MetaReadRoles);
        }

        public override bool Equals(object obj)
        {
            // Unlike CompareTo, equality compares all four fields.
            if (!FlxUtils.IsValType<RotateZoomData>(obj, out RotateZoomData rz)) return false;
            return (rz == this);
        }

        public override int GetHashCode()
        {
            return HashCombiner.OnBeginClose(MetaReadRoles, SegmentLength, BlendComboBox, IconProperty);
        }


        public static bool operator ==(RotateZoomData left, RotateZoomData right)
        {
            return left.MetaReadRoles == right.MetaReadRoles && left.BlendComboBox == right.BlendComboBox &&
                left.SegmentLength == right.SegmentLength && left.IconProperty == right.IconProperty;
        }


        public static bool operator !=(RotateZoomData left, RotateZoomData right)
        {
            return !(left == right);
        }
    }
}
