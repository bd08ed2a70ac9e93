/*
 * Holds in LogWriteError the row and column last passed to Separator1, and clears it when
 * IsReachable begins and when GetDatabases runs.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class UriUtil : MockSmtpClient
    {
        /// <summary>
        /// The address of the cell being loaded, or null when there is none.
        /// </summary>
        public TCellAddress LogWriteError;

        internal UriUtil(bool firstFlag, object state, bool secondFlag, bool thirdFlag, bool fourthFlag)
            : base (firstFlag, state, secondFlag, thirdFlag, fourthFlag)
        {
        }

        internal override bool IsReachable(ExcelFile xls, object value, int firstArg, int secondArg)
        {
            // Cleared before the base call so that an address from an earlier call does not
            // remain.
            LogWriteError = null;
            return base.IsReachable(xls, value, firstArg, secondArg);
        }

        internal override bool Separator1(ExcelFile xls, object value, int row, int col, bool flag)
        {
            // Always returns true after storing the address, without calling the base
            // implementation.
            LogWriteError = new TCellAddress(row, col);
            return true;
        }

        internal override void GetDatabases()
        {
            LogWriteError = null;
        }
    }
}
