namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Implements the BIN2HEX function: converts a binary number of up to 10 digits to hexadecimal.
	/// </summary>
	public class Bin2HexImpl : BaseRadixConversion
	{
		/// <summary>
		/// Creates an instance of the BIN2HEX Function.
		/// </summary>
		public Bin2HexImpl()
			: base("BIN2HEX", 2, 16)
		{
		}
	}
}
