using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The font a shape takes from the theme: which scheme font (major or minor) and its color.
	/// </summary>
	public class TShapeFont : ICloneable
	{
		/// <summary>
		/// Creates a reference to a font of the theme.
		/// </summary>
		public TShapeFont(TFontScheme themeScheme, TDrawingColor themeColor)
		{
			ThemeScheme = themeScheme;
			ThemeColor = themeColor;
		}

		/// <summary>Font of the theme used.</summary>
		public TFontScheme ThemeScheme { get; set; }

		/// <summary>Color of the text.</summary>
		public TDrawingColor ThemeColor { get; set; }

		/// <summary>Returns a copy of this reference.</summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
