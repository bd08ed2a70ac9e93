using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Formatting kept from the HTML of a web query.
	/// </summary>
	public enum TDataConnectionHtmlFormat
	{
		/// <summary>
		/// No formatting.
		/// </summary>
		None = 0,

		/// <summary>
		/// Rich text formatting only.
		/// </summary>
		RTF = 1,

		/// <summary>
		/// All formatting.
		/// </summary>
		All = 2
	}
}
