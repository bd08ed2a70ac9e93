using System;

namespace FlexCel.Core
{
	/// <summary>
	/// What is copied with a range.
	/// </summary>
	public enum TRangeCopyMode
	{
		/// <summary>
		/// Only inserts the cells; nothing is copied.
		/// </summary>
		None = 0,

		/// <summary>
		/// Values, formats and objects that move and size with cells.
		/// </summary>
		All = 1,

		/// <summary>
		/// Everything, also objects that do not move with cells.
		/// </summary>
		AllIncludingDontMoveAndSizeObjects = 2,

		/// <summary>
		/// Only the formats.
		/// </summary>
		Formats = 3,

		/// <summary>
		/// Only formulas, and the objects.
		/// </summary>
		OnlyFormulas = 4,

		/// <summary>
		/// Only formulas, without objects.
		/// </summary>
		OnlyFormulasAndNoObjects = 5
	}
}
