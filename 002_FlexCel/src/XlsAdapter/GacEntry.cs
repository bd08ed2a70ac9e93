/*
 * Wraps one optional RealOutput<T>: SendAssertion builds it from the item when none is held, and
 * otherwise replaces it with the result of ForbiddenIfNot. AddCoeff discards it. DrawGrid and
 * ShowNode forward to it only while it exists.
 */
using System;
using System.Security.Cryptography;


namespace FlexCel.XlsAdapter
{
    internal class GacEntry<T> where T : TCellRangeRecord
    {
        #region Private Members

        private RealOutput<T> Spinner;

        #endregion

        #region Public methods

        public void SendAssertion(T item)
        {
            if (Spinner == null) Spinner = new RealOutput<T>(item);
            else Spinner = Spinner.ForbiddenIfNot(item);
        }

        public System.Collections.Generic.List<T> DrawGrid(int distinctWay, int WorkbookWide, out TCellRangeRecord found)
        {
            if (Spinner == null)
            {
                // When nothing is held, found and the returned list are both null rather than an
                // empty list.
                found = null;
                return null;
            }
            return Spinner.GoHome(distinctWay, WorkbookWide, out found);
        }

        #endregion

        #region Internal methods

        internal void AddCoeff()
        {
            Spinner = null;
        }

        internal void ShowNode(int targetsTotalRow, int TransferFunctionSymbol, int refXR, int localNetToGross, bool stylesrar2014rc, Action<T> arecStart)
        {
            // Updates on an empty entry are skipped without any effect or error.
            if (Spinner == null) return;
            Spinner.UpdateContent(targetsTotalRow, TransferFunctionSymbol, refXR, localNetToGross, stylesrar2014rc, arecStart);
        }

        #endregion  
    }
}
