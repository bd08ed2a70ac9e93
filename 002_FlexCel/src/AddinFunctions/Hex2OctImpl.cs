namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Implements the HEX2OCT function: converts a hexadecimal number of up to 10 digits to octal.
	/// </summary>
	public class Hex2OctImpl : BaseRadixConversion
	{
		/// <summary>
		/// Creates an instance of the HEX2OCT Function.
		/// </summary>
		public Hex2OctImpl()
			: base("HEX2OCT", 16, 8)
		{
		}
	}
}
