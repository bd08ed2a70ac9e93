namespace FlexCel.XlsAdapter
{
	#region GetMoreMessage
	internal class GetMoreMessage
	{
		/// <summary>
		/// Both fields are readonly and created with the object, so neither is ever null.
		/// </summary>
		internal readonly SpriteImages CaptionAtoms = new SpriteImages();
		internal readonly TextLocation ColorNeedsTranslator = new TextLocation();
	}
	#endregion
}
