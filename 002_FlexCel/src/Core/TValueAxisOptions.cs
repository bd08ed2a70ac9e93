namespace FlexCel.Core
{
	/// <summary>
	/// Options of a value axis. They can be combined.
	/// </summary>
	[System.Flags]
	public enum TValueAxisOptions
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
		/// The point where the other axis crosses is calculated automatically.
		/// </summary>
		AutoCross = 0x10,

		/// <summary>
		/// The axis uses a logarithmic scale.
		/// </summary>
		LogScale = 0x20,

		/// <summary>
		/// Values are drawn in reverse order.
		/// </summary>
		Reverse = 0x40,

		/// <summary>
		/// The other axis crosses at the maximum value.
		/// </summary>
		MaxCross = 0x80
	}
}
