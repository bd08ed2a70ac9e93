namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Implements the DEC2BIN function: converts a decimal number from -512 to 511 to binary.
	/// </summary>
	public class Dec2BinImpl : BaseRadixConversion
	{
		/// <summary>
		/// Creates an instance of the DEC2BIN Function.
		/// </summary>
		public Dec2BinImpl()
			: base("DEC2BIN", 10, 2)
		{
		}
	}
}
