/*
 * Reads and writes a pivot table location element: a cell range plus five integers for the first
 * header row, first data row and column, and page counts. Instances only come from MakeArrayType.
 * The range-change overrides move the stored range only when options.WhiteList equals
 * options.Presenter.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Specifies the initial location of the PivotTable.
	/// </summary>
	internal class RedVal: MyIdSerializer
	{
		private TXlsCellRange location;
		private int firstHeaderRow;
		private int firstDataRow;
		private int firstDataCol;
		private int rowPageCount;
		private int colPageCount;

		private RedVal()
		:base(null) 
		{
		}

		internal static RedVal MakeArrayType(TXlsxValueAxis reader)
		{
			RedVal ret = new RedVal();
			// Every numeric attribute defaults to 0 when absent, and IsIgnored runs after all
			// attributes are read, before returning.
			ret.location = reader.ChangeFile("ref", false);
			ret.firstHeaderRow = reader.OnStatusLong("firstHeaderRow", 0);
			ret.firstDataRow = reader.OnStatusLong("firstDataRow", 0);
			ret.firstDataCol = reader.OnStatusLong("firstDataCol", 0);
			ret.rowPageCount = reader.OnStatusLong("rowPageCount", 0);
			ret.colPageCount = reader.OnStatusLong("colPageCount", 0);
			reader.IsIgnored();
			return ret;
		}

		internal override void RefreshPad(StatController writer)
		{
			writer.GetModuleName("location");
			writer.ToObservable("ref", location, false);
			writer.GetCref("firstHeaderRow", firstHeaderRow);
			writer.GetCref("firstDataRow", firstDataRow);
			writer.GetCref("firstDataCol", firstDataCol);
			// firstHeaderRow, firstDataRow and firstDataCol are always written. The page counts go
			// through Repeat2 with 0, the same default used when reading.
			writer.Repeat2("rowPageCount", rowPageCount, 0);
			writer.Repeat2("colPageCount", colPageCount, 0);
			writer.CreateJson(); //location
		}

		internal override void Supervise(TXlsCellRange range, int selIndex1, int selIndex2, FooLayout options)
		{
			if (options.WhiteList != options.Presenter) return;

			WarningMessage.IsStaticClass(location, range, selIndex1, selIndex2, 1);
		}

		internal override void GetXmlContents(TXlsCellRange range, int selIndex1, int selIndex2, FooLayout options)
		{
			if (options.WhiteList != options.Presenter) return;

			WarningMessage.BuildScript(location, range, selIndex1, selIndex2);
		}
	}
}
