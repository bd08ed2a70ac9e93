/*
 * Carries three font-related event handlers, all null by default, and a font-folder-not-found
 * action that starts at DefaultBehavior.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal class BasicTagger
    {
        public BasicTagger()
        { }
        public GetFontDataEventHandler EndValue = null;
        public GetFontFolderEventHandler ElementType = null;
        public FontEmbedEventHandler ShouldHandle = null;
        public TPdfFontFolderNotFoundAction IssueDate = TPdfFontFolderNotFoundAction.DefaultBehavior;
    }
}
