using System;

namespace FlexCel.Core
{
	/// <summary>
	/// What happens to formulas when a range is sorted.
	/// </summary>
	public enum TSortFormulaMode
	{
		/// <summary>
		/// Formulas keep their references, as Excel does.
		/// </summary>
		KeepFormulas = 0,

		/// <summary>
		/// References move with the rows or columns sorted.
		/// </summary>
		MoveFormulas = 1
	}
}
