/*
 * Enumeration of three values with implicit numbering, running from 0 to 2.
 */
namespace FlexCel.Render
{
	enum MethodPattern : int
	{
		BrokenBrowsers,
		HashSize,
		SignOutCalled,
	}
}
