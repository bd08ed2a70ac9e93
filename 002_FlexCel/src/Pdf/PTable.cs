using System;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Single Substitution Subtable(Format = 2)
	/// one to one table of replacements.
	/// Similar to Single Substitution on Format 1 but for any given glyph as many replacements as the number of elements in SubsItem.Similar to a 2D table.
	/// Glyphs are on the left of the table (coverage) and GlyphId is used as an index to the array.
	/// </summary>
	internal class PTable
	{
		/// <summary>
		/// Public and never read by this class.
		/// </summary>
		public uint  IsMap12Bytes;

		internal ushort Tolerence;

		/// <summary>
		/// Stores the array reference passed to ReplaceMode2 as it is; the array is not copied.
		/// </summary>
		private ushort[] Plugin;
		internal void ReplaceMode2(ushort[] Discount)
		{
			Plugin = Discount;
		}
	}
}
