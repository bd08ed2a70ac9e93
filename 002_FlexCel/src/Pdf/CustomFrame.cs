/*
 * Holds a string array with an integer, and converts an integer of style bits into a TUIFontStyle.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
	internal struct CustomFrame
	{
		public string[] RealTrace;
		public int NeverFloating;

		public CustomFrame(string[] Remote, int JsonEncode)
		{
            RealTrace = Remote;
            NeverFloating = JsonEncode;
            
 		}

        /// <summary>
        /// Only two bits are read: 0x40000 adds Bold and 0x40 adds Italic, so 0x40040 gives
        /// Bold|Italic and 0 gives Regular.
        /// </summary>
        internal static TUIFontStyle SetClassLayout(int NotBetween)
        {
            TUIFontStyle Result = TUIFontStyle.Regular;
            if ((NotBetween & 0x40000) != 0) Result |= TUIFontStyle.Bold;
            if ((NotBetween & 0x40) != 0) Result |= TUIFontStyle.Italic;
            return Result;

        }
	}
}
