/*
 * A struct pairing an integer counter with an object list. ReadFromString passes the counter to
 * the list.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
#pragma warning disable 1591
    internal struct UIRequest
    {
        internal int GetDirectory;
        internal TExcelObjectList Committer;

        /// <summary>
        /// The int argument is ignored. default(UIRequest) would leave Committer null, so instances
        /// that call ReadFromString must come from this constructor.
        /// </summary>
        internal UIRequest(int dummy)
        {
            GetDirectory = 0;
            Committer = new TExcelObjectList(true);
        }

        internal long[] ReadFromString()
        {
            return Committer.MixedGeneric(GetDirectory);
        }
    }
}
