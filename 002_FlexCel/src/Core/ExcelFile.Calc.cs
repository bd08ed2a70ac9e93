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

		/// <summary>
		/// The workspace this workbook was added to (TWorkspace.Add), or null. References without a file
		/// name take the name the workspace knows this workbook by.
		/// </summary>
		internal TWorkspace RoutedEvent;

		/// <summary>
		/// Enters the evaluation of a user-defined function: keeps the calculation state and watch of the formula
		/// that calls it, so that cells read while the function runs are calculated with them. Each call is paired
		/// with <see cref="OnFileActivity"/> (in a finally block).
		/// </summary>
		internal abstract void MakeShort(ProxyBase calcState, SparkleWatcher calcStack);

		/// <summary>
		/// Leaves the evaluation of a user-defined function entered with <see cref="MakeShort"/>.
		/// </summary>
		internal abstract void OnFileActivity();

		/// <summary>
		/// The tokens of the defined name at (1-based) index nameIndex of this workbook, with its text as a
		/// range, whether it is global (not local to a sheet), and whether it gives #N/A when evaluated.
		/// </summary>
		internal abstract JpegFormat IsRelativePath(int nameIndex, out string rangeText, out bool isGlobal, out bool givesNA);

		/// <summary>
		/// Resolves the name that a name token of a formula stands for (the token's name position and name
		/// index): the book and name text, the sheet of a local name, whether it names an add-in function, and
		/// whether the reference is invalid; returns the tokens of the name when it is one of this workbook.
		/// </summary>
		internal abstract JpegFormat OpenAsync(int namePosition, int nameIndex, out string bookName, out string nameText, out int sheetIndex, out bool isFunction, out bool isInvalid);

		/// <summary>
		/// The value of the defined name at (1-based) index nameIndex, local to sheetIndex (-1 for a global
		/// name), evaluated in this workbook with the argument handler and state of the formula that reads it.
		/// </summary>
		internal abstract object SetPinvokeMap(int nameIndex, int sheetIndex, BoxedCast mode, ProxyBase calcState, SparkleWatcher calcStack);

		internal abstract double UpdateQuery(int row, int col, int q, int ftype, ProxyBase c, SparkleWatcher s, out TCellType err, out TFlxFormulaErrorValue errValue);
	}
}
