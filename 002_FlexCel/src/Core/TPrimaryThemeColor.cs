namespace FlexCel.Core
{
	/// <summary>
	/// The twelve colors of the color scheme of a theme. The numbers are those of TThemeColor.
	/// </summary>
	public enum TPrimaryThemeColor
	{
		/// <summary>
		/// Background 1 (light 1).
		/// </summary>
		Background1 = 0,

		/// <summary>
		/// Text 1 (dark 1).
		/// </summary>
		Foreground1 = 1,

		/// <summary>
		/// Background 2 (light 2).
		/// </summary>
		Background2 = 2,

		/// <summary>
		/// Text 2 (dark 2).
		/// </summary>
		Foreground2 = 3,

		/// <summary>
		/// Accent 1.
		/// </summary>
		Accent1 = 4,

		/// <summary>
		/// Accent 2.
		/// </summary>
		Accent2 = 5,

		/// <summary>
		/// Accent 3.
		/// </summary>
		Accent3 = 6,

		/// <summary>
		/// Accent 4.
		/// </summary>
		Accent4 = 7,

		/// <summary>
		/// Accent 5.
		/// </summary>
		Accent5 = 8,

		/// <summary>
		/// Accent 6.
		/// </summary>
		Accent6 = 9,

		/// <summary>
		/// Hyperlink.
		/// </summary>
		HyperLink = 10,

		/// <summary>
		/// Followed hyperlink.
		/// </summary>
		FollowedHyperLink = 11
	}
}
