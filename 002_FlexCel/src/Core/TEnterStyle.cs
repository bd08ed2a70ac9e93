namespace FlexCel.Core
{
	/// <summary>
	/// What a line break in a text becomes when the text is encoded as HTML.
	/// </summary>
	public enum TEnterStyle
	{
		/// <summary>
		/// Each line break becomes a &lt;br&gt; tag.
		/// </summary>
		Br,

		/// <summary>
		/// Line breaks are kept as a character 10.
		/// </summary>
		Char10,

		/// <summary>
		/// Line breaks are dropped.
		/// </summary>
		Ignore,

		/// <summary>
		/// Line breaks are dropped, and spaces are kept as they are: those that HTML would fold into one (at the start
		/// of the text, or after another space) are written as non-breaking spaces. For text that does not wrap.
		/// </summary>
		IgnoreBreaksButKeepSpaces,

		/// <summary>
		/// Each line break becomes the entity "&amp;#10;", as the XML files of Excel 2003 store them.
		/// </summary>
		Legacy2003Xml
	}
}
