namespace FlexCel.Core
{
	// Members of ExcelFile that the autofit of the cell list (XlsAdapter DtoType) calls.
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
	}
}
