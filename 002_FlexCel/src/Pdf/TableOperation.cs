/*
 * Orders MongoQuery ranges. The first range is less when its OAKLEY768 is below the other's
 * ErrorSource, greater in the reverse case, and equal when the two ranges overlap. Ptable is a
 * shared instance.
 */
namespace FlexCel.Pdf
{
    #region Using Directives

    using System.Collections;
    using System.Collections.Generic;
    #endregion

    #region Class TableOperation

    internal class TableOperation : IComparer<MongoQuery>
    {
        #region IComparer Members

        public int Compare(MongoQuery CacheDiscovery, MongoQuery CultureNames)
        {
            if (CacheDiscovery.OAKLEY768 < CultureNames.ErrorSource) return -1;
            if (CultureNames.OAKLEY768 < CacheDiscovery.ErrorSource) return 1;
            return 0;
        }

        #endregion

        public static TableOperation Ptable = new TableOperation();

    }
    #endregion
}
