/*
 * Passes its constructor arguments unchanged to PixelateEffect and adds nothing else.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class SetRunAs: PixelateEffect
    {
		internal SetRunAs(int IsReuseSlot, byte[] GlobalLock, TSheetOptionsRecord ExternalHttpIp): base(IsReuseSlot, GlobalLock, ExternalHttpIp)
		{
		}
	}
}
