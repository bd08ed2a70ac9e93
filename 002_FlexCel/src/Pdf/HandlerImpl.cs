using FlexCel.Core;


namespace FlexCel.Pdf
{
    /// <summary>
    /// Font event handlers and the action to take when the font folder is not found.
    /// </summary>
    internal class HandlerImpl
    {
        internal GetFontDataEventHandler DependsOn;
        internal GetFontFolderEventHandler PerfServer;
        internal FontEmbedEventHandler Redostack;
        internal TPdfFontFolderNotFoundAction UnreadChar;

        internal HandlerImpl()
        {
            DependsOn = null;
            PerfServer = null;
            Redostack = null;
            UnreadChar = TPdfFontFolderNotFoundAction.DefaultBehavior;
        }
    }
}
