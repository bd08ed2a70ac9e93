namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The direction of the bars of a bar chart group (barDir), under the names the chart reader, writer and
	/// XlsxChart use. A missing or unknown direction reads as col. FlexCel.Core's EchoModel is another class.
	/// </summary>
	internal enum TXlsxBarDirection
	{
		/// <summary>Vertical bars, columns ("col", the default).</summary>
		f3a1ad39008f1437da5510c6ee1e6ae27 = 0,

		/// <summary>Horizontal bars ("bar").</summary>
		m040df886a92d425483bf323ef8135bec = 1,

		SupremumUnknown = f3a1ad39008f1437da5510c6ee1e6ae27,
		removeHeaders = m040df886a92d425483bf323ef8135bec,
	}
}
