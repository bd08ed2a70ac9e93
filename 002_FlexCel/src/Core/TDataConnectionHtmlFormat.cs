namespace FlexCel.Core
{
	/// <summary>
	/// Formatting kept when importing a web query.
	/// </summary>
	public enum TDataConnectionHtmlFormat
	{
		/// <summary>
		/// No formatting. This is the default.
		/// </summary>
		None = 0,

		/// <summary>
		/// Rich text formatting only.
		/// </summary>
		RTF = 1,

		/// <summary>
		/// All HTML formatting.
		/// </summary>
		All = 2
	}
}
