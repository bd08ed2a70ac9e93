namespace FlexCel.Render
{
	/// <summary>
	/// Byte offsets, in the stream of an HTML export, of the start and the end of the fragment that holds the cells (the part between the StartFragment and EndFragment comments).
	/// </summary>
	internal class THtmlFragmentPositions
	{
		/// <summary>
		/// Offset where the fragment starts.
		/// </summary>
		internal long DomainLength;

		/// <summary>
		/// Offset where the fragment ends.
		/// </summary>
		internal long LogsCmd;
	}
}
