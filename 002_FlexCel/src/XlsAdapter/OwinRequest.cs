/*
 * Exposes one value, read through Calculate at offset 0, from TestSetHint.
 */
namespace FlexCel.XlsAdapter
{
	internal class OwinRequest: FeedElement
	{
		internal OwinRequest(int mark, byte[] a1ref, TFormulaChain flush): base(mark, a1ref, flush)
		{

		}

		internal int TestSetHint()
		{
			return Calculate(0);
		}
	}
}
