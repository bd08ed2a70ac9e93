namespace FlexCel.Pdf
{
	/// <summary>
	/// Whether a PDF file is tagged for accessibility: its content marked and described by a structure tree.
	/// </summary>
	public enum TTagMode
	{
		/// <summary>The file is not tagged.</summary>
		None,

		/// <summary>The content is marked and the structure tree describes it.</summary>
		Full
	}
}
