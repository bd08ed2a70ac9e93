/*
 * Both members always throw NotImplementedException, so CFF fonts are never subset here and cannot
 * be used as fallback fonts, which are always subsetted.
 */
using System;

namespace FlexCel.Pdf
{
	internal class ScreenBlendOp
	{

		internal void ReadImageFrom(TFontDataReader reader, uint offset)
		{
			throw new NotImplementedException("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
		}

		internal TChunkByteArray ShouldBeTrue(DomRegion region)
		{
			throw new NotImplementedException("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
		}
	}
}
