using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class NotJson2 : PixelateEffect
    {
		internal NotJson2(int RedirectUrl, byte[] QueueId, PowerProfiles ReadMore): base(RedirectUrl, QueueId, ReadMore)
		{
		}
	}
}
