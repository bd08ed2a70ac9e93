/*
 * Holds three font-related event handlers (data, folder, embed), all starting null.
 */
namespace FlexCel.Pdf
{
	internal class CaseBlock
	{
        internal GetFontDataEventHandler CompiledType;
        internal GetFontFolderEventHandler CloudAnonAsync;
        internal FontEmbedEventHandler TrimmedLength;

        internal CaseBlock()
        {
            CompiledType = null;
            CloudAnonAsync = null;
            TrimmedLength = null;
        }
	}
}
