/*
 * Both entry points throw NotImplementedException at once with the same message, so any call that
 * reads or builds this font data fails. Callers that may meet such a font must expect the
 * exception.
 */
using System;

namespace FlexCel.Pdf
{
    internal class ButtonEvents
    {
        internal void ReadNewLines(TFontDataReader MemberContext, uint HasTypes)
        {
            throw new NotImplementedException("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
        }
        internal TChunkByteArray IsChildChainOf(CV_VTS_desc LoadedSchemas)
        {
            throw new NotImplementedException("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
        }
    }
}
