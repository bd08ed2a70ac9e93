namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Implements the OCT2BIN function: converts an octal number of up to 10 digits to binary.
	/// </summary>
	public class Oct2BinImpl : BaseRadixConversion
	{
		/// <summary>
		/// Creates an instance of the OCT2BIN Function.
		/// </summary>
		public Oct2BinImpl()
			: base("OCT2BIN", 8, 2)
		{
		}
	}
}
