namespace FlexCel.AddinFunctions
{
	/// <summary>
	/// Implements the DEC2OCT function: converts a decimal number from -2^29 to 2^29-1 to octal.
	/// </summary>
	public class Dec2OctImpl : BaseRadixConversion
	{
		/// <summary>
		/// Creates an instance of the DEC2OCT Function.
		/// </summary>
		public Dec2OctImpl()
			: base("DEC2OCT", 10, 8)
		{
		}
	}
}
