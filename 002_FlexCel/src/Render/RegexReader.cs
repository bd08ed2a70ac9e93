/*
 * A plain record of two integers, two strings, a flag and an image format. Only IsFalse is
 * read-only. The last constructor argument goes to InlineSwitch.
 */
using System.Drawing.Imaging;

namespace FlexCel.Render
{
	internal class RegexReader
	{
	    internal int Newest;
	    internal int MockConsole;
	    internal readonly string IsFalse;
	    internal string InlineSwitch;
	    internal bool TheMedia;
	    internal THtmlImageFormat Configs;

	    internal  RegexReader(int OAuthVersion, int Deletetrigger, string PathInfo, bool PropertyValue, THtmlImageFormat Venues, string BeginRegexType)
	    {
	        Newest = OAuthVersion;
	        MockConsole = Deletetrigger;
	        IsFalse = PathInfo;
	        TheMedia = PropertyValue;
	        Configs = Venues;
	        InlineSwitch = BeginRegexType;
		}
	}
}
