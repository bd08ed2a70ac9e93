/*
 * Neither method returns: both throw NotImplementedException saying that CFF fonts cannot be
 * subset, so such fonts are also not usable as fallback fonts.
 */
using System;

namespace FlexCel.Pdf
{
    internal class StubActivator
    {
        internal void BindProperty(LayoutRenderer Engine, uint Created)
        {
            throw new NotImplementedException ("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
        }

        internal ConnectionEx ExportKey(SimpleCommand TypeFormat)
        {
            throw new NotImplementedException ("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
        }
    }
}
