using System;
using System.Runtime.CompilerServices;

namespace FlexCel.Pdf
{
	/// <summary>
	/// This class is used to subset CFF font files. But FlexCel can't subset CFF yet!
	/// </summary>
	internal class PdbLines
	{
		/// <summary>
		/// Both members throw unconditionally, so any caller that reaches them must be prepared for
		/// a NotImplementedException instead of subset data.
		/// </summary>
		internal void HandleContains(TFontDataReader RegexType, uint SmartInterior)
		{
			throw new NotImplementedException("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");
		}

		internal TChunkByteArray MaybeInit(TGlyphSubset TextProvider)
		{
			throw new NotImplementedException("FlexCel cannot subset CFF Fonts. Note that fallback fonts are always subsetted, so you can't use a CFF font as fallback font.");

		}

	}
}
