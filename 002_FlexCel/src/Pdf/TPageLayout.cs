namespace FlexCel.Pdf
{
	/// <summary>
	/// What the PDF viewer shows beside the pages when it opens the file (the /PageMode of the file).
	/// </summary>
	public enum TPageLayout
	{
		/// <summary>Only the pages.</summary>
		None,

		/// <summary>The outline (bookmarks) panel.</summary>
		Outlines,

		/// <summary>The thumbnails panel.</summary>
		Thumbs,

		/// <summary>The pages in full screen, with no menu or panel.</summary>
		FullScreen,

		/// <summary>The optional content (layers) panel.</summary>
		OptionalContent,

		/// <summary>The attachments panel.</summary>
		AttachmentPanel
	}
}
