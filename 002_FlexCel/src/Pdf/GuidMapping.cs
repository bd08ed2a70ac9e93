/*
 * Orders AtomSpecs by their PackagesFolder values; Roles is one shared instance, and sharing it is
 * possible because the comparer keeps no state.
 */
using System;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal class GuidMapping : IComparer<AtomSpecs>
    {
        #region Public Methods (1)

        public int Compare(AtomSpecs AThing, AtomSpecs Values6)
        {
            return AThing.PackagesFolder.CompareTo(Values6.PackagesFolder);
        }

        public static GuidMapping Roles = new GuidMapping();
        #endregion Public Methods
    }
}
