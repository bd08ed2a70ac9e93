using System;

namespace FlexCel.Core
{
	/// <summary>
	/// A pane of a split or frozen window.
	/// </summary>
	public enum TPanePosition
	{
		/// <summary>
		/// Lower right pane.
		/// </summary>
		LowerRight = 0,

		/// <summary>
		/// Upper right pane.
		/// </summary>
		UpperRight = 1,

		/// <summary>
		/// Lower left pane.
		/// </summary>
		LowerLeft = 2,

		/// <summary>
		/// Upper left pane.
		/// </summary>
		UpperLeft = 3,

		/// <summary>
		/// All the panes.
		/// </summary>
		All = 4
	}
}
