namespace FlexCel.Pdf
{
	/// <summary>
	/// The kind of annotation that a comment is written as. Its name is the PDF subtype of the annotation.
	/// </summary>
	public enum TPdfCommentType
	{
		/// <summary>A note icon that opens a popup.</summary>
		Text,

		/// <summary>A rectangle.</summary>
		Square,

		/// <summary>An ellipse.</summary>
		Circle,

		/// <summary>A line.</summary>
		Line,

		/// <summary>A highlight over text.</summary>
		Highlight
	}
}
