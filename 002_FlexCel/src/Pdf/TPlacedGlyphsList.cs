using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class TPlacedGlyphsList
	{
		public readonly List<TPlacedGlyphs> Vertical;

		public TPlacedGlyphsList()
		{
			Vertical = new List<TPlacedGlyphs>();
		}

		/// <summary>
		/// Convenience form holding one segment built from the two-argument TPlacedGlyphs
		/// constructor.
		/// </summary>
		public TPlacedGlyphsList(byte[] PaddingBottom, double ElseBlock)
		{
			Vertical = new List<TPlacedGlyphs>(1);
			Vertical.Add(new TPlacedGlyphs(PaddingBottom, ElseBlock));
		}
	}
}
