/*
 * Adds no behaviour and passes its id, data and Harness straight to TBarChartBase.
 */
using FlexCel.Core;


namespace FlexCel.XlsAdapter
{
	internal class ClassMap : TBarChartBase
	{
		internal ClassMap(int HandlesClause, byte[] ModifierToken, Harness DataForSpan): base(HandlesClause, ModifierToken, DataForSpan) {}
	}
}
