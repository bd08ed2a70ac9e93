namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The shape of the bars of a 3-D bar series or group (shape), under the names the chart reader and writer use.
	/// Box is the format's default, which the writer leaves out for a series; a missing or unknown shape reads as box.
	/// </summary>
	internal enum TXlsxBarShape
	{
		/// <summary>A box ("box", the default).</summary>
		gd46c6ab9b69049029cb273efdf633906 = 0,
		/// <summary>"cone".</summary>
		p243c0180d91a4184a6340ca70ef249c8,
		/// <summary>"coneToMax".</summary>
		q7b0b4f55f6fb4d519c7d655629b23adc,
		/// <summary>"cylinder".</summary>
		te1c6ddf1842648e3bf2be19fae12615b,
		/// <summary>"pyramid".</summary>
		qfab93dbe548d44d9b628e25f476a88e1,
		/// <summary>"pyramidToMax".</summary>
		w72454c0fb795472482303fd2855f98e6,

		DotNetCreateLock = gd46c6ab9b69049029cb273efdf633906,
	}
}
