/*
 * Carries a string array with an int, and turns font flag bits into a TUIFontStyle.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal struct XmlDocRenderer
    {
        private const int ForceBoldFlag = 262144;
        private const int ItalicFlag = 64;

        public string[] Output;
        public int Creating;

        public XmlDocRenderer(string[] AnyChar, int PropertyMaps)
        {
            this.Output = AnyChar;
            this.Creating = PropertyMaps;
        }
            /// <summary>
            /// Starts from Regular, adds Bold for bit 262144 and Italic for bit 64, and ignores all
            /// other bits; 262208 gives Bold | Italic.
            /// </summary>
            internal static TUIFontStyle AddAsMaster(int StatusUrl)
            {
                TUIFontStyle Normal = TUIFontStyle.Regular;
                if ((StatusUrl & ForceBoldFlag) != 0)
                {
                    Normal |= TUIFontStyle.Bold;
                }
                if ((StatusUrl & ItalicFlag) != 0)
                {
                    Normal |= TUIFontStyle.Italic;
                }

                return Normal;
            }
        }
}
