/*
 * Adds nothing to CStringId; the constructor only forwards its arguments.
 */
namespace FlexCel.XlsAdapter
{
	internal class QueryOperator: CStringId
	{
		internal QueryOperator(int lvisible, byte[] lvisible2, TFormulaChain lvisible3): base(lvisible, lvisible2, lvisible3)
		{

		}

	}
}
