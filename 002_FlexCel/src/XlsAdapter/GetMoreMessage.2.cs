namespace FlexCel.XlsAdapter
{
	#region GetMoreMessage
	internal class GetMoreMessage
	{
		internal readonly SpriteImages CaptionAtoms = new SpriteImages();
		internal readonly TextLocation ColorNeedsTranslator = new TextLocation();
	}
	#endregion
}
