/*
 * Caches cell values keyed by rich string. Dispose disposes every value that implements
 * IDisposable but leaves the entries in the dictionary.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    #region ExcelLikeCache
    internal class ScrollUtils : Dictionary<TRichString, TOneCellValue>, IDisposable
    {
        #region IDisposable Members

        public void Dispose()
        {
            foreach (object o in Values)
            {
                IDisposable disp = o as IDisposable;
                if (disp != null) disp.Dispose();
            }
            GC.SuppressFinalize(this);
        }

        #endregion
    }
    #endregion
}
