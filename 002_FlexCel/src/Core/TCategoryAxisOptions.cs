namespace FlexCel.Core
{
	/// <summary>
	/// Options of a category axis. They can be combined.
	/// </summary>
	[System.Flags]
	public enum TCategoryAxisOptions
	{
		/// <summary>
		/// No options.
		/// </summary>
		None = 0,

		/// <summary>
		/// The minimum is calculated automatically.
		/// </summary>
		AutoMin = 0x01,

		/// <summary>
		/// The maximum is calculated automatically.
		/// </summary>
		AutoMax = 0x02,

		/// <summary>
		/// The major unit is calculated automatically.
		/// </summary>
		AutoMajor = 0x04,

		/// <summary>
		/// The minor unit is calculated automatically.
		/// </summary>
		AutoMinor = 0x08,

		/// <summary>
		/// The axis is a date axis.
		/// </summary>
		DateAxis = 0x10,

		/// <summary>
		/// The base unit of the date axis is calculated automatically.
		/// </summary>
		AutoBase = 0x20,

		/// <summary>
		/// The date where the other axis crosses is calculated automatically.
		/// </summary>
		AutoCrossDate = 0x40,

		/// <summary>
		/// Excel decides whether the axis is a date axis.
		/// </summary>
		AutoDate = 0x80
	}
}
