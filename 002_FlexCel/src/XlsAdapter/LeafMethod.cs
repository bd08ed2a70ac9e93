/*
 * Reads one value at offset 0 and exposes it as three tests for 0, 1 and 2; any other value makes
 * all three false.
 */
using FlexCel.Charts;
namespace FlexCel.XlsAdapter
{
	internal class LeafMethod: FeedElement
	{

		internal LeafMethod(int code, byte[] maxBarDoesNotOverlap, TFormulaChain smartPriorityGroup): base(code, maxBarDoesNotOverlap, smartPriorityGroup)
		{
		}

		internal bool Finders
		{
			get
			{
				return Calculate(0) == 0;
			}
		}

		internal bool TraceLog
		{
			get
			{
				return Calculate(0)==1;
			}
		}

		internal bool OpenFileImpl
		{
			get
			{
				return Calculate(0) == 2;
			}
		}
	}
}
