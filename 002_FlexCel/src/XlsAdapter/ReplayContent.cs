/*
 * Adds no members to CStringId; its constructor just forwards its arguments.
 */
namespace FlexCel.XlsAdapter
{
	internal class ReplayContent: CStringId
	{
		internal ReplayContent(int aClose, byte[] aCond, TFormulaChain ascTime): base (aClose, aCond, ascTime)
		{

		}

	}
}
