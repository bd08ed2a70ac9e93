/*
 * Holds two arrays of cell values and an integer. Dispose releases every non-null element of
 * either array and accepts either array being null.
 */
#region Using directives

using System;
using FlexCel.Report;
using FlexCel.Core;
#endregion

namespace FlexCel.Report
{
    internal class VersionInfo: IDisposable
    {
        #region Internal

        internal TOneCellValue[] MultiLine;
        internal int ScheduleField;
        internal TOneCellValue[] CultureService;
        #endregion
        /// <summary>
        /// The arrays are kept after disposal, so this object still references the disposed
        /// elements.
        /// </summary>
        public void Dispose()
        {
            if (MultiLine != null)
            {
                foreach (TOneCellValue f in MultiLine)
                {
                    if (f != null) f.Dispose();
                }
            }

            if (CultureService != null)
            {
                foreach (TOneCellValue i in CultureService)
                {
                    if (i != null) i.Dispose();
                }
            }
            GC.SuppressFinalize(this);
        }
    }


}
