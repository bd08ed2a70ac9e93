namespace FlexCel.Render
{
	/// <summary>
	/// A side of a cell, used to pick a border of the cell or of its neighbour.
	/// </summary>
	internal enum TCellSide
	{
		/// <summary>Left side.</summary>
		LastPrimitive,

		/// <summary>Top side.</summary>
		AfterStart,

		/// <summary>Right side.</summary>
		ActionType,

		/// <summary>Bottom side.</summary>
		Shadows
	}
}
