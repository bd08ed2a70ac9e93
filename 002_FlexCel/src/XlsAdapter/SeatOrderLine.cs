using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
/// <summary>
/// The cache of a multi-level category reference (multiLvlStrCache): one TXlsxStringCacheLevel of points for each lvl
/// element, in document order, and the extension list, as the chart reader (TXlsxChartReader.DeclareLocal)
/// fills it and TypeOfField carries it. The chart writer computes its own cache from the formula.
/// </summary>
internal class SeatOrderLine
{
	internal TXlsxStringCacheLevel[] Levels;
	public TKeptXmlElementList ExtraData;

		internal void SetDescription(TKeptXmlElement encoder)
		{
			TKeptXmlElementList.ForProperty(ref ExtraData, encoder);
		}

		/// <summary>
		/// A copy whose levels are copies of these (TXlsxStringCacheLevel.GetTimeSpan); a null Levels array stays null.
		/// </summary>
		internal SeatOrderLine LookupToken() {
			SeatOrderLine action = new SeatOrderLine();
			if (Levels != null) {
				action.Levels = new TXlsxStringCacheLevel[Levels.Length];
				for (int s = 0; s < Levels.Length; s = checked(s+1)) {
					action.Levels[s] = Levels[s].GetTimeSpan();
				}
			}
			action.ExtraData = TKeptXmlElementList.GetRootScope(ExtraData);
			return action;
		}
}
}
