/*
 * Holds two static flags, AstNodes and SaveAs, each of which always returns true.
 */
namespace FlexCel.Core
{
   internal static class GeneralItemDto
    {
        public static bool AstNodes
        {
            get { return true; }
        }

        public static bool SaveAs
        {
            get { return true; }
        }
    }
}
