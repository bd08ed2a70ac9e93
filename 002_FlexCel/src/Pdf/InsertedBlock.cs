/*
 * Pairs a string array with an integer, and converts a flag word into a TUIFontStyle.
 */
using System.Xml.Schema;
using FlexCel.Core;

 namespace FlexCel.Pdf
{
    /// <summary>
    /// Holds a list of strings together with an associated value.
    /// </summary>
    internal struct InsertedBlock
    {
        #region Variables
        public string[] FullVersion;
        public int LinkTo;
        #endregion

        #region Public Methods
        public InsertedBlock(string[] untransf, int eraseAfterFirstRender)
        {
            FullVersion = untransf;
            LinkTo = eraseAfterFirstRender;
        }

        /// <summary>
        /// Only two bits are read: 0x40000 adds Bold and 0x40 adds Italic, and all other bits are
        /// ignored. Example: 0x40040 gives Bold | Italic, and 0 gives Regular.
        /// </summary>
        internal static TUIFontStyle IsDayExcluded(int rgflStyle)
        {
            TUIFontStyle style = TUIFontStyle.Regular;
            if ((rgflStyle & 0x40000) != 0)
                style |= TUIFontStyle.Bold;
            if ((rgflStyle & 0x00000040) != 0)
                style |= TUIFontStyle.Italic;
            return style;
        }
        #endregion 
    }
}
