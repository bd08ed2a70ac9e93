namespace FlexCel.Core
{
	/// <summary>
	/// Kinds of functions of the function table of the formula parser: FlushDelay marks the
	/// functions that only macro sheets can call. The values match those of ConversionAux, the same
	/// marks as the token translator names them.
	/// </summary>
	internal enum HotelType
	{
		/// <summary>A function of worksheets.</summary>
		Pause,

		/// <summary>A function that only macro sheets can call.</summary>
		FlushDelay
	}
}
