using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class HostExpr:  Dictionary<TRichString, TOneCellValue>, IDisposable
    {
        #region IDisposable Members

        /// <summary>
        /// Disposes whichever values implement IDisposable; anything else is left as it is.
        /// </summary>
        public void Dispose()
        {
            foreach (object o in Values)
            {
                IDisposable d = o as IDisposable;
                if (d!=null) d.Dispose();
            }
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
