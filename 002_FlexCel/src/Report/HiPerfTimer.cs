using System;
using System.Security.Cryptography;
using FlexCel.Core;
#if MONOTOUCH || MONODROID
using FlexCel.Render;
#else
using FlexCel.Render;
#endif
using ExcelColumn = System.Int16;
using ExcelColumnAbsolute = System.Int16;
using ExcelColumnSigned = System.Int32;

using XF_Type = System.Int16;
using ExcelRow = System.Int32;
using ExcelRowAbsolute = System.Int32;
using XlsRelRow = System.Int32;
using XlsRelColumn = System.Int32;

#pragma warning disable 162

namespace FlexCel.Report
{
    #region HiPerfTimer
    internal struct HiPerfTimer
    {
        internal int LockScope;
        internal TExcelObjectList MasterColumn;

        internal HiPerfTimer(int Artists)
        {
            LockScope = 0;
            MasterColumn = new TExcelObjectList(true);
        }

        internal long[] GetEnvVarName()
        {
            return MasterColumn.MapArea(LockScope);
        }
    }
    #endregion
}
