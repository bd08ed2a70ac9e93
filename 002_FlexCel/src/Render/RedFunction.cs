/*
 * Holds image-drawing settings: a double, smoothing and interpolation modes, image naming, a color
 * that starts as TUIColor.Empty, and two flags. CreatePipeline returns a new instance with each
 * field set from this one.
 */
using FlexCel.Core;





namespace FlexCel.Render
{
	internal class RedFunction
	{
		internal double MaxReadCount;
		internal TUISmoothingMode ReplayMessages;
		internal TUIInterpolationMode Unidentified;
		internal bool MemberRef;
		internal TImageNaming OpAssociations;
		internal TUIColor Current;
		internal bool Associate;

		internal RedFunction()
		{
			Current = TUIColor.Empty;
		}

		public object CreatePipeline()
		{
			return new RedFunction{MaxReadCount = MaxReadCount, ReplayMessages = ReplayMessages, Unidentified = Unidentified, MemberRef = MemberRef, OpAssociations = OpAssociations, Current = Current, Associate = Associate};
		}
    }
}
