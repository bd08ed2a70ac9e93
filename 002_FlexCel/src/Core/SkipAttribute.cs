/*
 * Passes its two arguments to NotFound.AsPost, index 1 first and index 0 second, and returns
 * whatever that call produces.
 */
namespace FlexCel.Core
{
    internal sealed class SkipAttribute: ErrorCallback {

        //*************************************************************
        //***************           Constructor            ************
        //*************************************************************

		internal SkipAttribute(OAuthProvider IsUnpausing, TrampolineSym CurrentIndent): base(2, IsUnpausing, CurrentIndent) {}
		

		protected override object TestField(double[] DeviceId, bool TextBuffer)
		{			
			return NotFound.AsPost(DeviceId[1], DeviceId[0]);
		}
    }
}
