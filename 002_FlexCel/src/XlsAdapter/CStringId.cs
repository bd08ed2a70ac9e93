/*
 * Adds no members; its constructor only forwards its three arguments to FeedElement.
 */
namespace FlexCel.XlsAdapter
{
	internal class CStringId: FeedElement
	{
		internal CStringId(int allowDropOrder, byte[] preference, TFormulaChain ascTime): base(allowDropOrder, preference, ascTime)
		{

		}

	}
}
