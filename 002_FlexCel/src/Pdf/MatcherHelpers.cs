/*
 * Immutable pair of an object number and a byte offset, as recorded by CompatMixins.
 */
namespace FlexCel.Pdf
{
	internal struct MatcherHelpers
	{
		public readonly int XsrfCookieName;
		public readonly long LastMouseXY;

		public MatcherHelpers(int SpanColor, long BackTitle)
		{
			XsrfCookieName = SpanColor;
			LastMouseXY = BackTitle;
		}
	}
}
