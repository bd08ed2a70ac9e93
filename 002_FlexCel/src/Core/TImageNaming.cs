namespace FlexCel.Core
{
	/// <summary>
	/// How an export names the image files it saves.
	/// </summary>
	public enum TImageNaming
	{
		/// <summary>
		/// After the exported file, the sheet and the position of the image, so that exporting again gives the same names.
		/// </summary>
		Default,

		/// <summary>
		/// With a new GUID for each image, so that names never repeat.
		/// </summary>
		Guid
	}
}
