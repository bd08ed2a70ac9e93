namespace FlexCel.Core
{
	/// <summary>
	/// How the tiles of a tiled picture fill are flipped.
	/// </summary>
	public enum TFlipMode
	{
		/// <summary>
		/// The tiles are not flipped.
		/// </summary>
		None = 0,

		/// <summary>
		/// Every other tile is flipped horizontally.
		/// </summary>
		X = 1,

		/// <summary>
		/// Every other tile is flipped vertically.
		/// </summary>
		Y = 2,

		/// <summary>
		/// Every other tile is flipped horizontally and vertically.
		/// </summary>
		XY = 3
	}
}
