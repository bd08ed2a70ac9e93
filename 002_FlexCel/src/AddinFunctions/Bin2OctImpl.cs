namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Implements the BIN2OCT function: converts a binary number of up to 10 digits to octal.
	/// </summary>
	public class Bin2OctImpl : BaseRadixConversion
	{
		/// <summary>
		/// Creates an instance of the BIN2OCT Function.
		/// </summary>
		public Bin2OctImpl()
			: base("BIN2OCT", 2, 8)
		{
		}
	}
}
