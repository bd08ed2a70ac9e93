using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Where a line is drawn from the outline of a shape.
	/// </summary>
	public enum TPenAlignment
	{
		/// <summary>
		/// Centered on the outline.
		/// </summary>
		Center = 0,

		/// <summary>
		/// Inside the outline.
		/// </summary>
		Inset = 1,

		/// <summary>
		/// Same as Inset.
		/// </summary>
		Inside = Inset
	}
}
