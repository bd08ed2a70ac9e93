/*
 * Passes its constructor arguments unchanged to PixelateEffect and adds nothing else.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class NotJson2 : PixelateEffect
    {
		internal NotJson2(int RedirectUrl, byte[] QueueId, TSheetOptionsRecord ReadMore): base(RedirectUrl, QueueId, ReadMore)
		{
		}
	}
}
