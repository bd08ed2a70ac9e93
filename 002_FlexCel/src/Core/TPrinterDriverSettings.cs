namespace FlexCel.Core
{
	/// <summary>
	/// Settings of the printer driver a sheet was set up for, kept as the bytes the driver wrote. They only make
	/// sense to the same driver, so they are copied as they are.
	/// </summary>
	public class TPrinterDriverSettings
	{
		private readonly byte[] FData;

		/// <summary>
		/// Creates the settings from the bytes of the driver; the bytes are copied.
		/// </summary>
		public TPrinterDriverSettings(byte[] data)
		{
			FData = data == null ? null : (byte[])data.Clone();
		}

		/// <summary>
		/// The bytes of the driver, or null.
		/// </summary>
		public byte[] GetData()
		{
			return FData;
		}
	}
}
