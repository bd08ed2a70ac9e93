using System;

namespace FlexCel.Core
{
	/// <summary>
	/// The effects a shape takes from the theme: which effect style of the theme it uses, and the color for it.
	/// </summary>
	public class TShapeEffects : ICloneable
	{
		/// <summary>
		/// Creates a reference to an effect style of the theme.
		/// </summary>
		/// <param name="themeStyle">Effect style of the theme used.</param>
		/// <param name="themeColor">Color the effect style is drawn with.</param>
		public TShapeEffects(TFormattingType themeStyle, TDrawingColor themeColor)
		{
			ThemeStyle = themeStyle;
			ThemeColor = themeColor;
		}

		/// <summary>Effect style of the theme used.</summary>
		public TFormattingType ThemeStyle { get; set; }

		/// <summary>Color the effect style is drawn with.</summary>
		public TDrawingColor ThemeColor { get; set; }

		/// <summary>Two references are equal when they use the same style and color.</summary>
		public override bool Equals(object obj)
		{
			TShapeEffects o = obj as TShapeEffects;
			return o != null && ThemeStyle == o.ThemeStyle && ThemeColor == o.ThemeColor;
		}

		/// <summary>Hash code of the reference.</summary>
		public override int GetHashCode()
		{
			return HashCode.Combine(ThemeStyle, ThemeColor);
		}

		/// <summary>Returns a copy of this reference.</summary>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
