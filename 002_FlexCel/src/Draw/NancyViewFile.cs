/*
 * Holds string constants in reverse-domain type-identifier form for six image formats: PNG, TIFF,
 * JPEG, GIF, BMP and PICT.
 */
namespace FlexCel.Draw
{
    internal static class NancyViewFile
    {
        public const string WidthSpinner = "public.png";
        public const string Pdbver = "public.tiff";
        public const string ListenPrefixes = "public.jpeg";
        public const string JsonPath = "com.compuserve.gif";
        public const string CchBuffer = "com.microsoft.bmp";
        public const string LineTerminator = "com.apple.pict";
    }
}
