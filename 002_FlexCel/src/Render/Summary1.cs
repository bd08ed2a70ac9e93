/*
 * Tracks rectangles already placed so a new one can be tested for overlap and moved aside.
 * CanExecute appends and BuildRequest tests a rectangle against all stored ones. AddProperties
 * computes a shift relative to the newest one, BeginExecute tests a segment against the one before
 * it, and PerformHome resets to the first.
 */
using FlexCel.Core;
using System;
using System.Collections.Generic;

namespace FlexCel.Render
{
    internal class Summary1
    {
        private readonly List<TUIRectangle> NotJoinMeeting;

        internal Summary1()
        {
            NotJoinMeeting = new List<TUIRectangle>();
        }

        internal void CanExecute(TUIRectangle RoomId)
        {
            NotJoinMeeting.Add(RoomId);
            // Caps the list at 30 by dropping the second entry, so the first rectangle is never
            // removed here.
            if (NotJoinMeeting.Count > 30) NotJoinMeeting.RemoveAt(1);
        }

        internal bool WriteType()
        {
            return NotJoinMeeting.Count > 0;
        }

        internal bool BuildRequest(TUIRectangle ImportAction)
        {
            for (int i = 0; i < NotJoinMeeting.Count; i++)
            {
                if (ResolveLayout(NotJoinMeeting[i], ImportAction)) return true;
            }

            return false;
        }

        /// <summary>
        /// Edges are compared with strict inequalities, so rectangles that only touch count as
        /// overlapping.
        /// </summary>
        private bool ResolveLayout(TUIRectangle KeepFileOpen, TUIRectangle PrecedingQuery)
        {
            if (KeepFileOpen.Left > PrecedingQuery.Right) return false;
            if (PrecedingQuery.Left > KeepFileOpen.Right) return false;
            if (KeepFileOpen.Top > PrecedingQuery.Bottom) return false;
            if (PrecedingQuery.Top > KeepFileOpen.Bottom) return false;
            return true;
        }



        /// <summary>
        /// Sets at most one of the two outputs, the other staying 0, and leaves a gap of 2. The
        /// axis is chosen by comparing the newest rectangle's center with the given point. For
        /// example, with Tsr.Right 30 and SomeList.Left 25 the x shift is 30 - 25 + 2 = 7. The list
        /// must not be empty, since the newest entry is read without a check.
        /// </summary>
        internal void AddProperties(double IsPrimaryBlob, double RouteIterator, TUIRectangle SomeList, out double BufferedOutput, out double IsStruct, bool Scheme)
        {
            const int GigsPresent = 2;

            BufferedOutput = 0;
            IsStruct = 0;

            TUIRectangle Tsr = NotJoinMeeting[NotJoinMeeting.Count - 1];
            double ToM = Tsr.X + Tsr.Width / 2;
            double TorM = Tsr.Y + Tsr.Height / 2;

            if (Scheme && ToM >= IsPrimaryBlob)
            {
                if (TorM < RouteIterator)
                {
                    if (ToM - IsPrimaryBlob < RouteIterator - TorM)
                    {
                        BufferedOutput = Tsr.Right - SomeList.Left + GigsPresent;

                    }
                    else
                    {
                        IsStruct = Tsr.Bottom - SomeList.Top + GigsPresent;
                    }
                }
                else if (ToM - IsPrimaryBlob < TorM - RouteIterator)
                {
                    // Moves SomeList left so its left edge lands its own width plus 2 to the left
                    // of Tsr.Left.
                    BufferedOutput = Tsr.Left - SomeList.Width - GigsPresent - SomeList.Left;
                }
                else
                {
                    IsStruct = Tsr.Bottom - SomeList.Top + GigsPresent;
                }
            }
            else
            {
                if (TorM < RouteIterator)
                {
                    if (ToM - IsPrimaryBlob < RouteIterator - TorM)
                    {
                        BufferedOutput = Tsr.Left - SomeList.Width - GigsPresent - SomeList.Left;
                    }
                    else
                    {
                        IsStruct = Tsr.Top - SomeList.Height - GigsPresent - SomeList.Top;
                    }
                }
                else if (ToM - IsPrimaryBlob < TorM - RouteIterator)
                {
                    BufferedOutput = Tsr.Left - SomeList.Width - GigsPresent - SomeList.Left;
                }
                else
                {
                    IsStruct = Tsr.Top - SomeList.Height - GigsPresent - SomeList.Top;
                }
            }
        }


        internal int BeginExecute(TPointF OptionalList, TPointF Headers)
        {
            // Needs at least two rectangles because the test uses the second newest one.
            if (NotJoinMeeting.Count < 2) return 0;

            if (DivisionByZero(NotJoinMeeting[NotJoinMeeting.Count - 2], OptionalList, Headers)) return 1;

            return 0;
        }

        /// <summary>
        /// First rejects by the segment's bounding box, then evaluates the line's y at the
        /// rectangle's left and right edges. It reports a miss only when both values lie above Top
        /// or both below Bottom. For example, (0,0) to (10,10) against Left 4, Right 6, Top 0,
        /// Bottom 3 gives y values 4 and 6, both greater than Bottom, so it returns false.
        /// </summary>
        private bool DivisionByZero(TUIRectangle OptionTwo, TPointF PageBytes, TPointF Quality)
        {

            double XMax = Math.Max(PageBytes.X, Quality.X);
            double XMin = Math.Min(PageBytes.X, Quality.X);
            double YMax = Math.Max(PageBytes.Y, Quality.Y);
            double YMin = Math.Min(PageBytes.Y, Quality.Y);

            if (OptionTwo.Left > XMax) return false;
            if (OptionTwo.Right < XMin) return false;
            if (OptionTwo.Top > YMax) return false;
            if (OptionTwo.Bottom < YMin) return false;

            // vertical lines are assumed to intersect the rectangle
            if (PageBytes.X == Quality.X) return true;

            double M = (Quality.Y - PageBytes.Y) / (Quality.X - PageBytes.X); //slope

            double Y102 = M * (OptionTwo.Left - PageBytes.X) + PageBytes.Y;
            double Y103 = M * (OptionTwo.Right - PageBytes.X) + PageBytes.Y;

            // Check if the line segment is outside the entire box
            // Both points above box
            if ((Y102 < OptionTwo.Top) && (Y103 < OptionTwo.Top)) return false;

            // Both points below box
            if ((Y102 > OptionTwo.Bottom) && (Y103 > OptionTwo.Bottom)) return false;

            return true;
        }

        /// <summary>
        /// Keeps only the first rectangle; does nothing when the list is empty.
        /// </summary>
        internal void PerformHome()
        {
            if (WriteType())
            {
                TUIRectangle Ar = NotJoinMeeting[0];
                NotJoinMeeting.Clear();
                NotJoinMeeting.Add(Ar);
            }
        }

    }
}
