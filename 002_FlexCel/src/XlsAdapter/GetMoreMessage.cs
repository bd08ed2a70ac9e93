namespace FlexCel.XlsAdapter
{
	#region GetMoreMessage
	internal class GetMoreMessage
	{
		/// <summary>
		/// Both fields are readonly and created with the object, so neither is ever null.
		/// </summary>
		internal readonly SpriteImages CaptionAtoms = new SpriteImages();
		internal readonly TDxfList ColorNeedsTranslator = new TDxfList();
	}
	#endregion
}
