/*
 * Orders shape properties by their TextArea value and sorts null entries after all non-null ones.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class NullHttp : IComparer<TShapeProperties>
    {
        #region IComparer Members

        public int Compare(TShapeProperties x, TShapeProperties y)
        {
            if (x == null) return (y == null) ? 0 : 1;
            if (y == null) return -1;

            return x.TextArea.CompareTo(y.TextArea);
        }

        #endregion
    }
}
