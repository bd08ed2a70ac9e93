namespace FlexCel.Pdf
{
	/// <summary>
	/// The kind of PDF file that is written: a standard PDF or one of the PDF/A archival parts.
	/// </summary>
	public enum TPdfType
	{
		/// <summary>A standard PDF file.</summary>
		Standard,

		/// <summary>A PDF/A-1 file.</summary>
		PDFA1,

		/// <summary>A PDF/A-2 file.</summary>
		PDFA2,

		/// <summary>A PDF/A-3 file. It can have attached files.</summary>
		PDFA3
	}
}
