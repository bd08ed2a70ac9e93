/*
 * Pairs a string array with an int, and maps flag bits to a font style: 0x40000 adds Bold, 0x40
 * adds Italic, other bits are ignored.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal struct SpriteImages
    {
        public string[] Precision;

        public int SCHEME;


        public SpriteImages(string[] DateTime3, int SyncingFolder)
        {
            Precision = DateTime3;
            SCHEME = SyncingFolder;
        }

        internal static TUIFontStyle GetFirst(int BagType)
        {
            TUIFontStyle Fs = TUIFontStyle.Regular;
            if ((BagType & 0x40000) != 0) Fs = Fs | TUIFontStyle.Bold;
            if ((BagType & 0x40) != 0) Fs = Fs | TUIFontStyle.Italic;
            return Fs;
        }
    }
}
