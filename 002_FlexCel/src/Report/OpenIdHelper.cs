/*
 * Pairs an integer key that starts at 0 with a TExcelObjectList, and passes the key to
 * DeleteLayout on that list.
 */
#pragma warning disable 1591

namespace FlexCel.Report
{
    internal struct OpenIdHelper
    {
        internal int AuthKey;
        internal FlexCel.Core.TExcelObjectList MaxLoc;

        /// <summary>
        /// Creates the list; a default-constructed struct would leave MaxLoc null.
        /// </summary>
        internal OpenIdHelper(int i)
        {
            this.AuthKey = 0;
            this.MaxLoc = new FlexCel.Core.TExcelObjectList(true);
        }

        internal long[] BeginDelete()
        {
            return this.MaxLoc.DeleteLayout(this.AuthKey);
        }
    }
}
