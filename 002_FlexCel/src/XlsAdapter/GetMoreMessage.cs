/*
 * Holds a TCustomTableStyleList and a TDxfList, both created with the instance and never
 * reassigned.
 */
namespace FlexCel.XlsAdapter
{
	#region GetMoreMessage
	internal class GetMoreMessage
	{
		internal readonly TCustomTableStyleList CaptionAtoms = new TCustomTableStyleList();
		internal readonly TDxfList ColorNeedsTranslator = new TDxfList();
	}
	#endregion
}
