namespace FlexCel.Core
{
	/// <summary>
	/// Shape of the arrow at the end of a line. The values are those Excel stores for line ends.
	/// </summary>
	public enum TArrowStyle
	{
		/// <summary>
		/// No arrow.
		/// </summary>
		None = 0,

		/// <summary>
		/// A filled triangle.
		/// </summary>
		Normal = 1,

		/// <summary>
		/// A filled arrow with its back cut in.
		/// </summary>
		Stealth = 2,

		/// <summary>
		/// A filled diamond.
		/// </summary>
		Diamond = 3,

		/// <summary>
		/// A filled oval.
		/// </summary>
		Oval = 4,

		/// <summary>
		/// Two lines, not filled.
		/// </summary>
		Open = 5
	}
}
