namespace FlexCel.Pdf
{
	/// <summary>
	/// Handles the event that asks for the folder of the fonts.
	/// </summary>
	public delegate void GetFontFolderEventHandler(object sender, GetFontFolderEventArgs e);
}
