using System;
using System.Collections.Generic;
#if (WPF)
#endif
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class Bundles : System.Collections.Generic.IComparer<IteratorStorey>
    {
        #region IComparer<IteratorStorey> Members

        public int Compare(IteratorStorey Current, IteratorStorey VerticalRuler)
        {
            return Current.InstanceVar.CompareTo(VerticalRuler.InstanceVar);
        }

        #endregion
        #region Static
        public static Bundles WeekdayDate = new Bundles();
        #endregion

    }
}
