namespace FlexCel.Core
{
	/// <summary>
	/// How the series of a chart are stacked.
	/// </summary>
	public enum TStackedMode
	{
		/// <summary>
		/// Series are not stacked.
		/// </summary>
		None = 0,

		/// <summary>
		/// Series are stacked one over the other.
		/// </summary>
		Stacked = 1,

		/// <summary>
		/// Series are stacked and scaled to 100%.
		/// </summary>
		Stacked100 = 2,

		/// <summary>
		/// Series are not stacked (the "standard" grouping of xlsx files).
		/// </summary>
		Standard = None,

		/// <summary>
		/// Series are not stacked, but drawn side by side (the "clustered" grouping of xlsx files).
		/// </summary>
		Clustered = None
	}
}
