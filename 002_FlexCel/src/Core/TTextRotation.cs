using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Direction of the text of a shape.
	/// </summary>
	public enum TTextRotation
	{
		/// <summary>
		/// Horizontal.
		/// </summary>
		Normal = 0,

		/// <summary>
		/// Turned 90 degrees clockwise.
		/// </summary>
		Rotated90Degrees = 1,

		/// <summary>
		/// Turned 90 degrees counterclockwise.
		/// </summary>
		RotatedMinus90Degrees = 2,

		/// <summary>
		/// Letters stacked one under the other.
		/// </summary>
		Vertical = 3
	}
}
