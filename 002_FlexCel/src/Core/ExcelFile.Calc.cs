namespace FlexCel.Core
{
	// Members of ExcelFile that use the calculation state of the formula engine (TEvalState) that the formula code hands to the workbook when it reads a cell. They build once those types do.
	public abstract partial class ExcelFile
	{
		internal abstract object Adjust(int bufferOffset_2, int arrayLen, int updateStatus, int niceName, TEvalState arrayObject, TEvaluationId extraneousName);
		internal abstract object OnLoggedIn(int sheet, int row, int lastRow, int lastCol, TEvalState proxy, TEvaluationId watcher);

		#region Name and function lookups of the formula parser
		/// <summary>
		/// The workbook's defined names, searched by the formula parser when it reads a name (in the sheet given and,
		/// when asked, in the workbook scope).
		/// </summary>
		internal abstract NancyFxSection SetNavigator();

		/// <summary>
		/// The extern sheet index of a reference to another book (or to sheets of this one written with a book prefix),
		/// adding it when missing; -1 when it can't be referenced. isLocal tells whether the book is this workbook, and
		/// localSheet then holds the (0-based) sheet of the reference.
		/// </summary>
		internal abstract int FiltersTest(string bookAndSheets, bool readOnly, bool isArrayFormula, bool allowExternal, bool allowBooks, bool forName, out bool isLocal, out int localSheet);

		/// <summary>
		/// The index of the defined name with this name and sheet scope (0 for the workbook), adding it with the
		/// given options when it doesn't exist yet.
		/// </summary>
		internal abstract int CreateSalt(string name, int sheet, int options);

		/// <summary>
		/// The user defined function registered under a name (in this workbook or among the add-in functions), with
		/// where it lives; null when there is none.
		/// </summary>
		internal abstract LazySeq InflateMember(string functionName);

		/// <summary>
		/// The index of the hidden name that stands for a function defined inside the workbook (or a future function
		/// when isFutureFunction is set), adding it when missing.
		/// </summary>
		internal abstract void TestMinValue(string functionName, int sheet, bool isFutureFunction, out int nameIndex);

		/// <summary>
		/// The extern sheet and extern name indexes of a function that lives in an add-in (outside the workbook),
		/// adding both when missing.
		/// </summary>
		internal abstract void IsCharacter(string functionName, out int externSheetIndex, out int nameIndex);

		/// <summary>
		/// The extern sheet index of a sheet or sheet range of this workbook ("Sheet1" or "Sheet1:Sheet3") as a 3D
		/// reference writes it, adding it when missing.
		/// </summary>
		internal abstract int LinkedResource(string sheets, bool isArrayFormula, bool allowExternal, bool allowBooks);

		/// <summary>
		/// The extern sheet index that stands for this workbook itself with the given sheet (0xFFFF for none), as a
		/// reference to a defined name of the workbook needs it, adding it when missing.
		/// </summary>
		internal abstract int PragmaWarning(int sheet);

		/// <summary>
		/// The index of the external name with this name in the book of an extern sheet, adding it when missing; -1
		/// when it can't be referenced.
		/// </summary>
		internal abstract int OpenMaster(int externSheetIndex, string name);

		/// <summary>
		/// The extern sheet index of a 3D reference to sheet1 (to sheet1:sheet2 when sheet2 is another sheet), in this
		/// workbook when externalBook is empty, else in that book; adding it when missing, -1 when it can't be referenced.
		/// </summary>
		internal int WriteIntPtr(string externalBook, string sheet1, string sheet2)
		{
			string sheets = sheet1;
			if (!string.IsNullOrEmpty(sheet2) && !string.Equals(sheet1, sheet2, System.StringComparison.Ordinal)) sheets = sheet1 + ":" + sheet2;
			if (string.IsNullOrEmpty(externalBook)) return LinkedResource(sheets, false, true, true);
			return FiltersTest("[" + externalBook + "]" + sheets, false, false, true, true, false, out _, out _);
		}
		#endregion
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
		internal abstract void MakeShort(TEvalState calcState, TEvaluationId calcStack);

		/// <summary>
		/// Leaves the evaluation of a user-defined function entered with <see cref="MakeShort"/>.
		/// </summary>
		internal abstract void OnFileActivity();

		/// <summary>
		/// The tokens of the defined name at (1-based) index nameIndex of this workbook, with its text as a
		/// range, whether it is global (not local to a sheet), and whether it gives #N/A when evaluated.
		/// </summary>
		internal abstract TParsedTokenList IsRelativePath(int nameIndex, out string rangeText, out bool isGlobal, out bool givesNA);

		/// <summary>
		/// Resolves the name that a name token of a formula stands for (the token's name position and name
		/// index): the book and name text, the sheet of a local name, whether it names an add-in function, and
		/// whether the reference is invalid; returns the tokens of the name when it is one of this workbook.
		/// </summary>
		internal abstract TParsedTokenList OpenAsync(int namePosition, int nameIndex, out string bookName, out string nameText, out int sheetIndex, out bool isFunction, out bool isInvalid);

		/// <summary>
		/// The value of the defined name at (1-based) index nameIndex, local to sheetIndex (-1 for a global
		/// name), evaluated in this workbook with the argument handler and state of the formula that reads it.
		/// </summary>
		internal abstract object SetPinvokeMap(int nameIndex, int sheetIndex, TRangeAggregator mode, TEvalState calcState, TEvaluationId calcStack);

		/// <summary>
		/// True when recalculations trace the formula cells they evaluate (<see cref="SplitScopes"/>); while tracing, a
		/// circular reference stops the evaluation of the cell as when circular references are allowed.
		/// </summary>
		internal abstract bool GetOccurrences();

		/// <summary>
		/// Records the address of a formula cell that the recalculation is about to evaluate, while tracing.
		/// </summary>
		internal abstract void SplitScopes(TCellAddress cell);

		internal abstract double UpdateQuery(int row, int col, int q, int ftype, TEvalState c, TEvaluationId s, out TCellType err, out TFlxFormulaErrorValue errValue);
	}
}
