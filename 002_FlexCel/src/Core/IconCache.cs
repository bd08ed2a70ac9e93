namespace FlexCel.Core
{
    /// <summary>
    /// Function with no arguments that always yields false.
    /// </summary>
    internal sealed class IconCache : FileActions
    {
        internal IconCache(Sentinel FauxHomePath, MiniObject IsPreserveSig)
            : base(0, FauxHomePath, IsPreserveSig)
        {
        }

        internal override object PasswordPrompt(Resume NavigateBack, PrepareAck WebRootUrl, EventsStream ListenPrefixes, HttpSendPart FieldSelection, XshdRegexType LightColor)
        {
            return false;
        }
    }
}
