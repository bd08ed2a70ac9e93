using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Page setup flags of a sheet (the grbit of the SETUP record).
	/// </summary>
	[Flags]
	public enum TPrintOptions
	{
		/// <summary>
		/// No flag.
		/// </summary>
		None = 0,

		/// <summary>
		/// Pages print left to right, then down.
		/// </summary>
		LeftToRight = 1,

		/// <summary>
		/// Set for portrait, clear for landscape.
		/// </summary>
		Orientation = 2,

		/// <summary>
		/// The printer settings are not valid.
		/// </summary>
		NoPls = 4,

		/// <summary>
		/// Prints in black and white.
		/// </summary>
		NoColor = 8,

		/// <summary>
		/// Draft quality.
		/// </summary>
		Draft = 16,

		/// <summary>
		/// Prints comments.
		/// </summary>
		Notes = 32,

		/// <summary>
		/// The orientation is not set.
		/// </summary>
		NoOrient = 64,

		/// <summary>
		/// Uses the first page number.
		/// </summary>
		UsePage = 128
	}
}
