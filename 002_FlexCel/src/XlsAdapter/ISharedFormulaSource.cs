using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The cells of a sheet as a formula sees them when it needs the array or table formula that
	/// a cell points to. TCellList (the sheet's cell list) implements it; TFormulaRecord and
	/// TFormulaToText call it when they evaluate or print a formula that refers to one of those.
	/// ClassCleanup and CreateHmac throw when the cell or its data is missing; GetCompiler and
	/// ResetNotebook return false instead.
	/// </summary>
	internal interface ISharedFormulaSource
	{
		/// <summary>The tokens of the array formula held at (row, col).</summary>
		TParsedTokenList ClassCleanup(int row, int col);

		/// <summary>The table (what-if) record held at (row, col).</summary>
		TDataTableRecord CreateHmac(int row, int col);

		/// <summary>Finds the array formula record held at (row, col).</summary>
		bool GetCompiler(int row, int col, out TArrayRecord shrFmla);

		/// <summary>Finds the table (what-if) record held at (row, col).</summary>
		bool ResetNotebook(int row, int col, out TDataTableRecord shrFmla);

		/// <summary>
		/// The workbook data the cells belong to (its fonts, names and sheets), which a string cell
		/// reads its fonts from.
		/// </summary>
		TWorkbookGlobals Globals { get; }

		/// <summary>
		/// The workbook data the cells belong to, as the formula printer reads the names and sheets of
		/// a formula from it: the same as <see cref="Globals"/>.
		/// </summary>
		TWorkbookGlobals FormatStreamContent { get; }
	}
}
