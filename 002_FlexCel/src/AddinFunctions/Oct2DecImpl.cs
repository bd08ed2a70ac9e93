namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Implements the OCT2DEC function: converts an octal number of up to 10 digits to decimal.
	/// </summary>
	public class Oct2DecImpl : BaseRadixConversion
	{
		/// <summary>
		/// Creates an instance of the OCT2DEC Function.
		/// </summary>
		public Oct2DecImpl()
			: base("OCT2DEC", 8, 10)
		{
		}
	}
}
