namespace FlexCel.Core
{
	/// <summary>
	/// Shape of the path along which a path gradient goes.
	/// </summary>
	public enum TPathShadeType
	{
		/// <summary>
		/// The gradient follows the outline of the shape.
		/// </summary>
		Shape = 0,

		/// <summary>
		/// The gradient goes in circles.
		/// </summary>
		Circle = 1,

		/// <summary>
		/// The gradient goes in rectangles.
		/// </summary>
		Rect = 2
	}
}
