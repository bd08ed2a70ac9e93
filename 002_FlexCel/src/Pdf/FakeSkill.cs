/*
 * Holds one set of font-related event handlers and a folder-not-found action, with every handler
 * starting unset.
 */
namespace FlexCel.Pdf
{
    internal class FakeSkill
    {
        internal FakeSkill()
        {
            OldAdapter = null;
            MethodGroup = null;
            CurrentCall = null;
            // DefaultBehavior means no action was chosen here, so a fallback applies.
            ProxyUri = TPdfFontFolderNotFoundAction.DefaultBehavior;
        }
        internal GetFontDataEventHandler OldAdapter;
        internal GetFontFolderEventHandler MethodGroup;
        internal FontEmbedEventHandler CurrentCall;
        internal TPdfFontFolderNotFoundAction ProxyUri;
    }
}
