namespace FlexCel.Core
{
	/// <summary>
	/// Where a line is drawn relative to the outline of a shape.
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
		/// The same as Inset.
		/// </summary>
		Inside = Inset
	}
}
