/*
 * Carries two SetOperation objects and two TOneCellValue values fixed at construction, and
 * provides a static conversion of a report value to a number.
 */
using System;
using FlexCel.Core;
using System.Globalization;

#pragma warning disable 1591
namespace FlexCel.Report
{
    internal class GrandChild
    {
        internal SetOperation TakeCheckpoint;
        internal SetOperation DecoratedDao;
        internal TOneCellValue CharSetAnsi;
		internal TOneCellValue MaxBufSize;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        internal GrandChild(SetOperation holdOpenCallback, SetOperation colMerge, TOneCellValue merge, TOneCellValue delta)
        {
            TakeCheckpoint = holdOpenCallback;
            DecoratedDao = colMerge;
            CharSetAnsi = merge;
			MaxBufSize = delta;
        }

		internal static double TheActionName(FlexCel.Core.ExcelFile xls, TOneCellValue value)
		{
			// A null value counts as zero.
			if (value == null) return 0;

			UpdateHelper valueInfo = new UpdateHelper();
			valueInfo.FileBlobType = xls;
			value.AndTest(0, 0, 0, 0, valueInfo);
			return Convert.ToDouble(valueInfo.FdReservedMask, CultureInfo.CurrentCulture);
		}

    }
}
