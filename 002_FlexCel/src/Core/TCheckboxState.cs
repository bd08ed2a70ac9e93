using System;

namespace FlexCel.Core
{
	/// <summary>
	/// State of a checkbox.
	/// </summary>
	public enum TCheckboxState
	{
		/// <summary>
		/// Not checked.
		/// </summary>
		Unchecked = 0,

		/// <summary>
		/// Checked.
		/// </summary>
		Checked = 1,

		/// <summary>
		/// Mixed.
		/// </summary>
		Indeterminate = 2
	}
}
