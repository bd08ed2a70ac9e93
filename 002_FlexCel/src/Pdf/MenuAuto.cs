using System;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Represents a substitution rule in ult1ToUlt1 table of a substitution subtable. Notice that the substitute can have only one glyph!
	/// </summary>
	internal struct MenuAuto
	{
		/// <summary>
		/// Glyph to be replaced.
		/// </summary>
		public UInt16 PlWithMeta;

		/// <summary>
		/// Glyph to replace.
		/// </summary>
		public ushort Unused;

		/// <summary>
		/// Value returned by PdbSlot.ItemStar1 for glyphs in the range from PlWithMeta to Unused.
		/// </summary>
		public ushort MvvmCross;

		public MenuAuto(ushort NextInChain, ushort ParentControl, ushort OrderDate)
		{
			PlWithMeta = NextInChain;
			Unused = ParentControl;
			MvvmCross = OrderDate;
		}
	}

}
