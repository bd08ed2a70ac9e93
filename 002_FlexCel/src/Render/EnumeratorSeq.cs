/*
 * Pairs a cell range with a TUIRectangle, both stored by the constructor as given.
 */
namespace FlexCel.Render
{
	using FlexCel.Core;

	internal class EnumeratorSeq
	{
		internal TUIRectangle QueueHash;
		internal TXlsCellRange Matches;

		public EnumeratorSeq(TXlsCellRange range, TUIRectangle rect)
		{
			this.QueueHash = rect;
			this.Matches = range;
		}
	}
}
