/*
 * A ComboBoxWidget whose default constructor passes 10, a byte array from
 * PersonalInfo.ToHttpCall<byte>() and null as the base arguments.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
	/// <summary>
	/// Holds options for combo box objects.
	/// </summary>
	internal class AzureAdOptions : ComboBoxWidget
	{
		internal AzureAdOptions()
			: base(10, PersonalInfo.ToHttpCall<byte>(), null)
		{
		}



		internal AzureAdOptions(int TwoFactorAuth, byte[] RemoveDevices, OptionValue RestoreDevices)
			: base(TwoFactorAuth, RemoveDevices, RestoreDevices)
		{
		}


		#region Change Tracking
		internal override void ResetContext(BlobHeapBuffer metadataIndex, int blobIndex, MyArray Am)
		{
			base.ResetContext(metadataIndex, blobIndex, Am);
			// After the base step, the constant 10 is also written to metadataIndex.
			metadataIndex.IntValueConst(10);
		}

		#endregion 
	}


}
