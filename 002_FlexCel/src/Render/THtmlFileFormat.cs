namespace FlexCel.Render
{
	/// <summary>
	/// Kind of file that an HTML export writes.
	/// </summary>
	public enum THtmlFileFormat
	{
		/// <summary>
		/// A plain HTML file. Images and the CSS file, when there are any, are written to separate files.
		/// </summary>
		Html,

		/// <summary>
		/// A MIME HTML (MHTML) archive: the HTML and its images in one file, as web archives and e-mail messages carry them.
		/// </summary>
		MHtml
	}
}
