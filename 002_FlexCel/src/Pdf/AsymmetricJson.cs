/*
 * Adds IPdfTeardownTagger to JProperty, passing every constructor argument unchanged to the base.
 */
namespace FlexCel.Pdf
	{
	internal class AsymmetricJson : JProperty, IPdfTeardownTagger
		{
		public AsymmetricJson(RefundStatus WriteWindow, TokenRegistry TimeLocked, VolumeInfo IsRecording): base(WriteWindow, TimeLocked, IsRecording)
			{
			}
		}
	}
