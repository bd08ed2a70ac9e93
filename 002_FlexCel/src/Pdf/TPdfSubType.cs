namespace FlexCel.Pdf
{
	/// <summary>
	/// The conformance level of a PDF/A file, written in its metadata.
	/// </summary>
	internal enum TPdfSubType
	{
		/// <summary>No conformance level.</summary>
		None,

		/// <summary>Level u of PDF/A-2 or PDF/A-3: the text maps to unicode.</summary>
		PDFA2_or_A3u,

		/// <summary>A PDF/A-4 file, which has no level.</summary>
		PDFA4Only
	}
}
