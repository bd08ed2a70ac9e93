/*
 * Adds three read-write integers on top of ArrayMapper; each getter reads through CreateMatch and
 * each setter writes through TestDistinctId, both using the same offset of 0, 2 or 4.
 */
using FlexCel.Core;
using FlexCel.Report;

namespace FlexCel.XlsAdapter
{
    internal class ExtentDetails : ArrayMapper
    {
        internal ExtentDetails(int TheInt1, byte[] RootElement, BindingInit PInvokeInfo)
            : base(TheInt1, RootElement, PInvokeInfo)
        {
        }

        internal int SelectColumns
        {
            get { return CreateMatch(0); }
            set { TestDistinctId(0, value); }
        }

        internal int FoundRoutes
        {
            get { return CreateMatch(2); }
            set { TestDistinctId(2, value); }
        }

        internal int FastMod
        {
            get { return CreateMatch(4); }
            set { TestDistinctId(4, value); }
        }
    }
}
