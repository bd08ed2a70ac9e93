using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The pivot tables of a sheet (<see cref="TXlsxPivotTable"/>), in the order the xlsx reader found them
	/// and the xlsx writer writes them.
	/// </summary>
	internal sealed class PivotTableList : BundlesHelper<FixtureData, TXlsxPivotTable>
	{
		/// <summary>
		/// Adds an empty pivot table at the end and returns it, for the reader to fill.
		/// </summary>
		internal TXlsxPivotTable TestMerge()
		{
			TXlsxPivotTable result = new TXlsxPivotTable();
			Members.Add(result);
			return result;
		}

		/// <summary>
		/// Before the workbook is saved: marks the cache of each pivot table as used, so the workbook
		/// keeps the caches that its tables read.
		/// </summary>
		internal void DumpTree()
		{
			for (int i = 0; i < Members.Count; i++)
			{
				if (Members[i] != null) Members[i].MarkCacheUsed();
			}
		}

		/// <summary>
		/// A copy of the pivot tables for the sheet a copy context makes.
		/// </summary>
		internal PivotTableList Clone(TCopyContext context)
		{
			PivotTableList result = new PivotTableList();
			FindOrder(result, context);
			return result;
		}
	}
}
