using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Which cell of a merged range grows when autofitting it.
	/// </summary>
	public enum TAutofitMerged
	{
		/// <summary>
		/// Merged cells are not autofitted.
		/// </summary>
		None = 0,

		/// <summary>
		/// All the rows or columns grow the same.
		/// </summary>
		Balanced = 1,

		/// <summary>
		/// The first cell.
		/// </summary>
		OnFirstCell = 2,

		/// <summary>
		/// The second cell.
		/// </summary>
		OnSecondCell = 3,

		/// <summary>
		/// The third cell.
		/// </summary>
		OnThirdCell = 4,

		/// <summary>
		/// The fourth cell.
		/// </summary>
		OnFourthCell = 5,

		/// <summary>
		/// The fifth cell.
		/// </summary>
		OnFifthCell = 6,

		/// <summary>
		/// The last cell.
		/// </summary>
		OnLastCell = 7,

		/// <summary>
		/// The cell before the last.
		/// </summary>
		OnLastCellMinusOne = 8,

		/// <summary>
		/// The second cell before the last.
		/// </summary>
		OnLastCellMinusTwo = 9,

		/// <summary>
		/// The third cell before the last.
		/// </summary>
		OnLastCellMinusThree = 10,

		/// <summary>
		/// The fourth cell before the last.
		/// </summary>
		OnLastCellMinusFour = 11
	}
}
