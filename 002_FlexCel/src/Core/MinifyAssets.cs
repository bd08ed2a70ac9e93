namespace FlexCel.Core
{
    /// <summary>
    /// Array function with fixed base settings (0, true, false).
    /// </summary>
    internal sealed class MinifyAssets : LeafArray
    {
        internal MinifyAssets(int OnLabel, Sentinel LocalIndex, MiniObject WrappedProxy)
            : base(OnLabel, LocalIndex, WrappedProxy, 0, true, false)
        {
        }

        internal override object PasswordPrompt(Resume Lightness, PrepareAck DefaultCreator, EventsStream DateTimeUtc, HttpSendPart ModelResult, XshdRegexType StatusLine)
        {
            // Always passes CustomLock.ConverterType and false, and drops the DateTimeUtc
            // argument.
            return IntParse(Lightness, DefaultCreator, CustomLock.ConverterType, ModelResult, StatusLine, false);
        }

    }
}
