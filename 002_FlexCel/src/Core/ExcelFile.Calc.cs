namespace FlexCel.Core
{
	// Members of ExcelFile that use the calculation state of the formula engine (ProxyBase) that the formula code hands to the workbook when it reads a cell. They build once those types do.
	public abstract partial class ExcelFile
	{
		internal abstract object Adjust(int bufferOffset_2, int arrayLen, int updateStatus, int niceName, ProxyBase arrayObject, SparkleWatcher extraneousName);
		internal abstract object OnLoggedIn(int sheet, int row, int lastRow, int lastCol, ProxyBase proxy, SparkleWatcher watcher);
		/// <summary>
		/// The positions that lookups (MATCH, VLOOKUP, ...) found in each range during one recalculation; the
		/// recalculation sets it when it starts and clears it when it ends, and lookups outside it find it null.
		/// </summary>
		internal CecilType Identifier;

		/// <summary>
		/// The totals that aggregates (SUM, COUNT, ...) computed over each range during one recalculation; the
		/// recalculation starts it empty (InflateMembers) and drops its contents when it ends (Route7).
		/// </summary>
		internal readonly FilterAdded SignOutCalled = new FilterAdded();

		internal abstract double UpdateQuery(int row, int col, int q, int ftype, ProxyBase c, SparkleWatcher s, out TCellType err, out TFlxFormulaErrorValue errValue);
	}
}
