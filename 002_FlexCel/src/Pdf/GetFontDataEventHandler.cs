namespace FlexCel.Pdf
{
	/// <summary>
	/// Handles the event that asks for the data of a font.
	/// </summary>
	public delegate void GetFontDataEventHandler(object sender, GetFontDataEventArgs e);
}
