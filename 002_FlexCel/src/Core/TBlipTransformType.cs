namespace FlexCel.Core
{
	/// <summary>
	/// Kind of a change applied to the picture of a drawing.
	/// </summary>
	public enum TBlipTransformType
	{
		/// <summary>
		/// A change that is kept but not applied.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// The opacity of the picture is multiplied by a fixed amount.
		/// </summary>
		AlphaModFix = 1,

		/// <summary>
		/// One color of the picture is replaced by another.
		/// </summary>
		ColorChange = 2
	}
}
