using System.Collections.Generic;

namespace FlexCel.Core
{
	// Members of ExcelFile that the conditional formats of a sheet call to gather the values of their ranges.
	public abstract partial class ExcelFile
	{
		/// <summary>
		/// Walks the cells of the ranges in the active sheet: adds each number to resultList (when not null), and,
		/// when dependentRows is not null, the cells whose value repeats another's; sum is the total of the numbers.
		/// </summary>
		internal abstract void SetScriptSite(TXlsCellRange[] ranges, List<double> resultList, HashSet<DefaultMaker> dependentRows, out double sum);

		/// <summary>
		/// Smallest and largest number, count and sum of the numbers in the ranges of the active sheet.
		/// </summary>
		internal abstract void GetNext(TXlsCellRange[] ranges, out double min, out double max, out long count, out double sum);
	}
}
