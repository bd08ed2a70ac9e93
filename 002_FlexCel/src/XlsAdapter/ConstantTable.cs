/*
 * Record exposing one value, MyselfConst, read through Calculate at offset 0; the constructor only
 * forwards to FeedElement.
 */
namespace FlexCel.XlsAdapter
{
	internal class ConstantTable: FeedElement
	{
		internal ConstantTable(int extragroup, byte[] lhandleNO, TFormulaChain replyScopeImpl): base(extragroup, lhandleNO, replyScopeImpl)
		{

		}

		internal int MyselfConst
		{
			get
			{
				return Calculate(0);
			}
		}
	}
}
