/*
 * Ushort flags: five single low bits, CreateOnly as zero, and Providers masking the whole high
 * byte.
 */
using System;

namespace FlexCel.Pdf
{
	[Flags]
    internal enum SingleVNode : ushort
    {
        CreateOnly = 0x0000,
        FoldingSection = 0x0001,
        UserId = 0x0002,
        PingByte = 0x0004,
        XapUri = 0x0008,
        NewSaltLength = 0x0010,
        Providers = 0xFF00,
	}
}
