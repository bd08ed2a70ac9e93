namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The part of a 3D chart whose formatting <see cref="TChartRecords.IntRangeTest"/> gathers from the
	/// axes of an xls chart. The walls are formatted by the records of the category and series axes,
	/// so the records below a value axis are left out for them; the floor takes those too.
	/// </summary>
	internal enum TChart3DPart
	{
		/// <summary>The floor of the chart.</summary>
		Floor,

		/// <summary>The walls of the chart, side and back together.</summary>
		DeleteRequest,

		/// <summary>The side wall of the chart.</summary>
		HeartbeatInfo,

		/// <summary>The back wall of the chart.</summary>
		XWPFNamespace
	}
}
