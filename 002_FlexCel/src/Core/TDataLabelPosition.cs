namespace FlexCel.Core
{
	/// <summary>
	/// Where a data label is placed relative to its data point. Values are the ones stored in the label records of the file.
	/// </summary>
	public enum TDataLabelPosition
	{
		/// <summary>
		/// Excel decides the position.
		/// </summary>
		Automatic = 0,

		/// <summary>
		/// Outside the end of the point (pies: outside the slice).
		/// </summary>
		Outside = 1,

		/// <summary>
		/// Inside the end of the point.
		/// </summary>
		Inside = 2,

		/// <summary>
		/// Centered on the point.
		/// </summary>
		Center = 3,

		/// <summary>
		/// Inside the base of the point, next to the axis.
		/// </summary>
		Axis = 4,

		/// <summary>
		/// Above the point.
		/// </summary>
		Above = 5,

		/// <summary>
		/// Below the point.
		/// </summary>
		Below = 6,

		/// <summary>
		/// At the left of the point.
		/// </summary>
		Left = 7,

		/// <summary>
		/// At the right of the point.
		/// </summary>
		Right = 8,

		/// <summary>
		/// Best fit position for pie charts.
		/// </summary>
		AutoPie = 9,

		/// <summary>
		/// A custom position moved by the user.
		/// </summary>
		Any = 10
	}
}
