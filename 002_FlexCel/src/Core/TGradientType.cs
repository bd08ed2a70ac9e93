using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Kind of gradient of a cell fill.
	/// </summary>
	public enum TGradientType
	{
		/// <summary>
		/// Colors change along a line with an angle.
		/// </summary>
		Linear = 0,

		/// <summary>
		/// Colors change from a rectangle to the sides of the cell.
		/// </summary>
		Rectangular = 1
	}
}
