/*
 * Carries three font callbacks, for font data, the font folder and font embedding, each null until
 * assigned.
 */
namespace FlexCel.Pdf
{
    internal class WriteResult
    {
        internal GetFontDataEventHandler Attempt;
        internal GetFontFolderEventHandler UnlockedValue;
        internal FontEmbedEventHandler ShellVersion;


        internal WriteResult()
        {
            Attempt = null;
            UnlockedValue = null;
            ShellVersion = null;
        }
    }
}
