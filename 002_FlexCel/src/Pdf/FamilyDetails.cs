/*
 * Passes the given text and writer straight on to ChaserCaughtUp.EmitDispose.
 */
namespace FlexCel.Pdf
{
    internal static class FamilyDetails
    {
        public static void ReadFor(AbstractParser writer, string text)
        {
            ChaserCaughtUp.EmitDispose(writer, text);
        }
    }
}
