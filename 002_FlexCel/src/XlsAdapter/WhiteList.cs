/*
 * Exposes one value, StateReason, read through Calculate at offset 0.
 */
namespace FlexCel.XlsAdapter
{
	internal class WhiteList: FeedElement
	{
		internal WhiteList(int worksheetBehaviorId, byte[] universalByteIdentifier, TFormulaChain aClosePriority): base (worksheetBehaviorId, universalByteIdentifier, aClosePriority)
		{

		}

		internal int StateReason
		{
			get
			{
				return Calculate(0);
			}
		}
	}
}
