/*
 * Holds a fixed property value, with carriage returns in strings replaced by spaces. Every
 * PercentEncode call hands that value out unchanged, together with InternalIpCmd.
 */
namespace FlexCel.Report
{
	internal class ReaderChain: OAuthStrings
	{
		internal object AllStreams;

		internal ReaderChain(string TagText, TOneCellValue CellValue, object PropValue, int FontIndex):
			base(TagText, TValueType.Property, FontIndex)
		{
			var Value = PropValue;
			if (Value is string S && S.IndexOf('\r') >= 0) Value = S.Replace('\r', ' ');//Excel fixup. We can't handle cr within cells.
			AllStreams = Value;
		}

		protected override void PercentEncode(int Row, int Col, int RowOffset, int ColOffset, MvxStoreSetup Payload)
		{
			Payload.VarianceMask = AllStreams;
			Payload.GatewayTimeout = InternalIpCmd;
		}
	}
}
