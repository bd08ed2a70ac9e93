namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Implements the HEX2BIN function: converts a hexadecimal number of up to 10 digits to binary.
	/// </summary>
	public class Hex2BinImpl : BaseRadixConversion
	{
		/// <summary>
		/// Creates an instance of the HEX2BIN Function.
		/// </summary>
		public Hex2BinImpl()
			: base("HEX2BIN", 16, 2)
		{
		}
	}
}
