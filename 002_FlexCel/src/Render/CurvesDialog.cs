/*
 * Keeps RouteBuilder spans in a list sorted by RouteBuilder's own ordering. GetDomainBase adds a
 * span and merges it with every stored span whose ResultNode..INFINITE range overlaps it.
 * GetConstant looks up a value among the merged spans and returns the one containing it as a
 * TXlsCellRange. When none contains it, GetConstant returns a single-cell range.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    class CurvesDialog
    {
        #region private members

        List<RouteBuilder> InputBus;

        #endregion

        internal CurvesDialog()
        {
            InputBus = new List<RouteBuilder>();
        }


        /// <summary>
        /// Because the parameter is ref, the caller's value becomes the merged span. ResultNode and
        /// ProxyTypes take the minimum, and INFINITE and OrderedKeys take the maximum.
        /// </summary>
        internal void GetDomainBase(ref RouteBuilder Int64Property)
        {
            if (InputBus.Count == 0)
            {
                InputBus.Add(Int64Property);
                return;
            }

            int Place = -1;
            // When the span is not found, Place is the insertion point and the scan starts one
            // entry earlier, because the preceding span may reach into the new one.
            int Pos = InputBus.BinarySearch(Int64Property);
            if (Pos < 0)
            {
                Place = ~Pos;
                Pos = Place - 1;
                if (Pos < 0) Pos = 0;
            }

            int Place2 = -1;
            for (int i = Pos; i < InputBus.Count; )
            {
                RouteBuilder Bp0 = InputBus[i];

                // For example, if the scan starts at a stored span 1–3 with 5–8 after it, a new
                // span 3–5 overlaps both. The first slot becomes 1–8 and the second is removed.
                if (Bp0.ResultNode <= Int64Property.INFINITE
                    && Bp0.INFINITE >= Int64Property.ResultNode)
                {
                    Int64Property.ResultNode = Math.Min(Bp0.ResultNode, Int64Property.ResultNode);
                    Int64Property.INFINITE = Math.Max(Bp0.INFINITE, Int64Property.INFINITE);
                    Int64Property.ProxyTypes = Math.Min(Bp0.ProxyTypes, Int64Property.ProxyTypes);
                    Int64Property.OrderedKeys = Math.Max(Bp0.OrderedKeys, Int64Property.OrderedKeys);

                    // The first overlapping slot receives the merged span. Each later overlapping
                    // entry is removed, and i stays put because the removal shifts the next entry
                    // into place.
                    if (Place2 < 0) Place2 = i;
                    InputBus[Place2] = Int64Property;

                    if (Place2 == i) i++;
                    else InputBus.RemoveAt(i);
                }
                else if (i == Pos) i++; //go for 1 more, since we "steped on our shorst", we can go in a circle.
                else
                {
                    // The first non-overlapping entry past the start ends the scan. Only a span
                    // that merged with nothing is inserted as a new entry.
                    if (Place2 < 0) InputBus.Insert(Place, Int64Property);
                    return;
                }
            }

            if (Place2 < 0) InputBus.Insert(Place, Int64Property);
        }

        /// <summary>
        /// Probes with a one-row span at Recoverable.
        /// </summary>
        internal TXlsCellRange GetConstant(int Recoverable, int MenuBar)
        {
            RouteBuilder Int64Property = new RouteBuilder(Recoverable, 1, Recoverable, 1);
            int Pos = InputBus.BinarySearch(Int64Property);
            if (Pos < 0)
            {
                Pos = ~Pos - 1;
                if (Pos < 0) Pos = 0;
            }

            // Only the entry at or just before the search position and the one after it are
            // checked.
            for (int i = Pos; i <= Pos + 1; i++)
            {
                TXlsCellRange Value = ScrollTo(Recoverable, i);
                if (Value != null) return Value;
            }

            // No span contains the value, so a one-cell range at Recoverable and MenuBar is
            // returned.
            return new TXlsCellRange(Recoverable, MenuBar, Recoverable, MenuBar);
        }

        TXlsCellRange ScrollTo(int MinimumItems, int Transition)
        {
            // An index past the end counts as "not found", like a span that does not contain the
            // value.
            if (Transition >= InputBus.Count) return null;

            RouteBuilder Range = InputBus[Transition];
            if (Range.ResultNode <= MinimumItems && Range.INFINITE >= MinimumItems)
                return new TXlsCellRange(Range.ResultNode, Range.ProxyTypes, Range.INFINITE, Range.OrderedKeys);

            return null;
        }
    }
}
