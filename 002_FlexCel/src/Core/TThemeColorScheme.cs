using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The colors of a theme: the two dark and two light colors, the six accents and the hyperlink colors, each
	/// read and set by its <see cref="TThemeColor"/>.
	/// </summary>
	public class TThemeColorScheme
	{
		private readonly TDrawingColor[] FColors = new TDrawingColor[12];

		/// <summary>
		/// Creates the colors of the standard theme of Excel 2007 (the "Office" scheme).
		/// </summary>
		public TThemeColorScheme()
		{
			Name = "Office";
			this[TThemeColor.Foreground1] = TDrawingColor.FromSystem(TSystemColor.WindowText);
			this[TThemeColor.Background1] = TDrawingColor.FromSystem(TSystemColor.Window);
			this[TThemeColor.Foreground2] = TDrawingColor.FromRgb(0x1F497D);
			this[TThemeColor.Background2] = TDrawingColor.FromRgb(0xEEECE1);
			this[TThemeColor.Accent1] = TDrawingColor.FromRgb(0x4F81BD);
			this[TThemeColor.Accent2] = TDrawingColor.FromRgb(0xC0504D);
			this[TThemeColor.Accent3] = TDrawingColor.FromRgb(0x9BBB59);
			this[TThemeColor.Accent4] = TDrawingColor.FromRgb(0x8064A2);
			this[TThemeColor.Accent5] = TDrawingColor.FromRgb(0x4BACC6);
			this[TThemeColor.Accent6] = TDrawingColor.FromRgb(0xF79646);
			this[TThemeColor.HyperLink] = TDrawingColor.FromRgb(0x0000FF);
			this[TThemeColor.FollowedHyperLink] = TDrawingColor.FromRgb(0x800080);
		}

		/// <summary>
		/// Name of the color scheme.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The color of the scheme for a theme color. <see cref="TThemeColor.None"/> has no color.
		/// </summary>
		public TDrawingColor this[TThemeColor themeColor]
		{
			get
			{
				CheckRange(themeColor);
				return FColors[(int)themeColor];
			}
			set
			{
				CheckRange(themeColor);
				FColors[(int)themeColor] = value;
			}
		}

		private static void CheckRange(TThemeColor themeColor)
		{
			if (themeColor < TThemeColor.Background1 || themeColor > TThemeColor.FollowedHyperLink)
				FlxMessages.ThrowException(FlxErr.ErrInvalidColorEnum, themeColor);
		}

		/// <summary>
		/// Returns a copy of the scheme.
		/// </summary>
		public TThemeColorScheme Clone()
		{
			TThemeColorScheme result = new TThemeColorScheme();
			result.Name = Name;
			Array.Copy(FColors, result.FColors, FColors.Length);
			return result;
		}
	}
}
