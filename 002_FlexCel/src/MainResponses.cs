/*
 * Hands out text encodings: a fixed ASCII one, any one looked up by code page, and the web name of
 * a given encoding.
 */
using System.Text;

static class MainResponses
{

    static readonly Encoding AsciiEncoding;

    static MainResponses()
    {
        AsciiEncoding = Encoding.ASCII;
        // Registering the code pages provider lets GetEncoding in AsToggleValue resolve legacy
        // code pages such as 1252, not just the built-in Unicode and ASCII ones.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    public static Encoding AsToggleValue(int codePage)
    {
        return Encoding.GetEncoding(codePage);
    }

    public static Encoding Address2
    {
        get { return MainResponses.AsciiEncoding; }
    }

    public static string ReadStream(this Encoding encoding)
    {
        return encoding.WebName;
    }



}
