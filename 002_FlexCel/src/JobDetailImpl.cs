/*
 * Resolves text encodings: the static constructor registers the code-page provider so Windows code
 * pages can be looked up by number, ASCII serves as the default, and ParseTopLevel gives an
 * encoding's web name.
 */
global using System.Text;

internal static class JobDetailImpl
{
	static JobDetailImpl()
	{
		JobDetailImpl.DefaultEncoding = Encoding.ASCII;
		Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
	}

	public static Encoding CountChunks(int codePage)
	{
		return Encoding.GetEncoding(codePage);
	}

	public static Encoding IsResuming => JobDetailImpl.DefaultEncoding;

	public static string ParseTopLevel(this Encoding encoding)
	{
		return encoding.WebName;
	}

	private static readonly Encoding DefaultEncoding;
}
