using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class SetRunAs: PixelateEffect
    {
		internal SetRunAs(int IsReuseSlot, byte[] GlobalLock, PowerProfiles ExternalHttpIp): base(IsReuseSlot, GlobalLock, ExternalHttpIp)
		{
		}
	}
}
