/*
 * Holds a cell format either as a workbook format index or as a format object, along with apply
 * options and two flags, and lazily resolves whichever side is missing.
 */
namespace FlexCel.Report
{
	using FlexCel.Core;

	internal class Prepared
	{
		internal int FNoName;
		internal TFlxFormat Threads;
		internal TFlxApplyFormat ParamPathKey;
		internal bool TemplateFiles;
		internal bool HresizeCursor;

		internal Prepared(int handle, TFlxApplyFormat applyFormat, bool isreadonly)
		{
			FNoName = handle;
			Threads = null;
			ParamPathKey = applyFormat;
			TemplateFiles = isreadonly;
			HresizeCursor = false;
		}

		internal Prepared(TFlxFormat format, TFlxApplyFormat applyFormat, bool isReadOnly, bool isHResizeCursor)
		{
			FNoName = -1;
			Threads = format;
			ParamPathKey = applyFormat;
			TemplateFiles = isReadOnly;
			HresizeCursor = isHResizeCursor;
		}

		internal int SiteResource(ExcelFile xls)
		{
			// A negative index means the format was never added; the first call adds it and caches
			// the index.
			if (FNoName < 0) FNoName = xls.AddFormat(Threads);
			return FNoName;
		}

		internal TFlxFormat PeekReturnsVal(ExcelFile xls)
		{
			if (Threads == null) Threads = xls.GetFormat(FNoName);
			return Threads;
		}

		internal bool TestColor()
		{
			return Threads != null || FNoName >= 0;
		}
	}
}
