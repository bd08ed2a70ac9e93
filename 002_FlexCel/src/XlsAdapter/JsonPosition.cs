/*
 * LeafBitfield subclass that adds nothing; its constructor only calls the base.
 */
namespace FlexCel.XlsAdapter
{
	#region JsonFormatter
	internal class JsonPosition : LeafBitfield
	{
		public JsonPosition()
			: base()
		{
		}
	}
	#endregion
}
