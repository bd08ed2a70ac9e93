namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// The orientation of a chart axis (the orientation of its scaling), under the names the chart reader, writer,
	/// plot area and XlsxChart use. A missing or unknown orientation reads as minMax.
	/// </summary>
	internal enum TXlsxAxisOrientation
	{
		/// <summary>Values grow from the start of the axis ("minMax", the default).</summary>
		minMax = 0,

		/// <summary>Values grow toward the start of the axis: the axis is reversed ("maxMin").</summary>
		maxMin = 1,

		MoveAndSize = minMax,
		p94cf98e7fdba4f319d23f99908eb67b4 = minMax,
		j40a0190d4b3942c288d2e928102433c4 = maxMin,
	}
}
