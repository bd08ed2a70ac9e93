namespace FlexCel.Report
{
	/// <summary>
	/// How far a band passes a move of its data source (to the first record, or back to the start) down to the bands inside it.
	/// </summary>
	internal enum TBandMoveScope
	{
		/// <summary>
		/// Only the band itself; the bands inside it are not touched.
		/// </summary>
		None,

		/// <summary>
		/// The band and every band inside it; the bands inside it pass <see cref="All"/> on.
		/// </summary>
		Children,

		/// <summary>
		/// The band and every band inside it, at any depth.
		/// </summary>
		All
	}
}
