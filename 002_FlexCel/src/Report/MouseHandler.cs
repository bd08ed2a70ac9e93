/*
 * Maps rich strings to cell values. On Dispose it disposes every value that implements
 * IDisposable; keys are left alone and the entries stay in the dictionary.
 */
using System.Collections.Generic;
namespace FlexCel.Report
{
    using FlexCel.Core;
    using System;

    internal class MouseHandler : Dictionary<TRichString, TOneCellValue>, IDisposable
    {
        #region IDisposable Members

        public void Dispose()
        {
            foreach (object v in this.Values)
            {
                if (v is IDisposable disp)
                {
                    disp.Dispose();
                }
            }
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
