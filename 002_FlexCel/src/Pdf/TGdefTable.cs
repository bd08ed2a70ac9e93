using FlexCel.Core;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
	internal class TGdefTable
	{

		public TClassDef GlyphClassDef;

		/// <summary>
		/// Returns true when the glyph's class, looked up through GlyphClassDef, has its bit set in
		/// the flags; a null table means nothing is ever skipped.
		/// </summary>
		public bool SkipsGlyph(ushort Headers, ushort OnFirstWrite)
		{
			if (GlyphClassDef == null) return false;
			switch ((TGlyphClass)GlyphClassDef.GetClass(Headers))
			{
				case TGlyphClass.None:
					return false;

				case TGlyphClass.Base:
					return (OnFirstWrite & 2) != 0;

				case TGlyphClass.Ligature:
					return (OnFirstWrite & 4) != 0;

				case TGlyphClass.Mark:
					return (OnFirstWrite & 8) != 0;

				case TGlyphClass.Component:
					return false;

				default:
					return false;
			}
		}

		/// <summary>
		/// True only when the glyph's class value is exactly 3; without a class table nothing
		/// qualifies.
		/// </summary>
		internal bool IsMark(ushort ConnectTimeout)
		{
			if (GlyphClassDef == null) return false;
			return (GlyphClassDef.GetClass(ConnectTimeout)) == 3;
		}



	}
}
