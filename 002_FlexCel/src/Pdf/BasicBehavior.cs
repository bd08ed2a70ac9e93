/*
 * Pairs an array of strings with an integer, and turns a flag word into a font style.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct BasicBehavior
	{
        public string[] Documents;

        public int TypeIconCache;

		#region Static Members
		internal static TUIFontStyle SetIndexSize(int KbAnswer)
		{
			TUIFontStyle rt = TUIFontStyle.Regular;
			// Bit 0x40000 adds Bold and bit 64 adds Italic; all other bits are ignored.
			if ((KbAnswer & 0x40000) != 0) rt |= TUIFontStyle.Bold;
			if ((KbAnswer & 64) != 0) rt |= TUIFontStyle.Italic;

			return rt;

		}
		#endregion

        /// <summary>
        /// Creates a new instance
        /// </summary>
        public BasicBehavior(string[] OffsetWidth, int Sensitive) 
        {
            Documents = OffsetWidth;
            TypeIconCache = Sensitive;
        }
    }
}
