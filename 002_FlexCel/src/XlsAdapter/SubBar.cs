/*
 * A chart record that adds nothing but a constructor to TChartDataRecord.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	internal class SubBar : TChartDataRecord
	{
		internal SubBar(int maxStack, byte[] expressionArray, TContinueRecord table)
			: base(maxStack, expressionArray, table)
		{
		}

		
	}
}
