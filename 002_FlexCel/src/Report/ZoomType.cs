using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
    /// <summary>
    /// Orders GetCultureInfo items by RootVisual, then by SendEmails when RootVisual is equal;
    /// neither argument may be null.
    /// </summary>
    internal class ZoomType : IComparer<GetCultureInfo>
    {
        #region IComparer<GetCultureInfo> Members

        public int Compare(GetCultureInfo x, GetCultureInfo y)
        {
            if (x.RootVisual != y.RootVisual)
                return x.RootVisual.CompareTo(y.RootVisual);
            else
                return x.SendEmails.CompareTo(y.SendEmails);
        }
        #endregion
    }
}
