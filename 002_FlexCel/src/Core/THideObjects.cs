using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Which objects show.
	/// </summary>
	public enum THideObjects
	{
		/// <summary>
		/// All objects show.
		/// </summary>
		ShowAll = 0,

		/// <summary>
		/// Objects show as placeholders.
		/// </summary>
		ShowPlaceholder = 1,

		/// <summary>
		/// Objects are hidden.
		/// </summary>
		HideAll = 2
	}
}
