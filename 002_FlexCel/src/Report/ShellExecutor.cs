/*
 * Holds a pair of strings; the constructor's first argument goes to SchedSignaler and the second
 * to StreamName.
 */
using System.Data.SqlClient;

namespace FlexCel.Report
{
    internal struct ShellExecutor
    {
        public string SchedSignaler;
        public string StreamName;

        public ShellExecutor(string PurgingStore, string ItemsRemoved)
        {
            this.StreamName = ItemsRemoved;
            this.SchedSignaler = PurgingStore;
        }
    }
}
