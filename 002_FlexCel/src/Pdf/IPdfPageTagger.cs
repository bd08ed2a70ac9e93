namespace FlexCel.Pdf
{
	/// <summary>
	/// Writes the structure tags of one page: the structure elements and the marked content of the page.
	/// </summary>
	public interface IPdfPageTagger : IPdfTagger
	{
		/// <summary>
		/// Writes a structure element whose content is the marked content <paramref name="mcId"/> of the page.
		/// </summary>
		/// <param name="objectId">Id of the element, reserved with <see cref="IPdfTagger.GetObjectIds"/>.</param>
		/// <param name="parentId">Id of the parent element.</param>
		/// <param name="mcId">Marked content id (MCID) of the content in the page.</param>
		/// <param name="typeName">Structure type of the element, without the slash.</param>
		/// <param name="altName">Alternate description of the element, or null.</param>
		void AddContentTag(int objectId, int parentId, int mcId, string typeName, string altName);
	}
}
