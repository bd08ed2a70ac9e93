/*
 * A record of a header or footer position with two strings, a flag and an image format. Only
 * FeedUrl can change after construction, and the last constructor argument becomes NewPageBlob.
 */
using FlexCel.Core;
namespace FlexCel.Render
{
	internal class StubBehavior
	{
	    internal readonly THeaderAndFooterPos Sessions;
	    internal readonly string TargetPos;
	    internal readonly string NewPageBlob;
	    internal readonly bool EngineWrapper;
	    internal THtmlImageFormat FeedUrl;

	    internal  StubBehavior(THeaderAndFooterPos TextSnapshot, string RevertToSelf, bool StartKey, THtmlImageFormat OutputFiles, string SessionHandle)
	    {
	        Sessions = TextSnapshot;
	        TargetPos = RevertToSelf;
	        EngineWrapper = StartKey;
	        FeedUrl = OutputFiles;
	        NewPageBlob = SessionHandle;
		}
	}
}
