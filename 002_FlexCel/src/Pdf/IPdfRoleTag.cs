namespace FlexCel.Pdf
{
	/// <summary>
	/// Writes the role map of a tagged PDF file, which maps custom structure types to standard ones.
	/// </summary>
	public interface IPdfRoleTag
	{
		/// <summary>
		/// Maps the custom structure type <paramref name="originalName"/> to the standard type <paramref name="standardName"/>.
		/// </summary>
		void AddRole(string originalName, string standardName);
	}
}
