namespace FlexCel.Pdf
{
	/// <summary>
	/// Handles the event that decides whether a font is embedded.
	/// </summary>
	public delegate void FontEmbedEventHandler(object sender, FontEmbedEventArgs e);
}
