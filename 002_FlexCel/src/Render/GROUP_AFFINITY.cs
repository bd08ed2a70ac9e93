/*
 * Orders shapes by ascending IndexSizes, the object index that TypeAndMethods stores on each
 * shape.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class GROUP_AFFINITY : IComparer<TShapeProperties>
    {
        public int Compare(TShapeProperties Shape1, TShapeProperties Shape2)
        {
            return Shape1.IndexSizes.CompareTo(Shape2.IndexSizes);
        }
    }
}
