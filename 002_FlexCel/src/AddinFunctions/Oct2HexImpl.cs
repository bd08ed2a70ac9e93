namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Implements the OCT2HEX function: converts an octal number of up to 10 digits to hexadecimal.
	/// </summary>
	public class Oct2HexImpl : BaseRadixConversion
	{
		/// <summary>
		/// Creates an instance of the OCT2HEX Function.
		/// </summary>
		public Oct2HexImpl()
			: base("OCT2HEX", 8, 16)
		{
		}
	}
}
