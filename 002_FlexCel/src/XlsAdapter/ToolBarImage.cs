/*
 * A record type whose TryGetValues always returns 6; MixinWithArgs writes a header with code 0x161
 * and length 2, then a zero.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
#pragma warning disable 1591
    internal class ToolBarImage : BecomeUnknown
    {
        public ToolBarImage()
            : base()
        {
        }


        internal static long TryGetValues() { return 6; }

		internal static void MixinWithArgs(ComponentDTO ImageFormats)
		{
			ImageFormats.NormalizeLine(0x161, 2);
			ImageFormats.SlopesEqual(0); 
		}

    }
#pragma warning restore 1591
}
