namespace FlexCel.Core
{
	/// <summary>
	/// Platform whose text format a text import reads.
	/// </summary>
	public enum TDataConnectionFileType
	{
		/// <summary>
		/// Windows (ANSI) text. This is the default.
		/// </summary>
		Windows = 0,

		/// <summary>
		/// Macintosh text.
		/// </summary>
		Mac = 1,

		/// <summary>
		/// DOS (OEM) text.
		/// </summary>
		Dos = 2,

		/// <summary>
		/// Linux text.
		/// </summary>
		Linux = 3,

		/// <summary>
		/// Another platform.
		/// </summary>
		Other = 4
	}
}
