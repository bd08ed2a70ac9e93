/*
 * Orders shapes by ascending Allocation value, for sorted insertion of query results.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class SelectQuery : IComparer<TShapeProperties>
    {
        public int Compare(TShapeProperties x, TShapeProperties y)
        {
            return x.Allocation.CompareTo(y.Allocation);
        }
    }
}
