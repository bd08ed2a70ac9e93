/*
 * Pairs a data state with an integer value. It is a plain holder with no behavior of its own.
 */
namespace FlexCel.Report
{
    #region ItemsState
    internal struct RAMJobStore
    {
        public VirtualDataTableState AssemblyTask;
        public int Precision;

        public RAMJobStore(VirtualDataTableState aState, int aValue)
        {
            AssemblyTask = aState;
            Precision = aValue;
        }
    }
    #endregion
}
