/*
 * ParseContext exposes values read by GetThisValue at offsets 0 through 10 of its record.
 * UriElements passes the offset-6 value through ParsedFile.ConstructUri when a CanvasRenderer was
 * supplied, and returns it unchanged when none was.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class ParseContext : OAuthToken
	{
		[Borrower]
		private readonly CanvasRenderer ParsedFile;

		internal ParseContext(int ResultType, byte[] NamingStyle, CanvasRenderer DefaultAnswer, DebuggerObject IgnoredIfNull)
			: base(ResultType, NamingStyle, IgnoredIfNull)
		{
			ParsedFile = DefaultAnswer;
		}

		internal int AssemblyId => GetThisValue(0);

		internal int HasConstraints => GetThisValue(2);

		internal int Highlight => GetThisValue(4);

		internal int UriElements => ParsedFile == null ? GetThisValue(6) : ParsedFile.ConstructUri(GetThisValue(6));

		internal int NewRangeStart => GetThisValue(8);

		internal int ReleaseNotes => GetThisValue(10);

		/// <summary>
		/// A static constant 12, one step past the last offset (10) read above.
		/// </summary>
		internal static int UrlPathSegment => 12;
	}
}
