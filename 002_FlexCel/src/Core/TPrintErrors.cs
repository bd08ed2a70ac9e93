using System;

namespace FlexCel.Core
{
	/// <summary>
	/// How cells with errors print.
	/// </summary>
	public enum TPrintErrors
	{
		/// <summary>
		/// As they show.
		/// </summary>
		AsDisplayed = 0,

		/// <summary>
		/// As empty cells.
		/// </summary>
		AsBlanks = 1,

		/// <summary>
		/// As "--".
		/// </summary>
		AsDashes = 2,

		/// <summary>
		/// As #N/A.
		/// </summary>
		AsNA = 3
	}
}
