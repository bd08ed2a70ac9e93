/*
 * Pairs a string array with an integer and maps a style bitmask to a TUIFontStyle.
 */
#nullable disable
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal struct DockFrame
    {
        #region VariablesRegion
        public string[] ChunkId;
		public int NonCasDemand;
		#endregion

        #region Public functions
        public DockFrame(string[] bandname, int banddata)
        {
            ChunkId = bandname;
            NonCasDemand = banddata;
        }

	    /// <summary>
	    /// Bit 0x40000 adds Bold and bit 0x40 adds Italic, and other bits are ignored, so 0x40040
	    /// gives Bold and Italic and 0 gives Regular.
	    /// </summary>
	    internal static TUIFontStyle GetPageContent(int fontstyle)
	    {
		    TUIFontStyle style = TUIFontStyle.Regular;
		    if ((fontstyle & 0x40000) != 0) style |= TUIFontStyle.Bold;
		    if ((fontstyle & 0x40) != 0) style |= TUIFontStyle.Italic;
		    return style;
	    }
	    #endregion //Public functions
    }
}
