/*
 * Holds a name array with an int and maps flag bits to a font style.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct ListOfIds
	{
		public string[] ColumnContext;
		public int Entities;

		public ListOfIds(string[] names, int value) { ColumnContext = names; Entities = value; }

		internal static TUIFontStyle IsHexDigit(int flags)
		{
			TUIFontStyle retVal = TUIFontStyle.Regular;
			
			// Bit 18 sets Bold and bit 6 sets Italic, so 0x40040 gives both.
			if ((flags & (1 << 18)) != 0)
				retVal |= TUIFontStyle.Bold;

			if ((flags & (1 << 6)) != 0)
				retVal |= TUIFontStyle.Italic;

			return retVal;
		}
	}
}
