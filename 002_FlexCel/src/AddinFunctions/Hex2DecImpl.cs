namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Implements the HEX2DEC function: converts a hexadecimal number of up to 10 digits to decimal.
	/// </summary>
	public class Hex2DecImpl : BaseRadixConversion
	{
		/// <summary>
		/// Creates an instance of the HEX2DEC Function.
		/// </summary>
		public Hex2DecImpl()
			: base("HEX2DEC", 16, 10)
		{
		}
	}
}
