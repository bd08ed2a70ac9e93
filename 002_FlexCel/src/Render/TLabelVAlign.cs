namespace FlexCel.Render
{
	/// <summary>
	/// How a chart label is placed vertically against its anchor point (see TDataLabelRenderer.MeasureAndAlign):
	/// centered on it, ending at it (above), or by the label's own vertical factor for the other values.
	/// </summary>
	internal enum TLabelVAlign
	{
		/// <summary>Not set: the label's vertical factor places it.</summary>
		CheckpointByte,

		/// <summary>The label is centered on the anchor.</summary>
		FixedTo,

		/// <summary>The label ends at the anchor: it sits above it.</summary>
		HelpMessage,

		/// <summary>The label starts at the anchor: it sits below it.</summary>
		Optype,

		/// <summary>The label starts at the anchor, inside the top of a column.</summary>
		HtmlHeadTable
	}
}
