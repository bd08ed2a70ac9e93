using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The source of a shared formula of an xlsx sheet (the cell whose "f" element has t="shared" and the formula text),
	/// kept by its "si" index while the rows are read (TypeParser), so the later cells of the group are built from it.
	/// </summary>
	internal sealed class UserBlendOp
	{
		/// <summary>
		/// Row of the source cell, 0-based as the reader counts it.
		/// </summary>
		internal readonly int Row;

		/// <summary>
		/// Column of the source cell, 0-based as the reader counts it.
		/// </summary>
		internal readonly int Col;

		/// <summary>
		/// The formula tokens of the source cell.
		/// </summary>
		internal readonly TParsedTokenList ne9ef31ce95554ff5bd0d0ddc428c2791;

		internal UserBlendOp(int row, int col, TParsedTokenList formula)
		{
			Row = row;
			Col = col;
			ne9ef31ce95554ff5bd0d0ddc428c2791 = formula;
		}
	}
}
