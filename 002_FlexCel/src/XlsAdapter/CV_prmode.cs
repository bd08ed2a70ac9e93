/*
 * Holds a single record list and supports three operations on it: copying it through a copy
 * context, writing it to an xls stream writer and reading its size. GetNextFolding also counts the
 * records in the list that have one particular id.
 */
namespace FlexCel.XlsAdapter
{
    internal class CV_prmode
    {
        internal TRecordList UpperBounds;
        public CV_prmode()
        {
            UpperBounds = new TRecordList();
        }

        #region Members

        /// <summary>
        /// Builds a new instance and passes this instance's list and the copy context to TestWithin
        /// on the new instance's empty list.
        /// </summary>
        internal CV_prmode CamelCaseMatch(TCopyContext copyContext)
        {
            CV_prmode a = new CV_prmode();
            a.UpperBounds.TestWithin(UpperBounds, copyContext);
            return a;
        }

        internal void CheckDisposed(IXlsStreamWriter writer, TSaveData saveData)
        {
            UpperBounds.SimpleType(writer, saveData, 0);
        }

        internal long CreateRegex()
        {
            return UpperBounds.e279926d871864f6eb4fb720e18169eed;
        }

        /// <summary>
        /// Checks each record by index and counts those whose RecordId is 176. An empty list gives
        /// 0, and checked arithmetic throws on overflow instead of wrapping.
        /// </summary>
        internal int GetNextFolding()
        {
            int a = 0;
            for (int b = 0; b < UpperBounds.h3afd4e0c73584368a0ef42f3ce351f21; b = checked(b + 1))
            {
                if (UpperBounds[b].RecordId == 176)
                {
                    a = checked(a + 1);
                }
            }
            return a;
        }
        #endregion Members
    }
}
