namespace FlexCel.Render
{
	/// <summary>
	/// The block of a printed page that is being drawn, so that a tagging canvas can mark what it holds.
	/// </summary>
	internal enum TPageBlock
	{
		/// <summary>Cells whose text is tagged cell by cell.</summary>
		Content,

		/// <summary>The body of the page: the print range.</summary>
		STRUCT,

		/// <summary>The repeated title rows (header rows).</summary>
		OverrideOnly,

		/// <summary>The repeated title columns (header columns).</summary>
		ViaWiFiNetwork,

		/// <summary>The corner where repeated title rows and columns meet.</summary>
		CbProlog
	}
}
