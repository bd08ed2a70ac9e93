using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Target of a hyperlink.
	/// </summary>
	public enum THyperLinkType
	{
		/// <summary>
		/// A web or mail address.
		/// </summary>
		URL = 0,

		/// <summary>
		/// A file.
		/// </summary>
		LocalFile = 1,

		/// <summary>
		/// A network path.
		/// </summary>
		UNC = 2,

		/// <summary>
		/// A place in this workbook.
		/// </summary>
		CurrentWorkbook = 3,

		/// <summary>
		/// Same as URL.
		/// </summary>
		Url = URL
	}
}
