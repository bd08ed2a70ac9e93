namespace FlexCel.Core
{
	/// <summary>
	/// Something that decides the font family written for each font of an HTML export.
	/// </summary>
	public interface IHtmlFontEvent
	{
		/// <summary>
		/// Called once for each font that the export writes. Change <see cref="HtmlFontEventArgs.FontFamily"/> to write another family.
		/// </summary>
		/// <param name="e">The font and the family that will be written.</param>
		void DoHtmlFont(HtmlFontEventArgs e);
	}
}
