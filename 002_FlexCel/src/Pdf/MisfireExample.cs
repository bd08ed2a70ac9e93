/*
 * Rejects CFF fonts: both methods always throw NotImplementedException, whose message says CFF
 * fonts cannot be subset and so cannot serve as fallback fonts.
 */
namespace FlexCel.Pdf
{
    internal class MisfireExample
    {
        internal void DoAsGetAsync(SharpenData ResponseNonce, uint UserAgent)
        {
            throw new System.NotImplementedException("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
        }

        internal AndMatcher MeasureCore(NullTarget AddressLine)
        {
            throw new System.NotImplementedException("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
        }
    }
}
