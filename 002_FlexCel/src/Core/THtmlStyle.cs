namespace FlexCel.Core
{
	/// <summary>
	/// How the formats of text are written when converting it to HTML.
	/// </summary>
	public enum THtmlStyle
	{
		/// <summary>
		/// With the tags of HTML 3.2 (font, b, i...), for output that can't use styles.
		/// </summary>
		Simple,

		/// <summary>
		/// With CSS style attributes.
		/// </summary>
		Css
	}
}
