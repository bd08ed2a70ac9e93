using System;

namespace FlexCel.Core
{
	/// <summary>
	/// How comments print.
	/// </summary>
	public enum TPrintComments
	{
		/// <summary>
		/// Comments do not print.
		/// </summary>
		None = 0,

		/// <summary>
		/// Comments print at the end of the sheet.
		/// </summary>
		AtEnd = 1,

		/// <summary>
		/// Comments print as they show on the sheet.
		/// </summary>
		AsDisplayed = 2
	}
}
