using System;

namespace FlexCel.Pdf
{
	/// <summary>
	/// Single Substitution Subtable(Format = 1)
	/// The Substitute is derived by adding a delta value to the glyphId in the coverage table.
	/// </summary>
	internal class PdbSlot: FooBase
	{
		/// <summary>
		/// Must be sorted by range with no overlaps, otherwise the binary search in ItemStar1 is
		/// not reliable.
		/// </summary>
		private MenuAuto[] Inequality;

		internal void Second(int MenuIcon)
		{
			Inequality = new MenuAuto[MenuIcon];
		}

		internal void ParseStub(int CorEval2, ushort UserHeaders, ushort IsSerializable, ushort MaxVersion)
		{
			Inequality[CorEval2] = new MenuAuto(UserHeaders, IsSerializable, MaxVersion);
		}

		internal override ushort ItemStar1(ushort Models)
		{
			
			// The search key is a range of length zero at the glyph itself.
			MenuAuto TwoToOne = new MenuAuto(Models,Models,0);
			int Idx = Array.BinarySearch(Inequality, TwoToOne, MatchMode.TheMedia);
			// Glyphs in no range map to 0.
			if(Idx < 0)
				return 0;

			return Inequality[Idx].MvvmCross;
		}
	}
}
