namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Implements the DEC2HEX function: converts a decimal number from -2^39 to 2^39-1 to hexadecimal.
	/// </summary>
	public class Dec2HexImpl : BaseRadixConversion
	{
		/// <summary>
		/// Creates an instance of the DEC2HEX Function.
		/// </summary>
		public Dec2HexImpl()
			: base("DEC2HEX", 10, 16)
		{
		}
	}
}
