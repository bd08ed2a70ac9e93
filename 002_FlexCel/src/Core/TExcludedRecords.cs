using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Parts of a file left out when saving it for hashing.
	/// </summary>
	[Flags]
	public enum TExcludedRecords
	{
		/// <summary>
		/// Nothing is left out.
		/// </summary>
		None = 0,

		/// <summary>
		/// The selected cells.
		/// </summary>
		CellSelection = 1,

		/// <summary>
		/// Which sheets are selected.
		/// </summary>
		SheetSelected = 2,

		/// <summary>
		/// The name of the user who saved the file.
		/// </summary>
		WriteAccess = 4,

		/// <summary>
		/// The version of the application.
		/// </summary>
		Version = 8,

		/// <summary>
		/// All of the above.
		/// </summary>
		All = 15
	}
}
