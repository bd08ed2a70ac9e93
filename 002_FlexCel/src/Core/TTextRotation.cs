namespace FlexCel.Core
{
	/// <summary>
	/// Orientation of the text of an object. The numbers are those the binary file format stores for it.
	/// </summary>
	public enum TTextRotation
	{
		/// <summary>
		/// Horizontal text.
		/// </summary>
		Normal = 0,

		/// <summary>
		/// Letters stacked one over the other, reading from top to bottom.
		/// </summary>
		Vertical = 1,

		/// <summary>
		/// Text turned 90 degrees counterclockwise.
		/// </summary>
		Rotated90Degrees = 2,

		/// <summary>
		/// Text turned 90 degrees clockwise.
		/// </summary>
		RotatedMinus90Degrees = 3
	}
}
