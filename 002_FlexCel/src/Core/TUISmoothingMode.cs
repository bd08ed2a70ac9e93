namespace FlexCel.Core
{
	/// <summary>
	/// Antialiasing of lines and curves. The values are those of System.Drawing.Drawing2D.SmoothingMode.
	/// </summary>
	public enum TUISmoothingMode
	{
		/// <summary>
		/// No antialiasing.
		/// </summary>
		Default = 0,

		/// <summary>
		/// No antialiasing, fastest.
		/// </summary>
		HighSpeed = 1,

		/// <summary>
		/// No antialiasing.
		/// </summary>
		None = 3,

		/// <summary>
		/// Antialiased.
		/// </summary>
		AntiAlias = 4,

		/// <summary>
		/// The mode the renderers use unless told otherwise: antialiased.
		/// </summary>
		FlexCelDefault = AntiAlias
	}
}
