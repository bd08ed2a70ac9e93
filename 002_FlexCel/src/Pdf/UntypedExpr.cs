/*
 * Both methods throw NotImplementedException at once, so any caller that reaches either one fails
 * with the CFF subsetting message instead of getting a result.
 */
namespace FlexCel.Pdf
{
    using System;
    using FlexCel.Core;

    internal class UntypedExpr
    {
        internal void ReadTypes(TFontDataReader FullNameCache, uint IsSprite)
        {
            throw new NotImplementedException("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
        }

        internal TChunkByteArray InitToolbar(ResultPair ParentId)
        {
            throw new NotImplementedException("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
        }
    }
}
