/*
 * Holds four point arrays, two flag arrays, one number and a drop-bars reference, with no logic.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class FileAsset
	{
		internal TPointF[] Useragent;
		internal TPointF[] Completed;
		internal TPointF[] AzureOptions;
		internal TPointF[] NotSet;
		internal bool[] DocumentsList;
		internal bool[] StateFocused;
		internal double AmpersandSym;
		[Borrower]
		internal TChartDropBars EntityId;

	}
}
