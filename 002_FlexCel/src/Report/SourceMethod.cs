/*
 * Holds a cell format either as an index into a workbook or as a format object. On first request
 * it fills in the other form and caches it.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	#region SourceMethod
	internal class SourceMethod
	{
		internal int DoNotAllow;
		internal TFlxFormat Release;
        internal TFlxApplyFormat IsMemory;
        internal bool ColBegin;

        internal SourceMethod(int formatIndex, TFlxApplyFormat applyFormat, bool colBegin)
		{
			DoNotAllow = formatIndex;
			Release = null;
            IsMemory = applyFormat;
            ColBegin = colBegin;
		}

		internal SourceMethod(TFlxFormat format, TFlxApplyFormat applyFormat, bool colBegin)
		{
			DoNotAllow = -1;
			Release = format;
            IsMemory = applyFormat;
            ColBegin = colBegin;
		}

		internal int GetHeapSizes(ExcelFile xls)
		{
			// A value of -1 marks a format not yet added. The first call adds it to xls, and later
			// calls return that same index without consulting xls.
			if (DoNotAllow < 0) DoNotAllow = xls.AddFormat(Release);
			return DoNotAllow;
		}

		internal TFlxFormat GetCommand(ExcelFile xls)
		{
			if (Release == null) Release = xls.GetFormat(DoNotAllow);
			return Release;
		}
	}
	#endregion
}
