/*
 * Holds two string constants; each is substituted at compile time wherever it is used.
 */
namespace FlexCel.XlsAdapter
{
    internal static class BotController
    {
        internal const string Minimized = "EncryptedPackage";
        internal const string ErrorSource = "EncryptionInfo";
    }
}
