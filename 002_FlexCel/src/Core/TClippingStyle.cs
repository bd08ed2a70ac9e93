namespace FlexCel.Core
{
	/// <summary>
	/// How a filled shape is used: painted, or added to or removed from the clipping region.
	/// </summary>
	public enum TClippingStyle
	{
		/// <summary>
		/// The shape is painted; the clipping region does not change.
		/// </summary>
		None,

		/// <summary>
		/// Nothing is painted; later drawing is clipped to the inside of the shape.
		/// </summary>
		Include,

		/// <summary>
		/// Nothing is painted; the inside of the shape is removed from the clipping region.
		/// </summary>
		Exclude
	}
}
