/*
 * Fixes the IntConstant base's last two settings to 0 and true.
 */
namespace FlexCel.Core
{
	internal sealed class IbmQx5: IntConstant
	{
		internal IbmQx5(int Entries, TParsedTokenKind SourceBarValue, TFunctionAndCache IoTHubDeviceId):
			base(Entries, SourceBarValue, IoTHubDeviceId, 0, true)
		{
		}
	}
}
