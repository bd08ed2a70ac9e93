/*
 * Record with one value at offset 0 and a relative rectangle built from GetFieldSig values at
 * offsets 2, 6, 10 and 14, each divided by 4000.
 */
using FlexCel.Core;
namespace FlexCel.XlsAdapter
{
	internal class UrlPolicy: FeedElement
	{
		internal UrlPolicy(int worksheetBehaviorId, byte[] definedSlots, TFormulaChain priorityGroup): base (worksheetBehaviorId, definedSlots, priorityGroup)
		{

		}

		internal int MonthlyToken
		{
			get
			{
				return Calculate(0);
			}
		}

		internal TChartRelativeRectangle WriteCount3
		{
			get
			{
				return new TChartRelativeRectangle(TChartLayoutMode.Edge, TChartLayoutMode.Edge, TChartLayoutMode.Factor, TChartLayoutMode.Factor,
					GetFieldSig(2) / 4000.0, GetFieldSig(6) / 4000.0, GetFieldSig(10) / 4000.0, GetFieldSig(14) / 4000.0);
			}
		}
	}
}
