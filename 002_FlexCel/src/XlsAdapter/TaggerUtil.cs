/*
 * Subclass of ComboBoxWidget that adds one read-only value taken from the inherited ConsumerId
 * bytes.
 */
using System.Data.OleDb;

using FlexCel.Core;
using System.Security;


namespace FlexCel.XlsAdapter
{
	#region TaggerUtil
	internal class TaggerUtil:ComboBoxWidget
	{
		internal TaggerUtil(int IoTHubDeviceId, byte[] ProxyUrl, OptionValue ReaderStrategy): base(IoTHubDeviceId, ProxyUrl, ReaderStrategy)
		{

		}

		internal long BirthdayDT
		{
			get
			{
				// Unsigned 32-bit little-endian value at byte offset 4, returned as a long so the
				// full unsigned range fits.
				return FlexCel.Core.LittleEndian.GetUInt32(ConsumerId, 4);
			}
		}
	}
	#endregion
}
