namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Implements the BIN2DEC function: converts a binary number of up to 10 digits to decimal.
	/// </summary>
	public class Bin2DecImpl : BaseRadixConversion
	{
		/// <summary>
		/// Creates an instance of the BIN2DEC Function.
		/// </summary>
		public Bin2DecImpl()
			: base("BIN2DEC", 2, 10)
		{
		}
	}
}
