namespace FlexCel.Render
{
	/// <summary>
	/// How a chart label is placed horizontally against its anchor point (see TDataLabelRenderer.MeasureAndAlign):
	/// centered on it, ending at it, or by the label's own horizontal factor for the other values.
	/// </summary>
	internal enum TLabelHAlign
	{
		/// <summary>Not set: the label's horizontal factor places it.</summary>
		ThreadRandom,

		/// <summary>The label starts at the anchor and extends to its right.</summary>
		RelockedData,

		/// <summary>The label is centered on the anchor.</summary>
		PrevInAEL,

		/// <summary>The label ends at the anchor and extends to its left.</summary>
		AMOUNT,

		/// <summary>The label starts at the anchor, on the far side of a bar end.</summary>
		Next
	}
}
