/*
 * Holds Uniform Type Identifier strings for six image formats; because each is const, its value is
 * substituted into every use at compile time.
 */
namespace FlexCel.Draw
{
    internal static class UTType2
    {
        public const string BMP = "com.microsoft.bmp";
        public const string GIF = "com.compuserve.gif";
        public const string JPEG = "public.jpeg";
        public const string PICT = "com.apple.pict";
        public const string TIFF = "public.tiff";
        public const string PNG = "public.png";
    }
}
