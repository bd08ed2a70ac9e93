/*
 * Stores the given buffer and chain after the base constructor passes null for both.
 */
namespace FlexCel.XlsAdapter
{
	internal class FeedElement:LazyInit
	{
		internal FeedElement(int TypeIdentifier, byte[] buff1, TFormulaChain SafeData) : base(TypeIdentifier)
		{
			TextConvert = buff1;
			IsInString = SafeData;
		}
	}
}
