namespace FlexCel.Core
{
	// Members of ExcelFile for the autofit of the cell list (XlsAdapter TCellList).
	public abstract partial class ExcelFile
	{
		/// <summary>
		/// Gives a column of the active sheet the width that autofit measured for it (in 1/256 of a
		/// character); the cell list calls it once the width has been clamped to its limits.
		/// </summary>
		internal void TryGetProvider(int col, int width)
		{
			SetColWidth(col, width);
		}

		/// <summary>
		/// Autofits the rows and columns of the active sheet that MarkRowForAutofit and MarkColForAutofit marked, each
		/// with the settings of its mark where it has them and with the ones given here where not; with allRows, every
		/// row that is not sized by hand is autofitted instead of the marked rows. A report calls it as it ends a sheet.
		/// </summary>
		/// <param name="allRows">True to autofit every row that Excel sizes itself, false for the marked rows only.</param>
		/// <param name="keepAutofit">True to leave the fitted rows sized by Excel, false to mark them as sized by hand.</param>
		/// <param name="adjustment">Factor that multiplies the measured sizes (1 leaves them).</param>
		/// <param name="adjustmentFixed">Amount added to the measured sizes.</param>
		/// <param name="autofitMerged">Which row or column of a merged cell grows to fit its text.</param>
		internal abstract void AutofitMarkedRowsAndCols(bool allRows, bool keepAutofit, double adjustment, int adjustmentFixed, TAutofitMerged autofitMerged);
	}
}
