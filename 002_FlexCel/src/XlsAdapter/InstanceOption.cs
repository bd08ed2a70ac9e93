using System;
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Orders TShapeOptionsRecord by its key field, with null sorting first.
    /// </summary>
    internal class InstanceOption: IComparer<TShapeOptionsRecord>
    {
        public int Compare(TShapeOptionsRecord x, TShapeOptionsRecord y)
        {
            if (x == null)
            {
                if (y == null) return 0;
                return -1;
            }
            if (y == null) return 1;

            return x.z04ab342df23c4c57a964da4ee9ad94ec.CompareTo(y.z04ab342df23c4c57a964da4ee9ad94ec);
        }
    }
}
