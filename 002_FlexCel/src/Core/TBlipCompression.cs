namespace FlexCel.Core
{
	/// <summary>
	/// Compression of an image of a drawing, by the use it is meant for.
	/// </summary>
	public enum TBlipCompression
	{
		/// <summary>
		/// No compression.
		/// </summary>
		None = 0,

		/// <summary>
		/// Compressed for e-mail.
		/// </summary>
		Email = 1,

		/// <summary>
		/// Compressed for screen.
		/// </summary>
		Screen = 2,

		/// <summary>
		/// Compressed for print.
		/// </summary>
		Print = 3,

		/// <summary>
		/// Compressed for high quality print.
		/// </summary>
		HQPrint = 4
	}
}
