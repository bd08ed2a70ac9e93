using System.Collections.Generic;

namespace FlexCel.Pdf
{
	internal class Mapper
	{
		public readonly List<TPlacedGlyphs> Vertical;

		public Mapper()
		{
			Vertical = new List<TPlacedGlyphs>();
		}

		/// <summary>
		/// Convenience form holding one segment built from the two-argument TPlacedGlyphs
		/// constructor.
		/// </summary>
		public Mapper(byte[] PaddingBottom, double ElseBlock)
		{
			Vertical = new List<TPlacedGlyphs>(1);
			Vertical.Add(new TPlacedGlyphs(PaddingBottom, ElseBlock));
		}
	}
}
