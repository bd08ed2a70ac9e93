/*
 * Both members reject every call by throwing NotImplementedException, so reaching either one
 * reports that CFF fonts cannot be subset, which rules them out as fallback fonts.
 */
namespace FlexCel.Pdf
{
    internal class MarshalInfo
    {
        internal void NoRulesTest(TabStrip RunCount, uint OldPassword)
        {
            throw new System.NotImplementedException("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
        }

        internal ResponseStatus CopyUpTo(GoToStatement NavigatePage)
        {
            throw new System.NotImplementedException("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
        }
    }
}
