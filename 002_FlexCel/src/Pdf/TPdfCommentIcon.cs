namespace FlexCel.Pdf
{
	/// <summary>
	/// The icon of a text comment. Its name is the PDF name of the icon.
	/// </summary>
	public enum TPdfCommentIcon
	{
		/// <summary>A speech bubble.</summary>
		Comment,

		/// <summary>A key.</summary>
		Key,

		/// <summary>A note.</summary>
		Note,

		/// <summary>A question mark.</summary>
		Help,

		/// <summary>A new paragraph mark.</summary>
		NewParagraph,

		/// <summary>A paragraph mark.</summary>
		Paragraph,

		/// <summary>An insertion caret.</summary>
		Insert
	}
}
