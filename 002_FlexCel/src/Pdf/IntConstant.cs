/*
 * Writes an opening sequence to a ComponentDTO: a header token chosen by version, then a fixed
 * byte array, then the HeaderComment token.
 */
namespace FlexCel.Pdf
{
	internal static class IntConstant
	{
		internal static void ParseRule(ComponentDTO ArrayItemCount, TPdfVersion SlidingTimeout)
		{
			// A set ProvenancePath forces the Header17 token whatever SlidingTimeout is; any
			// version other than v16 or v17 falls back to Header14.
			if (ArrayItemCount.ProvenancePath || SlidingTimeout == TPdfVersion.v17)
				StockResponses.CreateFSM(ArrayItemCount, TGsubTable.IsVisible(TPdfToken.Header17));
			else if (SlidingTimeout == TPdfVersion.v16)
				StockResponses.CreateFSM(ArrayItemCount, TGsubTable.IsVisible(TPdfToken.Header16));
			else
				StockResponses.CreateFSM(ArrayItemCount, TGsubTable.IsVisible(TPdfToken.Header14));

			byte[] h4 = { 0x25, 0xE0, 0xE1, 0xE8, 0xE9, 0x0A, 0x25 };
			ArrayItemCount.FindTreeNode(h4);
			SeatsReserved.DeleteFold2(ArrayItemCount, TGsubTable.IsVisible(TPdfToken.HeaderComment));
		}
	}
}
