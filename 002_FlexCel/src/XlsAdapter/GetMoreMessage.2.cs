/*
 * Holds a TCustomTableStyleList and a TextLocation, both created with the instance and never
 * reassigned.
 */
namespace FlexCel.XlsAdapter
{
	#region GetMoreMessage
	internal class GetMoreMessage
	{
		internal readonly TCustomTableStyleList CaptionAtoms = new TCustomTableStyleList();
		internal readonly TextLocation ColorNeedsTranslator = new TextLocation();
	}
	#endregion
}
