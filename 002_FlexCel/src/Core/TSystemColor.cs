using System;

namespace FlexCel.Core
{
	/// <summary>
	/// Colors of the system (the user interface).
	/// </summary>
	public enum TSystemColor
	{
		/// <summary>
		/// Not a system color.
		/// </summary>
		None = -1,

		/// <summary>
		/// Scroll bars.
		/// </summary>
		ScrollBar = 0,

		/// <summary>
		/// Desktop.
		/// </summary>
		Background = 1,

		/// <summary>
		/// Active caption.
		/// </summary>
		ActiveCaption = 2,

		/// <summary>
		/// Inactive caption.
		/// </summary>
		InactiveCaption = 3,

		/// <summary>
		/// Menus.
		/// </summary>
		Menu = 4,

		/// <summary>
		/// Window background.
		/// </summary>
		Window = 5,

		/// <summary>
		/// Window frame.
		/// </summary>
		WindowFrame = 6,

		/// <summary>
		/// Menu text.
		/// </summary>
		MenuText = 7,

		/// <summary>
		/// Window text.
		/// </summary>
		WindowText = 8,

		/// <summary>
		/// Caption text.
		/// </summary>
		CaptionText = 9,

		/// <summary>
		/// Active border.
		/// </summary>
		ActiveBorder = 10,

		/// <summary>
		/// Inactive border.
		/// </summary>
		InactiveBorder = 11,

		/// <summary>
		/// Application background.
		/// </summary>
		AppWorkspace = 12,

		/// <summary>
		/// Selection.
		/// </summary>
		Highlight = 13,

		/// <summary>
		/// Selected text.
		/// </summary>
		HighlightText = 14,

		/// <summary>
		/// Button face.
		/// </summary>
		BtnFace = 15,

		/// <summary>
		/// Button shadow.
		/// </summary>
		BtnShadow = 16,

		/// <summary>
		/// Disabled text.
		/// </summary>
		GrayText = 17,

		/// <summary>
		/// Button text.
		/// </summary>
		BtnText = 18,

		/// <summary>
		/// Inactive caption text.
		/// </summary>
		InactiveCaptionText = 19,

		/// <summary>
		/// Button highlight.
		/// </summary>
		BtnHighlight = 20,

		/// <summary>
		/// Dark 3D shadow.
		/// </summary>
		DkShadow3d = 21,

		/// <summary>
		/// Light 3D.
		/// </summary>
		Light3d = 22,

		/// <summary>
		/// Tooltip text.
		/// </summary>
		InfoText = 23,

		/// <summary>
		/// Tooltip background.
		/// </summary>
		InfoBk = 24
	}
}
