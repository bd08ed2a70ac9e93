namespace FlexCel.Core
{
	/// <summary>
	/// Sizes of the rows and columns of a sheet, used to place objects anchored to cells.
	/// </summary>
	public interface IRowColSize
	{
		/// <summary>Width of columns with no width of their own, in 1/256 of a character.</summary>
		int DefaultColWidth { get; set; }

		/// <summary>Height of rows with no height of their own, in twips.</summary>
		int DefaultRowHeight { get; set; }

		/// <summary>Height that empty rows show with, in twips.</summary>
		int DefaultRowHeightVisual(bool wrap);

		/// <summary>True if a row has no cells.</summary>
		bool IsEmptyRow(int row);

		/// <summary>Height of a row in twips; hidden rows are 0 when hiddenIsZero.</summary>
		int GetRowHeight(int row, bool hiddenIsZero);

		/// <summary>Width of a column in 1/256 of a character; hidden columns are 0 when hiddenIsZero.</summary>
		int GetColWidth(int col, bool hiddenIsZero);

		/// <summary>True when formulas show instead of their values (columns are wider then).</summary>
		bool ShowFormulaText { get; set; }

		/// <summary>The default font, which sets the width of a character.</summary>
		TFlxFont GetDefaultFont { get; }

		/// <summary>Factor applied to column widths.</summary>
		double WidthCorrection { get; set; }

		/// <summary>Factor applied to row heights.</summary>
		double HeightCorrection { get; set; }

		/// <summary>Scaling of the screen in percent (100 is a 96 dpi screen).</summary>
		int ScreenScaling { get; set; }

		/// <summary>Cached width of the default font.</summary>
		TCachedFontWidth GetCachedFont0();

		/// <summary>Sets the cached width of the default font.</summary>
		void SetCachedFont0(TCachedFontWidth value);
	}
}
