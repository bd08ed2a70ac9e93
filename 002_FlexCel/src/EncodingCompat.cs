#nullable enable

using System.Text;

/**
 * This file contains extension methods that either newer versions on the .NET framework
 * have, or are not compatible with some platforms (like Compact Framework and WPF)
 * Targeting the least common denominator for this methods, allow us to use most of FlexCel code
 * in all of this platforms without conditional compiling.
 * */
internal static class EncodingCompat
{
    /// <summary>
    /// Encoding returned by Ascii; set once in the static constructor and never reassigned.
    /// </summary>
    private static readonly System.Text.Encoding AsciiEncoding;

    /// <summary>
    /// Registering the code pages provider here makes legacy code pages available to GetEncoding
    /// before any method of this class runs.
    /// </summary>
    static EncodingCompat()
    {
        AsciiEncoding = System.Text.Encoding.ASCII;

        // Register the support for more encodings.
        System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
    }

    /// <summary>
    /// Resolves through the registered provider, so legacy code page numbers work as well as the
    /// built-in encodings.
    /// </summary>
    public static Encoding? GetEncodingForCodePage(int codePage)
    {
        return System.Text.Encoding.GetEncoding(codePage);
    }

    public static Encoding? GetEncodingByName(string name)
    {
        return System.Text.Encoding.GetEncoding(name);
    }

    public static System.Text.Encoding Ascii
    {
        get { return AsciiEncoding; }
    }

    #region System.Text.Encoding
    public static string GetWebName(this System.Text.Encoding encoding)
    {
        return encoding.WebName;
    }
    #endregion
}
