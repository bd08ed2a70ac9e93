namespace FlexCel.Pdf
{
	/// <summary>
	/// Decides the structure tags of a tagged PDF file. The writer calls it at each page, at the end of the document
	/// and when it writes the role map.
	/// </summary>
	public interface IPdfTagActions
	{
		/// <summary>
		/// Writes the structure tags of a page.
		/// </summary>
		/// <param name="page">Number of the page.</param>
		/// <param name="tagger">Writer of the tags of the page.</param>
		void TagsInPage(int page, IPdfPageTagger tagger);

		/// <summary>
		/// Writes the structure tags that are left when the document ends.
		/// </summary>
		void TagsTeardown(IPdfTeardownTagger tagger);

		/// <summary>
		/// Writes the role map of the custom structure types.
		/// </summary>
		void DefineRoles(IPdfRoleTag roles);
	}
}
