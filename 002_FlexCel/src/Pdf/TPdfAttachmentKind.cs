namespace FlexCel.Pdf
{
	/// <summary>
	/// How an attached file relates to the PDF file (its /AFRelationship).
	/// </summary>
	public enum TPdfAttachmentKind
	{
		/// <summary>The relation is not known.</summary>
		Unspecified,

		/// <summary>The attachment is the source of the PDF file.</summary>
		Source,

		/// <summary>The attachment holds the data that the PDF file shows.</summary>
		Data,

		/// <summary>The attachment is another representation of the PDF file.</summary>
		Alternative,

		/// <summary>The attachment adds to the PDF file.</summary>
		Supplement
	}
}
