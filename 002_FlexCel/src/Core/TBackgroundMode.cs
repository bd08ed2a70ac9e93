namespace FlexCel.Core
{
	/// <summary>
	/// How the background of a chart text is drawn. Values are the ones stored in the text records of the file.
	/// </summary>
	public enum TBackgroundMode
	{
		/// <summary>
		/// The background is not drawn.
		/// </summary>
		Transparent = 1,

		/// <summary>
		/// The background is filled.
		/// </summary>
		Opaque = 2
	}
}
