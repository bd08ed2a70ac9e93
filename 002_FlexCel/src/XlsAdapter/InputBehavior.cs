/*
 * Adds no members; the constructor only forwards its arguments to FeedElement.
 */
namespace FlexCel.XlsAdapter
{
	internal class InputBehavior: FeedElement
	{
		internal InputBehavior(int cb0, byte[] chyphenation, TFormulaChain filenameTime): base(cb0, chyphenation, filenameTime)
		{

		}
	}
}
