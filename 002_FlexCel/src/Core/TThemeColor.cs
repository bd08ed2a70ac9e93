using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Colors of a theme.
	/// </summary>
	public enum TThemeColor
	{
		/// <summary>
		/// No theme color.
		/// </summary>
		None = -1,

		/// <summary>
		/// Light 1.
		/// </summary>
		Background1 = 0,

		/// <summary>
		/// Dark 1.
		/// </summary>
		Foreground1 = 1,

		/// <summary>
		/// Light 2.
		/// </summary>
		Background2 = 2,

		/// <summary>
		/// Dark 2.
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
		FollowedHyperLink = 11,

		/// <summary>
		/// Same as Background1.
		/// </summary>
		Light1 = Background1,

		/// <summary>
		/// Same as Foreground1.
		/// </summary>
		Dark1 = Foreground1,

		/// <summary>
		/// Same as Background2.
		/// </summary>
		Light2 = Background2,

		/// <summary>
		/// Same as Foreground2.
		/// </summary>
		Dark2 = Foreground2
	}
}
