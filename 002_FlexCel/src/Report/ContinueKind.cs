/*
 * Carries the row and column offsets that an inserter adds to its base position, together with
 * four further integer settings, all set once through the constructor.
 */
using FlexCel.Core;

namespace FlexCel.Report
{
	#region FireOpt
	internal class ContinueKind
	{
		#region Interface

		internal ContinueKind(int ARowOffset, int AColOffset, int DateItemUpdateArgs, int DefKeyword, int MergeCheckedRow, int SpaceCards)
		{
			RowOffset = ARowOffset;
			this.ColOffset = AColOffset;
			this.spaceRule = DateItemUpdateArgs;
			this.enterController = DefKeyword;
			ItPadding = MergeCheckedRow;
			this.VerPadding = SpaceCards;
		}

		internal int RowOffset;
		internal int ColOffset;
		internal int spaceRule;
		internal int enterController;
		internal int ItPadding;
		internal int VerPadding;
		#endregion

	}
	#endregion
}
