namespace FlexCel.Core
{
	/// <summary>
	/// Version of the HTML standard that an export writes.
	/// </summary>
	public enum THtmlVersion
	{
		/// <summary>
		/// HTML 3.2: no CSS, the look of cells is given with inline attributes.
		/// </summary>
		Html_32,

		/// <summary>
		/// HTML 4.01 Strict, with CSS classes.
		/// </summary>
		Html_401,

		/// <summary>
		/// XHTML 1.0 Strict. Tags with no content are closed with " /&gt;".
		/// </summary>
		XHTML_10,

		/// <summary>
		/// HTML 5.
		/// </summary>
		Html_5
	}
}
