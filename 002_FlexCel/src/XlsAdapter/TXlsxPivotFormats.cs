using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The pivot formats of an xlsx chart (pivotFmts): one RemoveAssembly for each pivotFmt, in the order of the
	/// file, as the chart reader (TXlsxChartReader) fills it, the writer (TXlsxChartWriter) writes it and OneRowTable
	/// copies it. FlexCel.Core's EnumerableEx is another class.
	/// </summary>
	internal class TXlsxPivotFormats
	{
		/// <summary>The pivot formats; the reader adds to this list, so it is never null.</summary>
		internal List<RemoveAssembly> Formats = new List<RemoveAssembly>();

		internal ref List<RemoveAssembly> u06ecba5bc0e84805a9702463fc751994 => ref Formats;

		/// <summary>
		/// A copy with its own list and its own copy of each format.
		/// </summary>
		internal TXlsxPivotFormats ReturnNode()
		{
			TXlsxPivotFormats result = new TXlsxPivotFormats();
			result.Formats = new List<RemoveAssembly>(Formats.Count);
			foreach (RemoveAssembly format in Formats)
			{
				result.Formats.Add(format == null ? null : format.FindAssemblies());
			}
			return result;
		}
	}
}
