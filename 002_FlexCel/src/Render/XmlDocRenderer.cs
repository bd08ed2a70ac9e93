/*
 * Keeps a history of at most 30 rectangles and answers geometric questions against it. It tests
 * whether a rectangle overlaps any stored one and whether a segment crosses the second-newest one.
 * It also works out how far to shift a rectangle to clear the newest one. Rectangles arrive
 * through ShowArticles. RemoveParent reads the last entry, so it needs at least one rectangle
 * stored first. TestHour trims the history back to its first entry.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;


namespace FlexCel.Render
{
    internal class XmlDocRenderer
    {
        private readonly List<TUIRectangle> KeywordTable;
        internal XmlDocRenderer()
        {
            KeywordTable = new List<TUIRectangle>();
        }

        internal void ShowArticles(TUIRectangle IsInMemberBody)
        {
            KeywordTable.Add(IsInMemberBody);
            // When a 31st entry arrives, the entry at index 1 is dropped. The first rectangle ever
            // added stays while the oldest of the rest goes, and the count holds at 30.
            if (KeywordTable.Count > 30) KeywordTable.RemoveAt(1);
        }

        internal bool AddKeyToIndex()
        {
            return KeywordTable.Count > 0;
        }

        /// <summary>
        /// Linear scan that returns true at the first stored rectangle overlapping or touching
        /// ImExplicit, and false for an empty list.
        /// </summary>
        internal bool AbortCopyImpl(TUIRectangle ImExplicit)
        {
            for (int i = 0; i < KeywordTable.Count; i++)
            {
                if (Chained(KeywordTable[i], ImExplicit))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Two rectangles are disjoint only if one lies wholly left of, right of, above or below
        /// the other. Because the comparisons are strict, shared edges count as overlap.
        /// </summary>
        private bool Chained(TUIRectangle OrderDetails, TUIRectangle CultureNames)
        {
            if (OrderDetails.Left > CultureNames.Right) return false;
            if (CultureNames.Left > OrderDetails.Right) return false;
            if (OrderDetails.Top > CultureNames.Bottom) return false;
            if (CultureNames.Top > OrderDetails.Bottom) return false;

            return true;
        }

        /// <summary>
        /// Compares the centre of the newest rectangle with the point (PrimitiveValue,
        /// ArrayOfArrays) and returns a shift for PreProperty along one axis only, leaving the
        /// other at 0. Each shift leaves a gap of 2. Example: a target at X 10, width 20, Y 0,
        /// height 10 has centre (20, 5). For the point (15, 30) with BaseURI true, 5 &lt; 25 picks
        /// the horizontal case. A PreProperty with Left 12 then gets 30 - 12 + 2 = 20.
        /// </summary>
        internal void RemoveParent(double PrimitiveValue, double ArrayOfArrays, TUIRectangle PreProperty,
            out double FontWeight, out double ReturnToken, bool BaseURI)
        {

            FontWeight = 0.0;
            ReturnToken = 0;
            TUIRectangle Target= KeywordTable[KeywordTable.Count - 1];
            double x1 = Target.X + Target.Width / 2;
            double y1 = Target.Y + Target.Height / 2;

            // With BaseURI false, control always goes to the else branch.
            if (BaseURI ? x1 >= PrimitiveValue : false)
            {
                if (y1 < ArrayOfArrays)
                {
                    if (x1 - PrimitiveValue < ArrayOfArrays - y1)
                    {
                        FontWeight = Target.Right - PreProperty.Left + 2;
                    }
                    else
                    {
                        ReturnToken = Target.Bottom - PreProperty.Top + 2;
                    }
                }
                else
                {
                    if (x1 - PrimitiveValue < y1 - ArrayOfArrays)
                    {
                        // Puts PreProperty's right edge 2 short of the target's left edge.
                        FontWeight = Target.Left - PreProperty.Width - 2 - PreProperty.Left;
                    }
                    else
                    {
                        // Puts PreProperty's top edge 2 past the target's bottom edge.
                        ReturnToken = Target.Bottom - PreProperty.Top + 2;
                    }
                }
            }
            else
            {
                if (y1 < ArrayOfArrays)
                {
                    if (x1 - PrimitiveValue < ArrayOfArrays - y1)
                    {
                        FontWeight = Target.Left - PreProperty.Width - 2 - PreProperty.Left;
                    }
                    else
                    {
                        // Puts PreProperty's bottom edge 2 short of the target's top edge.
                        ReturnToken = Target.Top - PreProperty.Height - 2 - PreProperty.Top;
                    }
                }
                else
                {
                    if (x1 - PrimitiveValue < y1 - ArrayOfArrays)
                    {
                        FontWeight = Target.Left - PreProperty.Width - 2 - PreProperty.Left;
                    }
                    else
                    {
                        ReturnToken = Target.Top - PreProperty.Height - 2 - PreProperty.Top;
                    }

                }
            }
        }

        /// <summary>
        /// Tests the segment against the second-newest rectangle, not the newest. Returns 1 on a
        /// hit, and 0 on a miss or when fewer than two rectangles are stored.
        /// </summary>
        internal int GetDefaultWeb(TPointF LastSegment, TPointF AuthorizeLabel)
        {
            if (KeywordTable.Count < 2) return 0;
            return BuildStatement(KeywordTable[KeywordTable.Count - 2], LastSegment, AuthorizeLabel) ? 1 : 0;
        }

        /// <summary>
        /// First rejects the rectangle if it lies outside the segment's bounding box. It then
        /// evaluates the segment's line at the rectangle's left and right edges and reports a hit
        /// unless both values are above the top or both are below the bottom. Example: segment
        /// (0,0)-(10,10) against Left 4, Right 6, Top 5, Bottom 7 gives y values of 4 and 6, so it
        /// hits.
        /// </summary>
        private bool BuildStatement(TUIRectangle CodeColumn, TPointF LinkMetaData, TPointF BaseCodec)
        {
            double MaxX = Math.Max(LinkMetaData.X, BaseCodec.X);
            double MinX = Math.Min(LinkMetaData.X, BaseCodec.X);

            double MaxY = Math.Max(LinkMetaData.Y, BaseCodec.Y);
            double MinY = Math.Min(LinkMetaData.Y, BaseCodec.Y);

            if (CodeColumn.Left > MaxX) return false;
            if (CodeColumn.Right < MinX) return false;
            if (CodeColumn.Top > MaxY) return false;
            if (CodeColumn.Bottom < MinY) return false;

            //Rectangle intersect Line

            if (LinkMetaData.X == BaseCodec.X) return true;
            // A vertical segment that passed the box checks has already returned true, so this
            // division never divides by zero.
            double m = (BaseCodec.Y - LinkMetaData.Y) / (BaseCodec.X - LinkMetaData.X);
            double y1 = m * (CodeColumn.Left - LinkMetaData.X) + LinkMetaData.Y;
            double y2 = m * (CodeColumn.Right - LinkMetaData.X) + LinkMetaData.Y;

            if (y1 < CodeColumn.Top && y2 < CodeColumn.Top) return false;
            if (y1 > CodeColumn.Bottom && y2 > CodeColumn.Bottom) return false;
            return true;
        }

        /// <summary>
        /// Keeps only index 0, the first rectangle stored, since ShowArticles never removes it.
        /// Does nothing when the list is empty.
        /// </summary>
        internal void TestHour()
        {
            if (AddKeyToIndex())
            {
                TUIRectangle Target= KeywordTable[0];
                KeywordTable.Clear();
                KeywordTable.Add(Target);

            }
        }
    }
}
