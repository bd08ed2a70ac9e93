namespace FlexCel.Pdf
{
	/// <summary>
	/// Writes the structure tags that are left when the document ends, such as the root of the structure tree.
	/// </summary>
	public interface IPdfTeardownTagger : IPdfTagger
	{
	}
}
