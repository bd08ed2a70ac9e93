/*
 * Orders LessWeb items by FamilyName, then MergeLayerDown; for SsaVariable these are range Top and
 * Left, giving row-first order.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal class NancyViewData: IComparer <LessWeb>
    {
        #region IComparer Members

        public int Compare(LessWeb x, LessWeb y)
        {
			if (x.FamilyName != y.FamilyName) return x.FamilyName.CompareTo(y.FamilyName);
			return x.MergeLayerDown.CompareTo(y.MergeLayerDown);
		}
        #endregion
    }
}
