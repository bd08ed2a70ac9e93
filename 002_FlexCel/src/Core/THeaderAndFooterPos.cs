using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Section of a header or footer.
	/// </summary>
	public enum THeaderAndFooterPos
	{
		/// <summary>
		/// Left of the header.
		/// </summary>
		HeaderLeft = 0,

		/// <summary>
		/// Center of the header.
		/// </summary>
		HeaderCenter = 1,

		/// <summary>
		/// Right of the header.
		/// </summary>
		HeaderRight = 2,

		/// <summary>
		/// Left of the footer.
		/// </summary>
		FooterLeft = 3,

		/// <summary>
		/// Center of the footer.
		/// </summary>
		FooterCenter = 4,

		/// <summary>
		/// Right of the footer.
		/// </summary>
		FooterRight = 5
	}
}
